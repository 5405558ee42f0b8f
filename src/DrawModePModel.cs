/*
 * Presentation model for the draw mode. The draw manager's mode is bound into the local mode
 * store, and change requests are forwarded to the manager instead of being written to the store
 * directly.
 */
using UnityEngine;
using MonsterLove.Data;

public class DrawModePModel : MonoBehaviour
{
    DrawManager drawManager;

    public PropertyStore<bool> visible = new PropertyStore<bool>(true);
    public PropertyStore<DrawManager.Modes> mode = new PropertyStore<DrawManager.Modes>(DrawManager.Modes.Select);

    void Awake()
    {
        drawManager = Main.GetManager<DrawManager>();
    }

    void Start()
    {
        // Binding happens in Start because the manager reference is only fetched in this object's
        // Awake.
        drawManager.mode.Bind(mode);
    }

    public void SetMode(DrawManager.Modes mode)
    {
        Debug.Log("view model is seeing a change request " + mode.ToString());
        drawManager.SetMode(mode);
    }
}
