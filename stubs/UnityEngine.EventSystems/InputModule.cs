// Stand-in for UnityEngine.EventSystems' BaseInputModule and StandaloneInputModule (UI package): turns the mouse (Input) into hover, press, release, click, drag and scroll events.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
		public abstract void Process();
	}

	/// <summary>
	/// Add it next to the EventSystem to have the mouse drive the UI each frame, as in Unity:
	/// enter/exit on hover, down/up/click per button, potential drag, begin/drag/end drag past the
	/// drag threshold, scroll. Only the left button drags.
	/// </summary>
	public class StandaloneInputModule : BaseInputModule
	{
		const float DoubleClickTime = 0.3f;

		readonly PointerEventData[] buttons = new PointerEventData[3];
		Vector2 lastPosition;
		bool hasPosition;

		PointerEventData Data(int i)
		{
			if(buttons[i] == null) buttons[i] = new PointerEventData(eventSystem) { button = (PointerEventData.InputButton)i, pointerId = -1 - i };
			return buttons[i];
		}

		/// <summary>
		/// Only the mouse is read here: there are no touches, keyboard navigation, submit or
		/// cancel, all of which Unity's StandaloneInputModule also handles.
		/// </summary>
		public override void Process()
		{
			var es = eventSystem;
			if(es == null) return;
			Vector3 m = Input.mousePosition;
			var pos = new Vector2(m.x, m.y);
			var delta = hasPosition ? pos - lastPosition : Vector2.zero;
			lastPosition = pos;
			hasPosition = true;

			var results = new List<RaycastResult>();
			var probe = new PointerEventData(es) { position = pos };
			es.RaycastAll(probe, results);
			var hit = results.Count > 0 ? results[0] : default(RaycastResult);
			var over = hit.gameObject;

			for(int i = 0; i < 3; i++)
			{
				var d = Data(i);
				d.Reset();
				d.position = pos;
				d.delta = delta;
				d.scrollDelta = i == 0 ? Input.mouseScrollDelta : Vector2.zero;
				d.pointerCurrentRaycast = hit;
			}

			var left = Data(0);
			HandleEnterExit(left, over);
			for(int i = 0; i < 3; i++)
			{
				var d = Data(i);
				if(Input.GetMouseButtonDown(i)) Press(es, d, hit);
				if(i == 0) HandleDrag(es, d);
				if(Input.GetMouseButtonUp(i)) Release(d, over);
			}
			if(left.scrollDelta.sqrMagnitude > 0f && over != null)
			{
				ExecuteEvents.ExecuteHierarchy(over, left, ExecuteEvents.scrollHandler);
			}
		}

		static List<Transform> Chain(GameObject go)
		{
			var list = new List<Transform>();
			for(var t = go != null ? go.transform : null; t != null; t = t.parent) list.Add(t);
			return list;
		}

		// Exit goes to the old object and its parents up to the shared parent; enter to the new chain down from it.
		void HandleEnterExit(PointerEventData d, GameObject newEnter)
		{
			if(d.pointerEnter == newEnter) return;
			var oldChain = Chain(d.pointerEnter);
			var newChain = Chain(newEnter);
			foreach(var t in oldChain)
			{
				if(newChain.Contains(t)) break;
				ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerExitHandler);
				d.hovered.Remove(t.gameObject);
			}
			d.pointerEnter = newEnter;
			// Enter events go outermost first here. Unity sends them from the new object upwards
			// towards the shared parent.
			for(int i = newChain.Count - 1; i >= 0; i--)
			{
				var t = newChain[i];
				if(oldChain.Contains(t)) continue;
				ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerEnterHandler);
				d.hovered.Add(t.gameObject);
			}
			// Copy hover to the other buttons, which share the pointer.
			for(int i = 1; i < 3; i++) if(buttons[i] != null) buttons[i].pointerEnter = newEnter;
		}

		void Press(EventSystem es, PointerEventData d, RaycastResult hit)
		{
			var over = hit.gameObject;
			d.eligibleForClick = true;
			d.delta = Vector2.zero;
			d.dragging = false;
			d.useDragThreshold = true;
			d.pressPosition = d.position;
			d.pointerPressRaycast = hit;

			// Clicking elsewhere drops the selection, as Unity's module does.
			if(ExecuteEvents.GetEventHandler<ISelectHandler>(over) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, d);

			var pressed = ExecuteEvents.ExecuteHierarchy(over, d, ExecuteEvents.pointerDownHandler);
			if(pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);

			float time = Time.unscaledTime;
			if(pressed != null && pressed == d.lastPress && time - d.clickTime < DoubleClickTime) d.clickCount++;
			else d.clickCount = 1;
			d.clickTime = time;

			d.SetPress(pressed);
			d.rawPointerPress = over;
			// In Unity, the right and middle buttons can drag too.
			d.pointerDrag = d.button == PointerEventData.InputButton.Left ? ExecuteEvents.GetEventHandler<IDragHandler>(over) : null;
			if(d.pointerDrag != null) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.initializePotentialDrag);
		}

		void HandleDrag(EventSystem es, PointerEventData d)
		{
			// Unity skips drag events on frames where the pointer has not moved. Here OnDrag is
			// sent on every frame while the left button is held.
			if(!Input.GetMouseButton(0) || d.pointerDrag == null) return;
			if(!d.dragging)
			{
				float threshold = es.pixelDragThreshold;
				if(!d.useDragThreshold || (d.position - d.pressPosition).sqrMagnitude >= threshold * threshold)
				{
					ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
					d.dragging = true;
				}
			}
			if(d.dragging)
			{
				if(d.pointerPress != d.pointerDrag)
				{
					ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
					d.eligibleForClick = false;
					d.SetPress(null);
					d.rawPointerPress = null;
				}
				ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
			}
		}

		void Release(PointerEventData d, GameObject over)
		{
			ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
			var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
			if(d.pointerPress != null && d.pointerPress == clickHandler && d.eligibleForClick)
			{
				ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
			}
			else if(d.pointerDrag != null && d.dragging)
			{
				ExecuteEvents.ExecuteHierarchy(over, d, ExecuteEvents.dropHandler);
			}
			d.eligibleForClick = false;
			d.SetPress(null);
			d.rawPointerPress = null;
			if(d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
			d.dragging = false;
			d.pointerDrag = null;
		}
	}
}
