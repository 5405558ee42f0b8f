// Stand-in for UnityEngine.EventSystems' event data (UI package): BaseEventData, PointerEventData and RaycastResult.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual void Reset() { m_Used = false; }
	}

	public class BaseEventData : AbstractEventData
	{
		readonly EventSystem eventSystem;

		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

		public GameObject selectedObject
		{
			get { return eventSystem != null ? eventSystem.currentSelectedGameObject : null; }
			set { if(eventSystem != null) eventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public int pointerId { get; set; } = -1;
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 scrollDelta { get; set; }
		public InputButton button { get; set; }
		public int clickCount { get; set; }
		public float clickTime { get; set; }
		public bool eligibleForClick { get; set; }
		public bool dragging { get; set; }
		public bool useDragThreshold { get; set; } = true;

		public GameObject pointerEnter { get; set; }
		/// <summary>
		/// Setting pointerPress directly does not change lastPress in this stub; only SetPress
		/// does. Unity's pointerPress setter moves the old value into lastPress itself.
		/// </summary>
		public GameObject pointerPress { get; set; }
		public GameObject lastPress { get; private set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public List<GameObject> hovered = new List<GameObject>();

		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }

		// The camera of the canvas that was hit: null for screen-space canvases, as in Unity.
		public Camera pressEventCamera { get { return pointerPressRaycast.eventCamera; } }

		// Sets pointerPress and remembers the previous one as lastPress (used for click counting).
		internal void SetPress(GameObject press)
		{
			if(pointerPress != press) lastPress = pointerPress;
			pointerPress = press;
		}

		public override string ToString()
		{
			return "position " + position + ", pressPosition " + pressPosition + ", button " + button + ", clickCount " + clickCount
				+ ", pointerEnter " + (pointerEnter != null ? pointerEnter.name : "null") + ", pointerPress " + (pointerPress != null ? pointerPress.name : "null");
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public float distance;
		public int index;
		public int depth;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector2 screenPosition;
		/// <summary>
		/// Unity's RaycastResult has no such field. Its camera comes from the raycaster module.
		/// </summary>
		internal Camera eventCamera;

		public override string ToString()
		{
			return gameObject == null ? "(no hit)" : "Name: " + gameObject.name + ", index " + index + ", depth " + depth + ", sortingOrder " + sortingOrder;
		}
	}
}
