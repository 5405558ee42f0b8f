/*
 * An asset of tuning values for the gospel screen: colors, easing curves, compact layout
 * thresholds, and the background placement values that GospelBg reads.
 */
using UnityEngine;

namespace Views.Gospel
{
	[CreateAssetMenu(fileName = "GospelConfig", menuName = "Graph/GospelConfig", order = 0)]
	public class GospelConfig : ScriptableObject
	{
		public Color startColor;
		public Color endColor;
		public Color endEndColor;
		[SerializeField] private float offset;
		[SerializeField] private float offsetPhone = 35f;
		public float scale;
		
		[Range(0.0f, 1.0f)]
		public float tDelay;
		public AnimationCurve easePos;
		public AnimationCurve easeScale;
		
		[Tooltip("Witdh (ideal pixels) below which ren is removed and switches to a compact layout")]
		public float compactSizeThres;
		[Tooltip("Scale applied to next button in compact mode")]
		public float btnNextCompactScale;
		[Tooltip("Fudge applied to close button so it's not too close to next button")]
		public float compactCloseButtonPadding;
	
		[Tooltip("Fudge to give bg a bump, so colored stripe is above the container")]
		public float bgOffset;
		public float gizmoRadius = 1.0f;
		
		[Tooltip("Proportion along the left side where the bg should be anchored")]
		[Range(0.0f, 1.0f)] public float bgLeftAnchor01 = 0.5f;

		/// <summary>
		/// Phones (mobile but not iPad) get offsetPhone, which defaults to 35. Every other device,
		/// iPad included, gets offset.
		/// </summary>
		public float GetOffset()
		{
			if (Main.isMobile && !Main.isIPad)
			{
				return offsetPhone;
			}
			return offset;
		}
	}
}
