/*
 * Scales this object by 2 / screen height each frame, including in edit mode, so 1000 pixels gives
 * 0.002. In the editor, Awake skips the first resize.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrthographicRoot : MonoBehaviour
{
	float lastH;
	float lastW;

	void Awake() {
		if (Application.isEditor) {
			return;
		}
		Resize();
	}

	void Update() {
		if (lastW != Screen.width || lastH != Screen.height) {
			Resize();
			lastW = Screen.width;
			lastH = Screen.height;
		}
		Resize();
	}

	void Resize() {
		var scale = 1 / (Screen.height / 2f);
		// A zero height makes the scale infinite, so it is left unchanged.
		if (System.Math.Abs(scale - float.PositiveInfinity) < Mathf.Epsilon) {
			return; //screen height is 0? what?!
		}
		transform.localScale = Vector3.one * scale;
	}
}
