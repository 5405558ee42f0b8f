/*
 * Each time more than rate seconds have passed, spawns circlePrefab at a point whose x and y each
 * come from RandomUtils.GaussianRandom(mean, stdDev), then shows its sprite.
 */
using UnityEngine;

public class RandomGenTest : MonoBehaviour
{
	public GameObject circlePrefab;

	public float rate;

	public float mean;

	public float stdDev;

	private float lastSpawn;

    private void Awake()
    {
    }

    private void Update()
	{
		if (Time.time - lastSpawn > rate)
		{
			lastSpawn = Time.time;
			Vector3 position = new Vector3(RandomUtils.GaussianRandom(mean, stdDev), RandomUtils.GaussianRandom(mean, stdDev));
			GameObject gameObject = Object.Instantiate(circlePrefab, position, Quaternion.identity);
			gameObject.GetComponent<SpriteRenderer>().enabled = true;
		}
	}
}
