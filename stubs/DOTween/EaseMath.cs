// Stand-in for DOTween's easing equations (plug-in DG.Tweening): the standard curves for the Ease members.
namespace DG.Tweening
{
	internal static class EaseMath
	{
		const float BackOvershoot = 1.70158f;

		/// <summary>Eased position for t in 0..1 (OutBack overshoots past 1 before settling).</summary>
		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InQuad:
					return t * t;
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InOutQuad:
					if (t < 0.5f) return 2f * t * t;
					return -1f + (4f - 2f * t) * t;
				case Ease.OutBack:
					float u = t - 1f;
					return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
				default:
					return t;
			}
		}
	}
}
