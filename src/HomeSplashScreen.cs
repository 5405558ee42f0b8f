/*
 * Shows the splash screen once per run through the static seen flag. The first time, it waits
 * fadeDelay seconds, fades alpha from 1 to 0, then stops blocking input and deactivates itself.
 * Later loads skip straight to that final step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MonsterLove;

public class HomeSplashScreen : MonoBehaviour
{
	public static bool seen = false;

	public float fadeDelay;
	public TweenInstance fade;
	CanvasGroup group;

	void Awake()
	{
		group = GetComponent<CanvasGroup>();

		if (!seen)
		{
			fade.Updated += (float t) =>
			{
				group.alpha = Mathf.Lerp(1, 0, t);
			};

			fade.Completed += OnTweenComplete;
		} else {
			OnTweenComplete();
		}
	}

	IEnumerator Start()
	{
		yield return new WaitForSeconds(fadeDelay);

		if(!seen)
			fade.Play();
	}

	void OnTweenComplete()
	{
		group.interactable = false;
		group.blocksRaycasts = false;
		seen = true;
		gameObject.SetActive(false);
	}
}
