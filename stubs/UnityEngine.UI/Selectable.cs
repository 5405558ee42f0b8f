// Stand-in for UnityEngine.UI's Selectable, ColorBlock, Button, Toggle, ToggleGroup and Slider (UI package): interactable state, selection, and the pointer handlers that make clicks, toggles and slider drags work.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color selectedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color(1f, 1f, 1f, 1f),
					highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
					pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
					selectedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
					disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f),
					colorMultiplier = 1f,
					fadeDuration = 0.1f
				};
			}
		}
	}

	/// <summary>
	/// Base of the clickable controls. Tracks hover, press and selection like Unity's; the colour
	/// transitions only matter for drawing, so they are kept as data.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		bool m_Interactable = true;
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;

		protected bool isPointerInside { get; set; }
		protected bool isPointerDown { get; set; }
		protected bool hasSelection { get; set; }

		/// <summary>
		/// Unity's setter also clears the EventSystem selection when this turns false; this stub
		/// only stores the flag.
		/// </summary>
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

		/// <summary>Interactable, and no enclosing CanvasGroup turns interaction off.</summary>
		public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.AllowsInteraction(gameObject); }

		protected override void OnDisable()
		{
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
			var es = EventSystem.current;
			if(es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if(eventData.button != PointerEventData.InputButton.Left) return;
			// A press selects the control, as Unity's automatic navigation does.
			if(IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if(eventData.button != PointerEventData.InputButton.Left) return;
			isPointerDown = false;
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
		public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
		public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		void Press()
		{
			if(!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}

		/// <summary>A left click on an active, interactable button invokes onClick.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if(eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		bool m_IsOn;
		/// <summary>
		/// Nothing in this stub assigns this field, as Unity's public group property would, so a
		/// toggle here never joins a group.
		/// </summary>
		ToggleGroup m_Group;
		ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			if(m_Group != null) m_Group.UnregisterToggle(this);
			base.OnDisable();
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if(m_Group != null) m_Group.UnregisterToggle(this);
			if(setMemberValue) m_Group = newGroup;
			if(newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			// A toggle that joins a group switched on turns the others off.
			if(newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		void Set(bool value, bool sendCallback)
		{
			if(m_IsOn == value) return;
			m_IsOn = value;
			if(m_Group != null && m_Group.isActiveAndEnabled && IsActive())
			{
				// Within a group that must keep one on, the last one on cannot be switched off.
				if(m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			if(sendCallback) m_OnValueChanged.Invoke(m_IsOn);
		}

		void InternalToggle()
		{
			if(!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		/// <summary>A left click on an active, interactable toggle flips isOn.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if(eventData.button != PointerEventData.InputButton.Left) return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		internal void RegisterToggle(Toggle toggle)
		{
			if(!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
		}

		internal void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

		/// <summary>Switches every other toggle of the group off.</summary>
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			// Unity throws ArgumentException when the toggle is not in the group; this stub does
			// not check.
			foreach(var t in m_Toggles.ToArray())
			{
				if(t == toggle) continue;
				if(sendCallback) t.isOn = false;
				else t.SetIsOnWithoutNotify(false);
			}
		}

		public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float m_MinValue;
		float m_MaxValue = 1f;
		/// <summary>
		/// Never set in this stub, so values are never rounded; Unity exposes this as wholeNumbers.
		/// </summary>
		bool m_WholeNumbers;
		float m_Value;
		/// <summary>
		/// Always LeftToRight here, as nothing sets it; Unity exposes this as direction.
		/// </summary>
		Direction m_Direction = Direction.LeftToRight;
		SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		/// <summary>
		/// Only used to find the track; Unity also resizes the fill to match the value, which this
		/// stub does not.
		/// </summary>
		public RectTransform fillRect { get; set; }

		// Changing the range re-clamps the value, which notifies like Unity's.
		public float minValue { get { return m_MinValue; } set { if(m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get { return m_MaxValue; } set { if(m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); } }

		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

		float ClampValue(float input)
		{
			// As Unity's: below min gives min, else above max gives max (min wins while the range is inverted).
			float v = input < m_MinValue ? m_MinValue : (input > m_MaxValue ? m_MaxValue : input);
			if(m_WholeNumbers) v = Mathf.Round(v);
			return v;
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if(m_Value == newValue) return;
			m_Value = newValue;
			if(sendCallback) m_OnValueChanged.Invoke(newValue);
		}

		bool Reversed { get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; } }
		int Axis { get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1; } }

		// The pointer's place along the slider's track (the fill area when there is one, else the slider itself).
		void UpdateDrag(PointerEventData eventData)
		{
			// Unity prefers the handle's parent, keeps the grab offset when a handle is pressed,
			// and ignores the pointer when there is neither handle nor fill; this stub has no
			// handle and falls back to the slider's own rect.
			var track = fillRect != null && fillRect.parent is RectTransform p ? p : transform as RectTransform;
			if(track == null) return;
			if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(track, eventData.position, eventData.pressEventCamera, out var local)) return;
			var r = track.rect;
			float size = Axis == 0 ? r.width : r.height;
			if(size <= 0f) return;
			float t = Mathf.Clamp01(((Axis == 0 ? local.x - r.xMin : local.y - r.yMin)) / size);
			normalizedValue = Reversed ? 1f - t : t;
		}

		bool MayDrag(PointerEventData eventData)
		{
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if(!MayDrag(eventData)) return;
			base.OnPointerDown(eventData);
			UpdateDrag(eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if(!MayDrag(eventData)) return;
			UpdateDrag(eventData);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
	}
}
