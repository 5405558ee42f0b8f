// Stand-in for Text Animator's TextAnimator_TMP (plug-in Febucci.UI): sets the text of the TextMeshProUGUI on its object.
using Febucci.UI.Core;
using TMPro;
using UnityEngine;

namespace Febucci.UI
{
	/// <summary>Text effects are not drawn; only the text is set.</summary>
	public class TextAnimator_TMP : MonoBehaviour
	{
		/// <summary>Sets the text, shown whole, or hidden for a typewriter on this object to reveal.</summary>
		public void SetText(string text, bool hideText)
		{
			var typewriter = GetComponent<TypewriterCore>();
			if (typewriter != null)
			{
				typewriter.OnAnimatorText(text, hideText);
				return;
			}
			var tmp = GetComponent<TextMeshProUGUI>();
			if (tmp != null) tmp.text = hideText ? string.Empty : text;
		}
	}
}
