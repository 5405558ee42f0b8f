// Stand-in for UnityEngine.UI's CanvasScaler (UI package): in constant pixel size mode its scaleFactor becomes the canvas's.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		float m_ScaleFactor = 1f;

		public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set
			{
				m_ScaleFactor = Mathf.Max(0.01f, value);
				Apply();
			}
		}

		void Apply()
		{
			var canvas = GetComponent<Canvas>();
			if(canvas != null && uiScaleMode == ScaleMode.ConstantPixelSize) canvas.scaleFactor = m_ScaleFactor;
		}

		protected override void OnEnable() { Apply(); }
	}
}
