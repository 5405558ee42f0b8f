// Stand-in for Text Animator's inspector attributes (plug-in Febucci.Attributes): marks a field as a per-character display time.
using UnityEngine;

namespace Febucci.Attributes
{
	/// <summary>Inspector hint on typewriter wait fields; no effect at run time.</summary>
	public class CharsDisplayTimeAttribute : PropertyAttribute
	{
	}
}
