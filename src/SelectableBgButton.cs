/*
 * Generic selectable list button with a data payload. Clicks raise one of two events carrying that
 * payload, and callers drive its selection background and kind indicators.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

[RequireComponent(typeof(Button))]
public class SelectableBgButton<T> : MonoBehaviour, IPointerClickHandler
{
    public T data;
    public Image bg;
    public Image kindEnabledImg;

    Button button;

    public event Action<T> Triggered = delegate
    {
    };

    public event Action<T> TriggeredRightClick = delegate
    {
    };

    protected virtual void Awake()
    {
        button = GetComponent<Button>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Left click raises Triggered, right click raises TriggeredRightClick, and middle clicks
        // are ignored.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            Triggered.Dispatch(data);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            TriggeredRightClick.Dispatch(data);
        }
    }

    /// <summary>
    /// Write-only; selection only shows or hides the background image.
    /// </summary>
    public bool Selected { set { bg.gameObject.SetActive(value); } }

    public void OnKindEnabledChanged(bool isEnabled)
    {
        // kindEnabledImg is optional, so buttons without it ignore this call.
        if (kindEnabledImg != null)
        {
            kindEnabledImg.gameObject.SetActive(isEnabled);
        }
    }
    public void OnKindVisibleChanged(bool isVisible)
    {
        // Hides the entire button, not just an indicator.
        gameObject.SetActive(isVisible);
    }
}
