/*
 * Registers this object with the camera manager while enabled, with weight 1 and its radius, and
 * deregisters it on disable.
 */
using UnityEngine;

public class CameraTargetGroupMember : MonoBehaviour {
	public float radius;

	private CameraManager camManager;

	private void Awake() {
		camManager = Main.GetManager<CameraManager>();
	}
	
	private void OnEnable() {
		camManager.RegisterGroupMember(this, 1, radius);
	}

	private void OnDisable() {
		camManager.DeregisterGroupMember(this);
	}
}
