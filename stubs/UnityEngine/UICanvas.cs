// Stand-in for UnityEngine's Canvas, CanvasGroup and RenderMode (engine UI): the root of a UI tree (a screen-space root covers the screen) and group alpha/interactable/raycast flags.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		float m_ScaleFactor = 1f;

		public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		public int sortingOrder { get; set; }
		public Camera worldCamera { get; set; }

		/// <summary>Pixels per canvas unit on a screen-space root canvas (a CanvasScaler sets it).</summary>
		public float scaleFactor
		{
			get { return isRootCanvas ? m_ScaleFactor : rootCanvas.scaleFactor; }
			set
			{
				m_ScaleFactor = value > 0f ? value : 1f;
				if(gameObject != null) RectTransform.SyncTree(transform);
			}
		}

		public bool isRootCanvas
		{
			get
			{
				for(var t = transform != null ? transform.parent : null; t != null; t = t.parent)
				{
					if(t.GetComponent<Canvas>() != null) return false;
				}
				return true;
			}
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for(var t = transform != null ? transform.parent : null; t != null; t = t.parent)
				{
					var c = t.GetComponent<Canvas>();
					if(c != null) root = c;
				}
				return root;
			}
		}

		// Screen-space canvases are laid out in screen pixels and take no camera; a world-space one projects through its camera.
		internal Camera eventCameraForRaycast
		{
			get
			{
				var root = rootCanvas;
				if(root.renderMode != RenderMode.WorldSpace) return null;
				return root.worldCamera != null ? root.worldCamera : Camera.main;
			}
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }

		/// <summary>False when this group or a group above it (up to one that ignores its parents) turns interaction off.</summary>
		internal static bool AllowsInteraction(GameObject go)
		{
			for(var t = go != null ? go.transform : null; t != null; t = t.parent)
			{
				foreach(var g in t.GetComponents<CanvasGroup>())
				{
					if(!g.enabled) continue;
					if(!g.interactable) return false;
					if(g.ignoreParentGroups) return true;
				}
			}
			return true;
		}
	}
}
