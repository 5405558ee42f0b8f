/*
 * Button whose Image swaps sprite, size and tint for selected and disabled states, and which stops
 * raising Triggered while disabled. Awake records the starting sprite and colour as defaults, and
 * the Selected and Disabled setters restore from them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Button))]
public class SelectableButton : MonoBehaviour
{
    public Sprite selectedSprite;
    public Color selectedColor = Color.white;

    public bool colorize;
    public bool resize = true;

    Button button;
    Image imageRenderer;
    Sprite defaultSprite;
    Color defaultColor;

    bool selected;
    bool disabled;

    /// <summary>
    /// Shows an inspector button that calls ToggleSelected by name.
    /// </summary>
    [InspectorButton("ToggleSelected")]
    public bool debugSelected;

    public event Action<SelectableButton> Triggered = delegate
    {
    };

    protected virtual void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Trigger);
        // The Image may sit on this object or the first child that has one; without one, only the
        // events work.
        imageRenderer = GetComponent<Image>();

        if (imageRenderer == null)
        {
            imageRenderer = GetComponentInChildren<Image>();
        }
        if (imageRenderer != null)
        {
            defaultSprite = imageRenderer.sprite;
            defaultColor = imageRenderer.color;
        }
    }

    public virtual void Trigger()
    {
        // The Button component is disabled as well, but Trigger is public, so this check also
        // blocks direct calls.
        if (!disabled)
        {
            Triggered.Dispatch(this);
        }
    }

    public bool Selected
    {
        get { return selected; }
        set 
        {
            selected = value;
            // Without a selectedSprite, nothing visual changes, not even the tint.
            if (imageRenderer != null && selectedSprite != null)
            {
                var sprite = selected ? selectedSprite : defaultSprite;
                imageRenderer.sprite = sprite;
                if (resize)
                {
                    // Sizes the rect to the sprite's pixel rect, e.g. a 64x32 sprite gives a 64x32
                    // rect.
                    imageRenderer.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
                }
                // While disabled, the dimmed colour is kept; Disabled = false reapplies the
                // selection colour.
                if (colorize && !disabled)
                {
                    imageRenderer.color = selected ? selectedColor : defaultColor;
                }
            }
        }
    }

    public bool Disabled
    {
        get { return disabled; }
        set
        {
            disabled = value;
            button.enabled = !disabled;
            if (colorize)
            {
                if (disabled)
                {
                    // Scales the colour channels to a quarter but keeps the alpha, e.g. (1,1,1,1)
                    // becomes (0.25,0.25,0.25,1).
                    Color adjustedColor = defaultColor * 0.25f;
                    adjustedColor.a = defaultColor.a;
                    imageRenderer.color = adjustedColor;
                }
                else
                {
                    imageRenderer.color = selected ? selectedColor : defaultColor;
                }
            }
        }
    }
    public void ReplaceSprites(Sprite icon, Sprite iconSelected)
    {
        defaultSprite = icon;
        selectedSprite = iconSelected;
        // Assigning Selected to itself reapplies the sprite, size and colour with the new sprites.
        Selected = Selected;
    }

    void ToggleSelected() {
        Selected = !Selected;
    }
}
