/*
 * Shakes this object's rotation for duration seconds. Each frame it applies random Euler jitter
 * scaled by shakeEase times shakeDist. Shake stops any running shake and restores the rotation
 * saved when that shake began, so jitter never builds up on top of an earlier shake. Animate saves
 * the base rotation, puts it back when it ends and clears shakeRoutine.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

public class CameraShake : MonoBehaviour
{
		public float duration;
		public float stepDuration;
		public float shakeDist;

		public AnimationCurve shakeEase;

		private Coroutine shakeRoutine;
		private Quaternion shakeBaseRotation;

		void Start()
		{
		}

		public void Shake()
		{
				Debug.Log("BY THE HEAVENS! SHAKE!");
				if (shakeRoutine != null)
				{
					StopCoroutine(shakeRoutine);
					transform.rotation = shakeBaseRotation;
				}
				shakeRoutine = StartCoroutine(Animate());
		}

		System.Collections.IEnumerator Animate()
		{
			float t = 0f;
			float ampli = 0f;

			Quaternion startRotation = transform.rotation;
			shakeBaseRotation = startRotation;
			while (t < 1f)
			{
				// t runs from 0 to 1 over duration seconds; e.g. duration 0.5 at 60 fps adds about
				// 0.033 per frame, about 30 frames in all.
				t += Time.deltaTime / duration;
				ampli = shakeEase.Evaluate(t) * shakeDist;
				Quaternion jitter = Quaternion.Euler(RandomUtils.GaussianRandom() * ampli, RandomUtils.GaussianRandom() * ampli, RandomUtils.GaussianRandom() * ampli);
				Quaternion target = jitter * startRotation;

				transform.rotation = target;
				yield return null;
			}
			transform.rotation = startRotation;
			shakeRoutine = null;
		}

}
