/*
 * Moves a Transform between startPosition and endPosition, in world or local space, and then
 * raises the base Updated event.
 */
using UnityEngine;

namespace MonsterLove
{
	public class TweenTypePos:TweenType
	{
		public Transform target;

		public bool useWorldspace = true;

		public Vector3 startPosition;
		public Vector3 endPosition;

		protected override void OnUpdate( float t )
		{
			if( useWorldspace ) {
				target.position = TweenUtils.Lerp( startPosition, endPosition, ease.Evaluate( t ) );
			} else {
				target.localPosition = TweenUtils.Lerp( startPosition, endPosition, ease.Evaluate( t ) );
			}
			base.OnUpdate(t);
		}
	}
}
