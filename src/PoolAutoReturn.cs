/*
 * Releases the object to PoolManager after lifespan seconds. Each enable restarts the timer.
 */
using UnityEngine;

public class PoolAutoReturn : MonoBehaviour
{
	public float lifespan = 1f;
	float spawnTime;

	void OnEnable() {
		spawnTime = Time.time;
	}

	void Update() {
		if (Time.time - spawnTime > lifespan) {
			PoolManager.ReleaseObject(gameObject);
		}
	}
}
