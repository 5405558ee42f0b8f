// Stand-in for UnityEngine.UI's ScrollRect (UI package): the content's place inside the viewport as a normalized position, moved by setters, drags and the scroll wheel (clamped, no inertia).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		/// <summary>
		/// The event has no public accessor in this stub, so nothing outside can listen to it,
		/// unlike Unity's onValueChanged.
		/// </summary>
		ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		Vector2 pointerStartLocal;
		Vector2 contentStartPosition;
		bool dragging;

		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public float scrollSensitivity { get; set; } = 1f;
		/// <summary>
		/// Only ever set to zero here; Unity computes velocity while dragging and for inertia.
		/// </summary>
		public Vector2 velocity { get; set; }

		RectTransform ViewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

		// The content's rect in the view's local space.
		Bounds ContentBounds()
		{
			var corners = new Vector3[4];
			content.GetWorldCorners(corners);
			var view = ViewRect;
			var b = new Bounds(view.InverseTransformPoint(corners[0]), Vector3.zero);
			for(int i = 1; i < 4; i++) b.Encapsulate(view.InverseTransformPoint(corners[i]));
			return b;
		}

		Bounds ViewBounds()
		{
			var r = ViewRect.rect;
			return new Bounds(new Vector3(r.center.x, r.center.y, 0f), new Vector3(r.width, r.height, 0f));
		}

		float GetNormalized(int axis)
		{
			if(content == null) return 0f;
			RectTransform.SyncChain(content);
			var cb = ContentBounds();
			var vb = ViewBounds();
			float hidden = cb.size[axis] - vb.size[axis];
			if(hidden <= 0f) return vb.min[axis] > cb.min[axis] ? 1f : 0f;
			return (vb.min[axis] - cb.min[axis]) / hidden;
		}

		void SetNormalized(float value, int axis)
		{
			if(content == null) return;
			RectTransform.SyncChain(content);
			var cb = ContentBounds();
			var vb = ViewBounds();
			float hidden = cb.size[axis] - vb.size[axis];
			float wantedMin = vb.min[axis] - value * hidden;
			float offset = wantedMin - cb.min[axis];
			if(Mathf.Abs(offset) < 0.0001f) return;
			var p = content.anchoredPosition;
			p[axis] += offset;
			content.anchoredPosition = p;
			// Raised at once in this stub; Unity invokes onValueChanged from LateUpdate once the
			// position has changed.
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

		/// <summary>(0,0) shows the bottom-left of the content, (1,1) its top-right.</summary>
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}

		// Moves the content, then keeps it within the view (Unity's clamped movement).
		void MoveContent(Vector2 anchored)
		{
			// Always clamps and never eases; Unity's default is elastic movement with inertia,
			// which this stub lacks.
			var old = content.anchoredPosition;
			if(!horizontal) anchored.x = old.x;
			if(!vertical) anchored.y = old.y;
			content.anchoredPosition = anchored;
			for(int axis = 0; axis < 2; axis++)
			{
				var cb = ContentBounds();
				var vb = ViewBounds();
				float hidden = cb.size[axis] - vb.size[axis];
				float n = hidden <= 0f ? 0f : (vb.min[axis] - cb.min[axis]) / hidden;
				float clamped = hidden <= 0f ? (axis == 1 ? 1f : 0f) : Mathf.Clamp01(n);
				if(hidden <= 0f || n != clamped)
				{
					float wantedMin = vb.min[axis] - clamped * hidden;
					var p = content.anchoredPosition;
					p[axis] += wantedMin - cb.min[axis];
					content.anchoredPosition = p;
				}
			}
			if(content.anchoredPosition != old) m_OnValueChanged.Invoke(normalizedPosition);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if(eventData.button != PointerEventData.InputButton.Left) return;
			velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if(eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, eventData.pressEventCamera, out pointerStartLocal);
			contentStartPosition = content.anchoredPosition;
			dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if(!dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
			if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, eventData.pressEventCamera, out var local)) return;
			MoveContent(contentStartPosition + (local - pointerStartLocal));
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if(eventData.button != PointerEventData.InputButton.Left) return;
			dragging = false;
		}

		/// <summary>The wheel moves the content; wheel up shows what is above.</summary>
		public virtual void OnScroll(PointerEventData data)
		{
			if(!IsActive() || content == null) return;
			var delta = data.scrollDelta;
			delta.y *= -1f;
			if(vertical && !horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
			if(horizontal && !vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
			MoveContent(content.anchoredPosition + delta * scrollSensitivity);
		}
	}
}
