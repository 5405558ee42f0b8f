/*
 * Settings menu button without a selected state. It raises Triggered on click and tints its
 * background for press, hover and selection. After a press, exit or deselect it goes back to
 * transparent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Views.Settings
{
    public class SettingsMenuBtnSimple : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public Image bg;
        public Color selectedColor;
        public float pressedFactor;
        public float higlightedFactor;

        private Button btn;
        private SettingsPModel settingsPModel;
        private Color idleColor;

        public event Action Triggered;

        private void Awake()
        {
            btn = GetComponent<Button>();
            btn.onClick.AddListener(OnClicked);

            idleColor = selectedColor;
            // Alpha zero makes the resting background invisible.
            idleColor.a = 0;
        }

        private void OnEnable()
        {
            // Each enable starts from the transparent color, which clears any tint left when the
            // object was disabled mid-press or mid-hover.
            bg.color = idleColor;
        }

        private void OnClicked()
        {
            Triggered.Dispatch();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Lerp covers alpha too: with selectedColor (1, 0.5, 0, 1) and factor 0.5 the result
            // is (0.5, 0.25, 0, 1).
            var c = Color.Lerp(selectedColor, Color.black, pressedFactor);
            bg.color = c;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            bg.color = idleColor;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            var c = selectedColor;
            // Hover shows the selected color at 20% alpha.
            c.a = 0.2f;
            bg.color = c;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            bg.color = idleColor;
        }

        public void OnSelect(BaseEventData eventData)
        {
            OnPointerEnter(null);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            bg.color = idleColor;
        }
    }
}
