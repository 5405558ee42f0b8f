/*
 * Fades the alpha of a renderer's material color property, named by colorPropName, between
 * startAlhpa and endAlpha.
 */
using UnityEngine;

namespace MonsterLove
{
	public class TweenTypeAlpha:TweenType
	{
		public string colorPropName = "_Color";
		public Renderer target;
		public float startAlhpa;
		public float endAlpha;

		Color rgb;
		Material mat;
		protected override void OnStart()
		{
			// Renderer.material gives this renderer its own material instance, so the fade leaves
			// shared materials untouched.
			mat = target.material;
			rgb = mat.GetColor( colorPropName );
		}

		protected override void OnUpdate( float t )
		{
			var c = rgb;
			c.a = Mathf.Lerp( startAlhpa, endAlpha, ease.Evaluate( t ) );
			mat.SetColor( colorPropName, c );
		}
	}
}
