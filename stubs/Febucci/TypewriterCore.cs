// Stand-in for Text Animator's TypewriterCore (plug-in Febucci.UI.Core): shows the text of the TextMeshProUGUI on its object a character at a time over game time.
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI.Core
{
	/// <summary>
	/// The typewriter reveals its text by writing a growing part of it into the TMP text each frame
	/// (markup tags appear whole, at once), and raises onTextShowed once all of it shows.
	/// </summary>
	public abstract class TypewriterCore : MonoBehaviour
	{
		public enum StartTypewriterMode
		{
			/// <summary>ShowText starts typing at once.</summary>
			AutomaticallyFromAllEvents,
			/// <summary>Typing only starts from StartShowingText.</summary>
			DoNotStart
		}

		public StartTypewriterMode startTypewriterMode = StartTypewriterMode.AutomaticallyFromAllEvents;

		public UnityEvent onTextShowed = new UnityEvent();

		/// <summary>Text to reveal.</summary>
		string fullText = string.Empty;
		/// <summary>What this typewriter last wrote into the TMP text, to notice writes by others.</summary>
		string lastWritten;
		/// <summary>Characters of fullText shown so far.</summary>
		int shownLength;
		float waitLeft;
		TextMeshProUGUI tmp;

		public bool isShowingText { get; private set; }

		/// <summary>Seconds to wait after showing this character.</summary>
		protected abstract float GetWaitAppearanceTimeOf(char character);

		/// <summary>Sets a new text; it starts typing unless the mode is DoNotStart, otherwise it stays hidden.</summary>
		public void ShowText(string text)
		{
			fullText = text ?? string.Empty;
			isShowingText = false;
			shownLength = 0;
			Write(string.Empty);
			if (startTypewriterMode != StartTypewriterMode.DoNotStart) StartShowingText(true);
		}

		/// <summary>Starts revealing the text (from the start with restart), picking up text set from outside.</summary>
		public void StartShowingText(bool restart = false)
		{
			PickUpOutsideText();
			if (restart || shownLength >= fullText.Length) shownLength = 0;
			waitLeft = 0f;
			isShowingText = true;
			Write(VisiblePart());
		}

		/// <summary>Shows all the text at once and reports it shown.</summary>
		public void SkipTypewriter()
		{
			PickUpOutsideText();
			if (!isShowingText) return;
			Finish();
		}

		/// <summary>Text set through the animator: shown whole, or hidden until typed.</summary>
		internal void OnAnimatorText(string text, bool hideText)
		{
			fullText = text ?? string.Empty;
			isShowingText = false;
			shownLength = hideText ? 0 : fullText.Length;
			Write(hideText ? string.Empty : fullText);
		}

		protected virtual void Update()
		{
			if (!isShowingText) return;
			if (PickUpOutsideText() && fullText.Length == 0)
			{
				// The text was cleared from outside while typing: nothing left to show.
				isShowingText = false;
				return;
			}
			waitLeft -= Time.deltaTime;
			while (waitLeft <= 0f && shownLength < fullText.Length)
			{
				char shown = RevealNext();
				waitLeft += GetWaitAppearanceTimeOf(shown);
			}
			if (shownLength >= fullText.Length)
			{
				Finish();
				return;
			}
			Write(VisiblePart());
		}

		void Finish()
		{
			shownLength = fullText.Length;
			isShowingText = false;
			Write(fullText);
			onTextShowed.Invoke();
		}

		/// <summary>Shows one more character (a whole markup tag counts as none) and returns it.</summary>
		char RevealNext()
		{
			while (shownLength < fullText.Length && fullText[shownLength] == '<')
			{
				int close = fullText.IndexOf('>', shownLength);
				if (close < 0) break;
				shownLength = close + 1;
			}
			if (shownLength >= fullText.Length) return ' ';
			char c = fullText[shownLength];
			shownLength++;
			return c;
		}

		string VisiblePart()
		{
			return fullText.Substring(0, Mathf.Clamp(shownLength, 0, fullText.Length));
		}

		TextMeshProUGUI Target
		{
			get
			{
				if (tmp == null) tmp = GetComponent<TextMeshProUGUI>();
				return tmp;
			}
		}

		/// <summary>Takes text written into the TMP text by others as the text to reveal; true if it changed.</summary>
		bool PickUpOutsideText()
		{
			var target = Target;
			if (target == null) return false;
			string current = target.text ?? string.Empty;
			if (lastWritten == null || current != lastWritten)
			{
				fullText = current;
				lastWritten = current;
				if (shownLength > fullText.Length) shownLength = fullText.Length;
				return true;
			}
			return false;
		}

		void Write(string text)
		{
			var target = Target;
			lastWritten = text;
			if (target != null) target.text = text;
		}
	}
}
