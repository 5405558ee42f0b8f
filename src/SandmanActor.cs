/*
 * Evaluate sets this object's active state to the awaken flag.
 */
using UnityEngine;

public class SandmanActor : MonoBehaviour
{
	public bool awaken;

	public void Evaluate() {
		gameObject.SetActive(awaken);
	}
}
