/*
 * Spins the object around axis, in local space, at speed degrees per second.
 */
using UnityEngine;

public class Rotisserie : MonoBehaviour
{
	public Vector3 axis;
	public float speed;

	Transform trans;

	void Start() {
		trans = transform;
	}

	void Update() {
		trans.Rotate(axis, speed * Time.deltaTime);
	}
}
