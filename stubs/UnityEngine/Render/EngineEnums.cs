// Stand-in for UnityEngine's small engine enums that Transform names (engine): Space.

namespace UnityEngine
{
	/// <summary>The frame a Translate or Rotate is given in.</summary>
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
