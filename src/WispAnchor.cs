/*
 * Pooled rising object: each enable restarts the tween, whose progress t lerps y from minY to
 * maxY. Completion releases the object back to PoolManager, and disabling stops the tween.
 */
using MonsterLove;
using MonsterLove.StateMachine;
using UnityEngine;

public class WispAnchor : MonoBehaviour {
	[SerializeField] public TweenInstance tweenRise;
	[SerializeField] public float minY;
	[SerializeField] public float maxY;
	
	[InspectorButton("PlayRise")] public bool debugPlay;

	void Awake() {
		this.tweenRise.Updated += OnUpdate;
		this.tweenRise.Completed += OnCompleted;
	}

	private void OnUpdate(float t) {
		var pos = transform.position;
		pos.y = Mathf.Lerp(minY, maxY, t);
		transform.position = pos;
	}

	private void OnCompleted() {
		PoolManager.ReleaseObject(gameObject);
	}

	public void OnEnable() {
		PlayRise();
	}

	private void OnDisable() {
		tweenRise.Stop(false);
	}

	public void PlayRise() {
		tweenRise.Restart();
	}
}
