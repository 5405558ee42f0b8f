using TMPro;
using UnityEngine;

namespace Views
{
    /// <summary>
    /// A label for text the game does not control (level names, workshop titles, user names): text
    /// the main font can show goes to the main text field, anything else to the fallback field,
    /// whose font covers more scripts. Only one of the two is shown.
    /// </summary>
    public class FallbackLabel : MonoBehaviour
    {
        public TextMeshProUGUI primary;
        public TextMeshProUGUI fallback;
        /// <summary>
        /// Highest character the main font has a glyph for (Latin Extended-B by default).
        /// </summary>
        public int primaryMaxChar = 0x024F;

        private string text = string.Empty;
        private RectTransform rectTransform;

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? string.Empty;
                bool usePrimary = fallback == null || PrimaryCovers(text);
                if (primary != null)
                {
                    primary.text = usePrimary ? text : string.Empty;
                    primary.gameObject.SetActive(usePrimary);
                }
                if (fallback != null)
                {
                    fallback.text = usePrimary ? string.Empty : text;
                    fallback.gameObject.SetActive(!usePrimary);
                }
            }
        }

        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = GetComponent<RectTransform>();
                }
                return rectTransform;
            }
        }

        private bool PrimaryCovers(string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] > primaryMaxChar && !char.IsWhiteSpace(value[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
