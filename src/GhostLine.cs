/*
 * Pairs two anchors into one ghost segment and fades it out by the far anchor's depth.
 * GhostTimeline reads the anchor positions and Color after Render, and Kill raises Killed to ask
 * the owner to remove it.
 */
using UnityEngine;
using Vectrosity;
using System;

[ExecuteInEditMode]
public class GhostLine : MonoBehaviour {
	public GhostLineAnchor anchorA;
	public GhostLineAnchor anchorB;
    public float fadeStart = 20;
    public float fadeEnd = 40;
	public GhostTimeline parent;
    Color color = new Color(0.2f, 0.2f, 0.2f, 1.0f);

    void OnEnable() {
	}
	
    public event Action<GhostLine> Killed;
    
	public void Render () {
		if(anchorA != null && anchorB != null) {
			anchorA.Render(Metronome.CurrentTick);
			anchorB.Render(Metronome.CurrentTick);

            float z = anchorB.Position.z;
            // Opaque below fadeStart, then faded along parent's fadeEase; with 20 and 40, z=30
            // gives InverseLerp 0.5 and alpha Lerp(1,0,fadeEase(0.5)).
            float t = parent.fadeEase.Evaluate(Mathf.InverseLerp(fadeStart, fadeEnd, z));
            color.a = z < fadeStart?1:Mathf.Lerp(1, 0, t); 
            anchorA.Color = color;
            anchorB.Color = color;
        }
	}

    public Color Color {
        get {
            return color;
        }
    }

	public void Kill () {
		Killed.Dispatch(this);
	}

    void OnDisable() {
        anchorA = null;
        anchorB = null;
        parent = null;
    }

}
