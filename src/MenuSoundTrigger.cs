/*
 * Plays an optional clip on pointer enter, exit and click through one AudioSource, adding one in
 * Awake when the object has none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuSoundTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public AudioClip overClip;
	public AudioClip outClip;
	public AudioClip clickClip;
	private AudioSource source;

	private void Awake()
	{
		source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
	}

	private void PlaySound(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}

		// Reassigning the clip on the shared source stops any sound still playing; a null clip is
		// skipped.
		source.clip = clip;
		source.Play();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		PlaySound(overClip);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		PlaySound(outClip);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		PlaySound(clickClip);
	}
}
