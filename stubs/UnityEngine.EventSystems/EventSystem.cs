// Stand-in for UnityEngine.EventSystems' EventSystem and UIBehaviour (UI package): the current event system, selection, and raycasts against the UI graphics on screen.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		GameObject selected;
		bool selecting;
		BaseInputModule module;

		public int pixelDragThreshold { get; set; } = 10;
		public GameObject firstSelectedGameObject { get; set; }

		/// <summary>The first enabled event system (found in the scene if none has enabled itself yet).</summary>
		public static EventSystem current
		{
			get
			{
				systems.RemoveAll(s => s == null);
				if(systems.Count > 0) return systems[0];
				return FindObjectOfType<EventSystem>();
			}
			set
			{
				if(value == null) return;
				systems.Remove(value);
				systems.Insert(0, value);
			}
		}

		protected override void OnEnable()
		{
			if(!systems.Contains(this)) systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
		}

		protected override void Start()
		{
			if(firstSelectedGameObject != null && selected == null) SetSelectedGameObject(firstSelectedGameObject);
		}

		// Unity's event system runs its input module once a frame.
		protected virtual void Update()
		{
			if(current != this) return;
			var m = currentInputModule;
			if(m != null && m.isActiveAndEnabled) m.Process();
		}

		public BaseInputModule currentInputModule
		{
			get
			{
				if(module == null || module.gameObject != gameObject) module = GetComponent<BaseInputModule>();
				return module;
			}
		}

		public GameObject currentSelectedGameObject { get { return selected; } }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

		/// <summary>Deselects the old object and selects the new one, sending IDeselectHandler/ISelectHandler.</summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if(selecting)
			{
				Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
				return;
			}
			selecting = true;
			try
			{
				if(selected != this.selected)
				{
					var old = this.selected;
					if(old != null) ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
					this.selected = selected;
					if(selected != null) ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
				}
			}
			finally
			{
				selecting = false;
			}
		}

		/// <summary>Every raycast-target UI graphic under the pointer, the top-most first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			UIRaycast.Raycast(eventData.position, raycastResults);
		}

		public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

		/// <summary>True when a UI graphic that takes raycasts is under the mouse (touches use the same pointer here).</summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			var results = new List<RaycastResult>();
			Vector3 p = Input.mousePosition;
			UIRaycast.Raycast(new Vector2(p.x, p.y), results);
			return results.Count > 0;
		}

		public override string ToString()
		{
			return "EventSystem: selected " + (selected != null ? selected.name : "none");
		}
	}

	// What Unity's GraphicRaycaster does for every canvas: screen rects of the enabled raycast-target graphics, drawn order reversed.
	internal static class UIRaycast
	{
		internal static void Raycast(Vector2 screenPoint, List<RaycastResult> results)
		{
			var roots = new List<Canvas>();
			foreach(var c in Object.FindObjectsOfType<Canvas>())
			{
				if(c.isRootCanvas && c.isActiveAndEnabled) roots.Add(c);
			}
			// Stable sort: lower sorting order draws first.
			var ordered = new List<Canvas>();
			foreach(var c in roots)
			{
				int i = ordered.Count;
				while(i > 0 && ordered[i - 1].sortingOrder > c.sortingOrder) i--;
				ordered.Insert(i, c);
			}
			int drawIndex = 0;
			var drawn = new List<RaycastResult>();
			foreach(var canvas in ordered)
			{
				var rootRect = canvas.transform as RectTransform;
				if(rootRect == null) continue;
				Camera cam = canvas.eventCameraForRaycast;
				Walk(rootRect, canvas, cam, screenPoint, true, 0, ref drawIndex, drawn);
			}
			// Top-most first: the later an object draws, the higher it sits.
			for(int i = drawn.Count - 1; i >= 0; i--)
			{
				var r = drawn[i];
				r.index = results.Count;
				results.Add(r);
			}
		}

		static void Walk(RectTransform rt, Canvas canvas, Camera cam, Vector2 point, bool blocks, int depth, ref int drawIndex, List<RaycastResult> hits)
		{
			var go = rt.gameObject;
			if(!go.activeInHierarchy) return;
			rt.SyncLayout();
			foreach(var group in go.GetComponents<CanvasGroup>())
			{
				if(!group.enabled) continue;
				if(group.ignoreParentGroups) blocks = group.blocksRaycasts;
				else blocks = blocks && group.blocksRaycasts;
			}
			foreach(var g in go.GetComponents<Graphic>())
			{
				if(!g.isActiveAndEnabled) continue;
				drawIndex++;
				if(!blocks || !g.raycastTarget) continue;
				if(!RectTransformUtility.RectangleContainsScreenPoint(rt, point, cam)) continue;
				if(!PassesMasks(rt, point, cam)) continue;
				hits.Add(new RaycastResult
				{
					gameObject = go,
					depth = depth,
					sortingOrder = canvas.sortingOrder,
					screenPosition = point,
					worldPosition = rt.position,
					distance = 0f,
					eventCamera = cam
				});
			}
			for(int i = 0; i < rt.childCount; i++)
			{
				var child = rt.GetChild(i) as RectTransform;
				if(child != null) Walk(child, canvas, cam, point, blocks, depth + 1, ref drawIndex, hits);
			}
		}

		// RectMask2Ds above a graphic clip its hit area to their own rects.
		static bool PassesMasks(RectTransform rt, Vector2 point, Camera cam)
		{
			for(var t = rt.parent; t != null; t = t.parent)
			{
				var r = t as RectTransform;
				if(r == null) continue;
				bool clips = false;
				foreach(var m in r.GetComponents<RectMask2D>()) if(m.isActiveAndEnabled) clips = true;
				if(clips && !RectTransformUtility.RectangleContainsScreenPoint(r, point, cam)) return false;
			}
			return true;
		}
	}
}
