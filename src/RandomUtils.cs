/*
 * Marsaglia polar method. Each accepted point in the unit circle yields two normal values, and the
 * second is cached for the next call.
 */
using System;
using UnityEngine;

public static class RandomUtils
{
	public static float GaussianRandom(float mean, float stdDev) {
		if (isGaussianSpareReady) {
			isGaussianSpareReady = false;
			return guassianSpare * stdDev + mean;
		}
		float u, v, s;
		do {
			u = UnityEngine.Random.value * 2f - 1f;
			v = UnityEngine.Random.value * 2f - 1f;
			s = u * u + v * v;
		} while (s >= 1 || Math.Abs(s - 0f) < Mathf.Epsilon);

		var mul = Mathf.Sqrt(-2 * Mathf.Log(s) / s);
		guassianSpare = v * mul;
		isGaussianSpareReady = true;

		return mean + (stdDev * u * mul);
	}

	static float guassianSpare;
	static bool isGaussianSpareReady = false;
	public static float GaussianRandom() { return GaussianRandom(0, 1); }
}
