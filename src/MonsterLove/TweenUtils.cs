using UnityEngine;

namespace MonsterLove
{
	/// <summary>
	/// Interpolation for the tween types. Not clamped, so ease curves that overshoot 0..1 carry
	/// the value past its ends.
	/// </summary>
	public static class TweenUtils
	{
		public static Vector3 Lerp( Vector3 from, Vector3 to, float t )
		{
			return new Vector3(
				from.x + ( to.x - from.x ) * t,
				from.y + ( to.y - from.y ) * t,
				from.z + ( to.z - from.z ) * t );
		}
	}
}
