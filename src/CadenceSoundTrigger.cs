/*
 * Plays the inspector-chosen sound keys for pointer enter, exit and press through the
 * AudioManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CadenceSoundTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler {
	public AudioManager.SfxKeys onClick;
	public AudioManager.SfxKeys onOver;
	public AudioManager.SfxKeys onOut;

	AudioManager audioManager;

	void Awake() {
		audioManager = Main.GetManager<AudioManager>();
	}

	public void Play()
	{
		audioManager.PlaySFX(onClick);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		audioManager.PlaySFX(onOver);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		audioManager.PlaySFX(onOut);
	}

	/// <summary>
	/// The click sound plays on press, not on release, and Play lets other code play it too.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		Play();
	}
}
