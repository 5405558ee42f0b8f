/*
 * Keeps the camera orthographic, sized each frame so one world unit spans pixelSize screen pixels.
 */
using UnityEngine;

public class OrthoPixelCamera : MonoBehaviour
{
	public float pixelSize;
	Camera orthoCam;

	void Awake() {
		orthoCam = GetComponent<Camera>();
		orthoCam.orthographic = true;
		orthoCam.orthographicSize = Screen.height / 2f / pixelSize;
	}

	void Update() {
		orthoCam.orthographicSize = Screen.height / 2f / pixelSize;
	}
}
