// Stand-in for DOTween's shortcut extensions (plug-in DG.Tweening): Transform tweens (ShortcutExtensions) and UI Image fade (ShortcutExtensions46).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			var t = DOTween.ToVector3(() => target.position, x => target.position = x, endValue, duration);
			t.target = target;
			return t;
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			var t = DOTween.ToFloat(() => target.position.x, x =>
			{
				var p = target.position;
				p.x = x;
				target.position = p;
			}, endValue, duration);
			t.target = target;
			return t;
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			var t = DOTween.ToFloat(() => target.position.y, y =>
			{
				var p = target.position;
				p.y = y;
				target.position = p;
			}, endValue, duration);
			t.target = target;
			return t;
		}

		/// <summary>Turns to the given Euler angles, each axis the short way round.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			bool captured = false;
			// In this stub SetRelative does not make this rotation relative, because the tweened
			// value is a 0-to-1 progress that always ends at 1, unlike DOTween, where SetRelative
			// on DORotate turns by endValue from the current angles.
			var t = DOTween.ToFloat(() => 0f, p =>
			{
				if (!captured)
				{
					from = target.eulerAngles;
					captured = true;
				}
				var to = endValue;
				var e = new Vector3(
					from.x + ShortAngle(from.x, to.x) * p,
					from.y + ShortAngle(from.y, to.y) * p,
					from.z + ShortAngle(from.z, to.z) * p);
				target.rotation = Quaternion.Euler(e);
			}, 1f, duration);
			t.target = target;
			return t;
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			var t = DOTween.ToVector3(() => target.localScale, x => target.localScale = x, endValue, duration);
			t.target = target;
			return t;
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			var t = DOTween.ToFloat(() => target.localScale.y, y =>
			{
				var s = target.localScale;
				s.y = y;
				target.localScale = s;
			}, endValue, duration);
			t.target = target;
			return t;
		}

		static float ShortAngle(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}
	}

	public static class ShortcutExtensions46
	{
		/// <summary>Fades the image's colour alpha to endValue.</summary>
		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			var t = DOTween.ToFloat(() => target.color.a, a =>
			{
				var c = target.color;
				c.a = a;
				target.color = c;
			}, endValue, duration);
			t.target = target;
			return t;
		}
	}
}
