/*
 * Fades a SpriteRenderer's alpha between startAlpha and endAlpha while keeping the color captured
 * at start.
 */
using UnityEngine;

namespace MonsterLove
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class TweenType2DAlpha:TweenType
	{
		public SpriteRenderer target;
		public float startAlpha;
		public float endAlpha = 1;

		Color rgb;

		protected override void OnStart()
		{
			this.rgb = target.color;
		}

		protected override void OnUpdate( float t )
		{
			var c = rgb;
			// t arrives already shaped by the tween's curve, and this component's own ease is
			// applied on top of it.
			c.a = Mathf.Lerp( startAlpha, endAlpha, ease.Evaluate( t ) );
			target.color = c;
		}
	}
}
