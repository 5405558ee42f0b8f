/*
 * Keeps a layout element's minimum height at a fraction of the canvas height, or of the screen
 * height when there is no parent canvas. It redraws on enable and whenever that height changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuLevelsFitter : MonoBehaviour
{
	[Range(0f, 1f)] public float screenFill;
	private LayoutElement layoutElement;
	private RectTransform rectTransform;
	private Canvas canvas;

	private float prevHeight;

	private void Awake()
	{
		layoutElement = GetComponent<LayoutElement>();
		canvas = GetComponentInParent<Canvas>();
	}

	private void OnEnable()
	{
		Redraw();
	}

	private void Update()
	{
		var height = GetHeight(canvas);
		if (prevHeight != height)
		{
			Redraw();
		}
	}

	private void Redraw()
	{
		var height = GetHeight(canvas);
		// For example, a 1080-unit canvas with screenFill 0.8 gives a minHeight of 864.
		layoutElement.minHeight = Mathf.RoundToInt(height * screenFill);
		prevHeight = height;
	}

	private static float GetHeight(Canvas canvas)
	{
		var height = -1f;
		if (canvas != null)
		{
			height = canvas.GetComponent<RectTransform>().sizeDelta.y;
		}
		else
		{
			height = Screen.height;
		}

		return height;
	}
}
