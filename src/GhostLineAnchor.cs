/*
 * Moves one end of a ghost line, either by following a live pulse or by drifting outward from a
 * fixed point. While a pulse is tracked, Render leaves the position alone. Once the pulse reaches
 * its end, the anchor fixes on the pulse edge's B-actor position and drifts away from origin at
 * zSpeed per 960 ticks, with a random sideways push eased by depth.
 */
using UnityEngine;

public class GhostLineAnchor : MonoBehaviour {
	public Vector3 origin = new Vector3(0, 3.5f, -10);
	public float slerpSpeed = 0.2f;
	public float dist = 50;
    public float zSpeed;
	public AnimationCurve slerpEase;
	
	public GhostTimeline root;
	
	Pulse trackedPulse;
	
	Transform trans;
    SpriteRenderer spriteRenderer;
	
	// Some calculated variables
	Vector3 dir, dir2, dirPush;
	float startLength;
    float startLen2;
	int startTick;
	Vector3 startPos;
    Vector3 origin2;
    public float growCompressFactor = .4f;

    void OnEnable() {
		trans = transform;
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = Color.white;
    }
	
	public Vector3 Position {
		get {
			return trans.position;
		}
	}
	
	public void Render(Tick t) {
		if(trackedPulse == null) { // Mark not been dynamically updated
			int diff = t.RealTick - startTick; 

            // Two beats after fixing (1920 ticks) at zSpeed 5, the anchor sits startLength+10
            // along dir from origin.
            float dist = startLength + (diff / 960f) * zSpeed;

            Vector3 target = origin + dir * dist;
            // The push grows with the target's z from 0 to 50 through growEase, scaling the random
            // dirPush offset.
            float push = Mathf.InverseLerp(0f, 50f, target.z);
            trans.position = target + dirPush * root.growEase.Evaluate(push);
			
        }
	}
	
	public void SetFixedTarget(Vector3 pos, Tick t) {
		startPos = pos;
        // Writes to the origin field itself, so every later Render measures from a height of 2.
        origin.y = 2;
        origin2 = origin;
        origin2.z *= growCompressFactor;
        origin2.y = 0;

		dir = startPos - origin;
        dir2 = startPos - origin2;


        startLength = dir.magnitude;
        startLen2 = dir2.magnitude;

        dir.Normalize();
        dir2.Normalize();

        dirPush = (startPos-new Vector3(0,3.5f));
        dirPush.Normalize();

        // The push length is the absolute value of a Gaussian draw, fixed per target so that the
        // anchor does not jitter frame to frame.
        dirPush *= Mathf.Abs(RandomUtils.GaussianRandom(0, 10));

        startTick = t.RealTick;
		
		Render(t);
	}

	public void SetActiveTarget(Pulse pulse) {
		if(trackedPulse != null) {
			ClearActiveTarget();
		}
		trackedPulse = pulse;
		
		trackedPulse.Updated += HandlePulseUpdated;
		trackedPulse.Destroyed += HandlePulseDestroyed;
	}
	
	void HandlePulseUpdated () {
		// At RealT 1 or more, tracking ends, and the anchor fixes at the pulse's destination.
		if(trackedPulse.RealT >= 1) {
			SetActiveDestination();
			return;
        }
	}
	
	void HandlePulseDestroyed (Pulse pulse) {
		if(trackedPulse.RealT >= 1) {
			SetActiveDestination();
			return;
		}
		// A pulse destroyed before arriving leaves the anchor with no new fixed target.
		ClearActiveTarget();
	}
	
	void SetActiveDestination () {
		SetFixedTarget(trackedPulse.edge.HubB.Actor.Instance.Transform.position, Metronome.CurrentTick);
		ClearActiveTarget();
	}
	
	void ClearActiveTarget () {
		if(trackedPulse != null) {
        	trackedPulse.Updated -= HandlePulseUpdated;
			trackedPulse.Destroyed -= HandlePulseDestroyed;
			trackedPulse = null;
		}
	}
    public Color Color {
        get {
            return spriteRenderer.color;
        }
        set {
            spriteRenderer.color = value;
        }
    }

	void OnDisable () {
		ClearActiveTarget();
	}

}
