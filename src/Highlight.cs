/*
 * Shows the mesh for duration seconds after the latest MouseOver or Ping call and hides it
 * afterwards. Init must run before the first Update because Update uses the renderer it fetches.
 */
using MonsterLove.Collections;
using MonsterLove.StateMachine;
using UnityEngine;

public class Highlight : MonoBehaviour {
    [HideInInspector]
    public float duration;

    private float timeout;
    private MeshRenderer meshRenderer;

    [System.Flags]
    public enum Sources {
        None        = 0,
        Ping        = 1,
        MouseOver   = 2
    }
    private Sources flag;

    public void Init() {
        meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.enabled = false;
    }

    void Update() {
        meshRenderer.enabled = Time.time <= this.timeout;
    }

    public void MouseOver() {
        Reset();
    }

    public void Ping() {
        Reset();
    }

    void Reset() {
        // Each call restarts the window from now, so repeated calls extend the highlight rather
        // than stack. Calling Update applies the change at once.
        this.timeout = Time.time + duration;
        Update();
    }
}
