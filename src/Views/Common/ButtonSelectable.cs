/*
 * Gives a button a lasting selected look by swapping its color block between the inspector colors
 * and the colors it started with; changes to the public selected field at runtime are picked up in
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Views.Common
{
    public class ButtonSelectable : MonoBehaviour
    {
        public bool selected;

        public Color selectedColor;

        public Color selectedHighlightColor;
        
        private Button button;

        private bool wasSelected;

        private Color normalColor;

        private Color highlightedColor;

        void Awake()
        {
            // The original normal and highlighted colors are captured before SetSelected changes
            // them, so deselecting can restore them.
            button = GetComponent<Button>();

            normalColor = button.colors.normalColor;

            highlightedColor = button.colors.highlightedColor;

            SetSelected(selected);
        }

        void Update()
        {
            // wasSelected records the last applied state, so the colors are rebuilt only when
            // selected changes.
            if (wasSelected != selected)
            {
                SetSelected(selected);
            }
        }

        public void SetSelected(bool isSelected)
        {
            selected = isSelected;

            wasSelected = isSelected;

            ColorBlock colors = button.colors;

            if (selected)
            {
                colors.normalColor = selectedColor;

                colors.highlightedColor = selectedHighlightColor;

                colors.selectedColor = selectedHighlightColor;
            }
            else
            {
                colors.normalColor = normalColor;

                colors.highlightedColor = highlightedColor;

                colors.selectedColor = highlightedColor;
            }

            // ColorBlock is a struct, so the edited copy must be assigned back for the button to
            // change.
            button.colors = colors;
        }
    }
}
