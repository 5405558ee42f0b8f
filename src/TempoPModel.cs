/*
 * Shows and edits the audio tempo, keeping bpm in step with the audio manager's BPM change events.
 */
using UnityEngine;
using MonsterLove.Data;

public class TempoPModel : MonoBehaviour
{
    public PropertyStore<bool> visible = new PropertyStore<bool>(true);
    public PropertyStore<bool> expanded = new PropertyStore<bool>(false);
    public PropertyStore<float> bpm = new PropertyStore<float>(120);

    private AudioManager audioManager;
    private GraphManager graphManager;


    void Awake()
    {
        audioManager = Main.GetManager<AudioManager>();
        graphManager = Main.GetManager<GraphManager>();

        audioManager.BPMChaged += OnBPMChanged;
    }

    void Update()
    {

    }

    private void OnBPMChanged(float bpm)
    {
        this.bpm.Value = bpm;
    }

    public void SetBPM(float newBPM)
    {
        // Shift snaps to a multiple of 5, Ctrl keeps the exact value, and no modifier rounds to a
        // whole number; Shift wins if both are held. Example: 123.4 gives 125 with Shift (123.4 /
        // 5 = 24.68, rounded to 25), 123.4 with Ctrl, and 123 with neither.
        bool ctrlDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        bool shiftDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        float biased = newBPM;

        if (shiftDown)
        {
            biased = Mathf.Round(newBPM / 5.0f) * 5.0f;
        }
        else if (ctrlDown)
        {
            biased = newBPM;
        }
        else
        {
            biased = Mathf.Round(newBPM);
        }

        // The graph walk is stopped before the tempo changes.
        graphManager.StopWalk();

        audioManager.BPM = biased;
    }

    public void SetVisible(bool visible)
    {
        // The XOR means only a real change of visibility does anything. On becoming visible, bpm
        // is refreshed from the audio manager.
        if (this.visible.Value ^ visible)
        {
            this.visible.Value = visible;

            if (visible)
            {
                bpm.Value = audioManager.BPM;
            }
        }
    }

    public void SetExpanded(bool isExpanded)
    {
        expanded.Value = isExpanded;
    }
}
