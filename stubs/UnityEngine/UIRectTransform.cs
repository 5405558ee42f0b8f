// Stand-in for UnityEngine's RectTransform and RectTransformUtility (engine UI): anchors, pivot, size and the rect they give inside the parent's rect; screen-point conversions.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A Transform laid out inside its parent's rect. anchoredPosition is the pivot's offset from
	/// the anchor reference point; localPosition follows it. When something moves the Transform
	/// directly (position, localPosition, SetParent keeping world position), anchoredPosition is
	/// taken back from localPosition the next time the rect is read.
	/// </summary>
	public class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition = Vector2.zero;
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		// The localPosition that matched anchoredPosition at the last reconcile (a new Transform sits at the origin).
		Vector3 syncedLocal = Vector3.zero;

		// The parent's rect in the parent's local space (empty at the origin without a RectTransform parent).
		Rect ParentRect()
		{
			var p = parent as RectTransform;
			return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
		}

		// A root canvas in a screen-space mode covers the screen: size Screen/scaleFactor, centred, scaled by scaleFactor.
		bool DrivenByCanvas(out Vector2 size, out float scale)
		{
			size = Vector2.zero;
			scale = 1f;
			if(gameObject == null) return false;
			var canvas = GetComponent<Canvas>();
			if(canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return false;
			scale = canvas.scaleFactor > 0f ? canvas.scaleFactor : 1f;
			size = new Vector2(Screen.width / scale, Screen.height / scale);
			return true;
		}

		Vector2 AnchorReference(Rect parentRect)
		{
			var a = new Vector2(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
			return new Vector2(parentRect.x + parentRect.width * a.x, parentRect.y + parentRect.height * a.y);
		}

		/// <summary>Reconciles anchoredPosition and localPosition (see the class comment).</summary>
		internal void SyncLayout()
		{
			if(DrivenByCanvas(out var size, out var scale))
			{
				var screenCentre = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
				if(localPosition != screenCentre) localPosition = screenCentre;
				var s = new Vector3(scale, scale, scale);
				if(localScale != s) localScale = s;
				syncedLocal = localPosition;
				return;
			}
			var reference = AnchorReference(ParentRect());
			var local = localPosition;
			if(local != syncedLocal)
			{
				m_AnchoredPosition = new Vector2(local.x - reference.x, local.y - reference.y);
			}
			else
			{
				var wanted = new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, local.z);
				if(wanted != local) localPosition = wanted;
			}
			syncedLocal = localPosition;
		}

		// After a layout value changed: anchoredPosition stays, localPosition follows, and so do the children's.
		void Changed()
		{
			if(DrivenByCanvas(out _, out _))
			{
				SyncLayout();
			}
			else
			{
				var reference = AnchorReference(ParentRect());
				var local = localPosition;
				localPosition = new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, local.z);
				syncedLocal = localPosition;
			}
			SyncDescendants(this);
		}

		// The whole tree under t, t's parents first.
		internal static void SyncTree(Transform t)
		{
			SyncChain(t);
			if(t != null) SyncDescendants(t);
		}

		static void SyncDescendants(Transform t)
		{
			for(int i = 0; i < t.childCount; i++)
			{
				var child = t.GetChild(i);
				(child as RectTransform)?.SyncLayout();
				SyncDescendants(child);
			}
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { SyncChain(this); m_AnchorMin = value; Changed(); } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { SyncChain(this); m_AnchorMax = value; Changed(); } }
		public Vector2 pivot { get { return m_Pivot; } set { SyncChain(this); m_Pivot = value; Changed(); } }
		public Vector2 anchoredPosition { get { SyncChain(this); return m_AnchoredPosition; } set { SyncChain(this); m_AnchoredPosition = value; Changed(); } }

		public Vector2 sizeDelta
		{
			get
			{
				if(DrivenByCanvas(out var size, out _)) return size;
				return m_SizeDelta;
			}
			set
			{
				SyncChain(this);
				m_SizeDelta = value;
				Changed();
			}
		}

		/// <summary>The rect in local space: the size from anchors and sizeDelta, placed around the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size;
				if(!DrivenByCanvas(out size, out _))
				{
					var p = ParentRect();
					size = new Vector2(p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
				}
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		/// <summary>Sets the size along one axis, keeping the anchors (sizeDelta takes up the difference).</summary>
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			var p = ParentRect();
			float parentSize = i == 0 ? p.width : p.height;
			var sd = m_SizeDelta;
			float span = i == 0 ? m_AnchorMax.x - m_AnchorMin.x : m_AnchorMax.y - m_AnchorMin.y;
			if(i == 0) sd.x = size - parentSize * span;
			else sd.y = size - parentSize * span;
			sizeDelta = sd;
		}

		/// <summary>The four corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			if(fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
				return;
			}
			var r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		/// <summary>The four corners in world space (for a screen-space canvas these are screen pixels).</summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if(fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
				return;
			}
			SyncChain(this);
			GetLocalCorners(fourCornersArray);
			for(int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		public void ForceUpdateRectTransforms() { SyncChain(this); }

		// Brings this RectTransform and its RectTransform parents up to date, the top first.
		internal static void SyncChain(Transform t)
		{
			if(t == null) return;
			SyncChain(t.parent);
			(t as RectTransform)?.SyncLayout();
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// The screen point in rect's local space. Without a camera (screen-space canvas) world space is
		/// screen pixels; with one, the camera ray meets the rect's plane. False if the ray misses it.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if(rect == null) return false;
			if(!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
			var local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, 0f);
			if(rect == null) return false;
			RectTransform.SyncChain(rect);
			if(cam == null)
			{
				// Screen-space overlay: a point on the rect's plane under the screen pixel.
				var plane = new Plane(rect.rotation * Vector3.back, rect.position);
				var ray = new Ray(new Vector3(screenPoint.x, screenPoint.y, -1000f), Vector3.forward);
				if(!plane.Raycast(ray, out float d)) return false;
				worldPoint = ray.GetPoint(d);
				return true;
			}
			var camRay = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
			var rectPlane = new Plane(rect.rotation * Vector3.back, rect.position);
			if(!rectPlane.Raycast(camRay, out float dist)) return false;
			worldPoint = camRay.GetPoint(dist);
			return true;
		}

		/// <summary>A world point in screen pixels: itself for screen-space canvases (no camera), else through the camera.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if(cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			var p = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(p.x, p.y);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			if(!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local)) return false;
			return rect.rect.Contains(local);
		}
	}
}
