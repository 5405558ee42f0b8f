/*
 * Shorthand for fetching the RectTransform on a SpriteRenderer's or Image's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Unity2DExtensions
{
    public static RectTransform GetRectTransform(this SpriteRenderer sprite)
    {
        // Returns null when the GameObject has no RectTransform.
        return sprite.GetComponent<RectTransform>();
    }
    public static RectTransform GetRectTransform(this Image image)
    {
        return image.GetComponent<RectTransform>();
    }
}
