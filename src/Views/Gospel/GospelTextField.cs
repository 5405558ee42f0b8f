/*
 * Wraps a TextMeshPro field whose typewriter starts only when asked. Text is shown by assigning
 * text or calling SetLocTerm, both of which start the typewriter, or at once through
 * SetTextSilently. When the typewriter finishes, the field raises TypewriterCompleted with its
 * index. After Reset, IsAnimating stays true until text is given or the animation is skipped, so
 * callers can wait on it.
 */
using System;
using Febucci.UI;
using Febucci.UI.Core;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.UI;

namespace Views.Gospel
{
    public class GospelTextField : MonoBehaviour
    {
        private bool waitingForAnimation = true;
        public int index;
        public TextMeshProUGUI textField;
        private TypewriterByCharacter typerwriter;
        private Localize localize;
        private RectTransform rectTransform;

        public event Action<int> TypewriterCompleted;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            typerwriter = textField.GetComponent<TypewriterByCharacter>();
            // Keeps the typewriter from starting on its own when the text changes, so only the
            // calls below start it.
            typerwriter.startTypewriterMode = TypewriterCore.StartTypewriterMode.DoNotStart;
            typerwriter.onTextShowed.AddListener(OnTextShown);

            localize = textField.GetComponent<Localize>();
        }

        public void Reset()
        {
            // The field counts as animating until new text is given, even though nothing is
            // showing yet.
            waitingForAnimation = true;
            textField.text = string.Empty;
        }

        public void SkipAnim()
        {
            waitingForAnimation = false;
            typerwriter.SkipTypewriter();
        }

        public void OnTextShown()
        {
            waitingForAnimation = false;
            // Passes index so a shared listener can tell which field finished.
            TypewriterCompleted.Dispatch(index);
        }

        public bool IsAnimating => waitingForAnimation || typerwriter.isShowingText;

        public string text
        {
            get => textField.text;
            set
            {
                // The components are fetched again in case this setter runs before Awake.
                if (localize == null) localize = textField.GetComponent<Localize>();
                if (typerwriter == null) typerwriter = textField.GetComponent<TypewriterByCharacter>();

                // From here IsAnimating depends only on the typewriter's own isShowingText.
                waitingForAnimation = false;
                typerwriter.ShowText(value);
                typerwriter.StartShowingText(true);
            }
        }

        public void SetLocTerm(string locID)
        {
            localize.SetTerm(locID);
            waitingForAnimation = false;
            typerwriter.StartShowingText(true);
        }

        public void SetTextSilently(string text)
        {
            // Sets the text on both TextMeshPro and the text animator without starting the
            // typewriter, then forces a mesh rebuild.
            textField.SetText(text);
            textField.textInfo.wordInfo = Array.Empty<TMP_WordInfo>();
            textField.GetComponent<TextAnimator_TMP>().SetText(text, false);
            textField.ForceMeshUpdate(true, true);
        }

        public Color color
        {
            get => textField.color;
            set => textField.color = value;
        }

        public void SetSize(FontSizeConfig config)
        {
            // Only the upper bound of the font size is set.
            textField.fontSizeMax = config.GetGospelFontSizeMax();
        }

        public RectTransform RectTransform => rectTransform;
    }
}
