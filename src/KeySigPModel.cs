/*
 * Exposes the tone manager's key, scale and tonic to the key signature UI, and forwards the user's
 * tonic and scale choices back to it.
 */
using UnityEngine;
using MonsterLove.Data;

public class KeySigPModel : MonoBehaviour
{
    private ToneManager toneManager;

    public PropertyStore<bool> expanded = new PropertyStore<bool>(false);
    public PropertyStore<Notes> tonic = new PropertyStore<Notes>(Notes.C);
    public PropertyStore<Scales> scale = new PropertyStore<Scales>(Scales.Major);
    public PropertyStore<bool> expert = new PropertyStore<bool>(false);
    public PropertyStore<string> key = new PropertyStore<string>(string.Empty);

    private void Awake()
    {
        toneManager = Main.GetManager<ToneManager>();
    }

    private void Start()
    {
        // Bound in Start, after Awake has resolved toneManager, so the local stores follow the
        // manager's values.
        toneManager.key.Bind(key);
        toneManager.scale.Bind(scale);
        toneManager.tonic.Bind(tonic);
    }

    public void SetExpert(bool isOn)
    {
    }

    public void SetTonic(Notes newTonic)
    {
        // Does not write tonic itself; the new value reaches it through the binding made in Start.
        toneManager.SetTonic(newTonic);
    }

    public void SetScale(Scales newScale)
    {
        toneManager.SetScale(newScale);
    }
}
