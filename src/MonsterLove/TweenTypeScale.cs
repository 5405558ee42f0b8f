/*
 * Scales a Transform's localScale between startScale and endScale, then raises the base Updated
 * event.
 */
using UnityEngine;

namespace MonsterLove
{
	public class TweenTypeScale:TweenType
	{
		public Transform target;
		public Vector3 startScale;
		public Vector3 endScale;

		protected override void OnUpdate( float t )
		{
			target.localScale = TweenUtils.Lerp( startScale, endScale, ease.Evaluate( t ) );
			base.OnUpdate(t);
		}
	}
}
