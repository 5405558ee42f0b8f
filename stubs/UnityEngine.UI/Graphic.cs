// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, RawImage and RectMask2D (UI package): colour, sprite/texture and raycast flags; drawing is inert.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		protected Color m_Color = Color.white;
		bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		Sprite m_Sprite;
		Sprite m_OverrideSprite;
		float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		/// <summary>Shown instead of sprite while set; reads back the sprite when unset.</summary>
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set { m_OverrideSprite = value; }
		}

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;
		Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
	}

	/// <summary>Clips raycasts (and, in Unity, drawing) of the graphics below it to its rect.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class RectMask2D : UIBehaviour
	{
	}
}
