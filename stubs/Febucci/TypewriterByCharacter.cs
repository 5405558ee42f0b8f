// Stand-in for Text Animator's TypewriterByCharacter (plug-in Febucci.UI): a typewriter with per-character waits.
using Febucci.Attributes;
using Febucci.UI.Core;

namespace Febucci.UI
{
	/// <summary>Waits a short time after each character, longer after punctuation.</summary>
	public class TypewriterByCharacter : TypewriterCore
	{
		[CharsDisplayTime] public float waitForNormalChars = 0.03f;
		[CharsDisplayTime] public float waitLong = 0.6f;
		[CharsDisplayTime] public float waitMiddle = 0.2f;

		protected override float GetWaitAppearanceTimeOf(char character)
		{
			switch (character)
			{
				case '.':
				case '!':
				case '?':
					return waitLong;
				case ',':
				case ';':
				case ':':
					return waitMiddle;
				default:
					return waitForNormalChars;
			}
		}
	}
}
