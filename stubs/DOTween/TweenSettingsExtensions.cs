// Stand-in for DOTween's TweenSettingsExtensions (plug-in DG.Tweening): the chained settings the game calls.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			t.easeCurve = null;
			return t;
		}

		/// <summary>The curve is read over 0..1 of each loop.</summary>
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			t.easeCurve = animCurve;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		/// <summary>-1 loops forever.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		/// <summary>The end value becomes an offset from the value at start.</summary>
		public static T SetRelative<T>(this T t) where T : Tween
		{
			t.isRelative = true;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}
}
