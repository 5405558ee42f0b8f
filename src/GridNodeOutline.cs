/*
 * Sizes and places an outline rect around a parent element, extending it by padding on each side.
 * The outline follows the parent's current size whenever it is enabled or Redraw is called.
 */
using UnityEngine;

public class GridNodeOutline : MonoBehaviour
{
	// grid element to wrap outline around
	public RectTransform parent;

	// additional padding to add
	public Vector2 padding;
	public Vector2 offset;

	RectTransform rectTrans;

	void Awake()
	{
		rectTrans = GetComponent<RectTransform>();
	}

	void OnEnable()
	{
		Redraw();
	}

	public void Redraw()
	{
	    // Returns early when Redraw is called before Awake has cached the RectTransform.
	    if (rectTrans == null)
		    return;

		var size = rectTrans.sizeDelta;

		size.y = parent.sizeDelta.y + padding.y * 2;
		size.x = parent.sizeDelta.x + padding.x * 2;

		// For example, a 100 x 40 parent with padding (4, 4) gives a 108 x 48 outline placed at
		// offset minus (4, 4).
		var pos = offset - padding;

		rectTrans.sizeDelta = size;
		rectTrans.anchoredPosition = pos;
	}    

}
