// Stand-in for UnityEngine.EventSystems' handler interfaces and ExecuteEvents (UI package): delivers an event to the enabled components of an object that implement its handler.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>
		/// In this stub, event data of the wrong type throws InvalidCastException, and null passes
		/// through. Unity's ValidateEventData throws ArgumentException in both cases.
		/// </summary>
		static T Pointer<T>(BaseEventData data) where T : BaseEventData { return (T)data; }

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, d) => h.OnPointerEnter(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, d) => h.OnPointerExit(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get { return (h, d) => h.OnInitializePotentialDrag(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, d) => h.OnBeginDrag(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IDragHandler> dragHandler { get { return (h, d) => h.OnDrag(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, d) => h.OnEndDrag(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IDropHandler> dropHandler { get { return (h, d) => h.OnDrop(Pointer<PointerEventData>(d)); } }
		public static EventFunction<IScrollHandler> scrollHandler { get { return (h, d) => h.OnScroll(Pointer<PointerEventData>(d)); } }
		public static EventFunction<ISelectHandler> selectHandler { get { return (h, d) => h.OnSelect(d); } }
		/// <summary>
		/// This stub defines ISubmitHandler but has no functor for it, unlike Unity's
		/// ExecuteEvents, which has submitHandler.
		/// </summary>
		public static EventFunction<IDeselectHandler> deselectHandler { get { return (h, d) => h.OnDeselect(d); } }

		// The components of target that take T; a Behaviour only while it is active and enabled.
		static List<T> Receivers<T>(GameObject target) where T : IEventSystemHandler
		{
			var result = new List<T>();
			if(target == null) return result;
			foreach(var c in target.GetComponents<Component>())
			{
				if(!(c is T)) continue;
				var b = c as Behaviour;
				if(b != null && !b.isActiveAndEnabled) continue;
				result.Add((T)(object)c);
			}
			return result;
		}

		/// <summary>Calls functor on every enabled handler of T on target; true if there was one.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var receivers = Receivers<T>(target);
			// There is no try/catch here, so a handler that throws stops the remaining handlers
			// and the exception reaches the caller. Unity logs each handler's exception and
			// carries on.
			foreach(var r in receivers) functor(r, eventData);
			return receivers.Count > 0;
		}

		/// <summary>Sends to the first object from root upwards that takes T and returns it, or null.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			var handler = GetEventHandler<T>(root);
			if(handler != null) Execute(handler, eventData, callbackFunction);
			return handler;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Receivers<T>(go).Count > 0; }

		/// <summary>The first object from root upwards (root included) with an enabled handler of T.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if(root == null) return null;
			for(var t = root.transform; t != null; t = t.parent)
			{
				if(CanHandleEvent<T>(t.gameObject)) return t.gameObject;
			}
			return null;
		}
	}
}
