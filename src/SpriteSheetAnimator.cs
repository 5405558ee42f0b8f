/*
 * Plays a sprite array as a timed animation on an optional SpriteRenderer and/or Image on the same
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteSheetAnimator : MonoBehaviour
{
	public Sprite[] sprites;
	public float framerate = 30;
	public bool loop = true;
	public bool playOnAwake = true;

	SpriteRenderer spriteRenderer;
	Image imageRenderer;
	float startTime;
	bool isPlaying;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		imageRenderer = GetComponent<Image>();
	}

	/// <summary>
	/// Each enable restarts from the first frame when playOnAwake is set.
	/// </summary>
	public void OnEnable()
	{
		if (playOnAwake)
		{
			Play();
		}
	}

	public void Play()
	{
		startTime = Time.time;
		isPlaying = true;
	}

	void Update()
	{
		if (!isPlaying) return;

		// The frame is floor(elapsed seconds × framerate), e.g. 0.1 s at 30 fps gives frame 3.
		int currentTick = Mathf.FloorToInt((Time.time - startTime) * framerate);

		if (currentTick >= sprites.Length)
		{
			if (loop)
			{
				// Wraps around, e.g. 10 sprites and tick 23 gives frame 3.
				currentTick %= sprites.Length;
			} else
			{
				Stop();
				return;
			}
		}
		if (spriteRenderer != null)
		{
			spriteRenderer.sprite = sprites[currentTick];
		}
		if (imageRenderer != null)
		{
			imageRenderer.sprite = sprites[currentTick];
		}
	}

	private void Stop()
	{
		isPlaying = false;
		// Only the SpriteRenderer is cleared; an Image keeps the last frame it drew.
		if (spriteRenderer != null)
		{
			spriteRenderer.sprite = null;
		}
	}
}
