using UnityEngine;
using System.Collections.Generic;

public class Persistent : MonoBehaviour {
	
	private static Persistent instance;
	
	/// <summary>
	/// Only the first instance survives scene loads; duplicates from reloaded scenes destroy their
	/// whole GameObject.
	/// </summary>
	void Awake() {
		if(instance != null) {
				Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		// Replaces the 32-capacity list made by the field initialiser.
		lookup = new List<Component>();
	}

	private List<Component> lookup = new List<Component>(32);
	private T getPersistent<T>() where T:Component {
		// Ooooh it find it with optimisation baby...
		for(int i = 0; i < lookup.Count; i++) {
			if(lookup[i] is T) {
				return lookup[i] as T;
			}
		}
		
		// A miss also caches the result, including null, so the first type match in the list wins
		// from then on.
		T component = GetComponentInChildren<T>();
		lookup.Add(component);
		return component;
	}
	
	/// <summary>
	/// Function to find access a non-initalised prefab in the persistent scene
	/// </summary>
	public static T GetPersistent<T>() where T:Component {
		return instance.getPersistent<T>();
	}
}
