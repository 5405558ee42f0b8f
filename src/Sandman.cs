/*
 * Sets every SandmanActor active or inactive, including already inactive ones.
 */
using UnityEngine;

[ScriptOrder(-5)]
public class Sandman : MonoBehaviour
{
	void Awake() {
		foreach(var actor in Resources.FindObjectsOfTypeAll<SandmanActor>()) {
			actor.Evaluate();
		}
	}
}
