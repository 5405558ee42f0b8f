// Stand-in for UnityEngine.UI's InputField (UI package): the text with its change and end-edit events, focus, caret and selection; there is no on-screen editing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Text entry without a keyboard: a click focuses it (ActivateInputField), setting text raises
	/// onValueChanged, and ending the edit (DeactivateInputField, or losing the selection) raises
	/// onEndEdit with the text, as Unity's does when typing ends.
	/// </summary>
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		string m_Text = "";
		int m_CharacterLimit;
		int m_AnchorPos;
		int m_FocusPos;
		bool m_Focused;
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		SubmitEvent m_OnEndEdit = new SubmitEvent();

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		[Obsolete("onValueChange has been renamed to onValueChanged")]
		public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		void SetText(string value, bool sendCallback)
		{
			value = value ?? "";
			if(m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
			if(m_Text == value) return;
			m_Text = value;
			m_AnchorPos = Mathf.Clamp(m_AnchorPos, 0, m_Text.Length);
			m_FocusPos = Mathf.Clamp(m_FocusPos, 0, m_Text.Length);
			if(sendCallback) m_OnValueChanged.Invoke(m_Text);
		}

		/// <summary>Where the selection starts (clamped to the text).</summary>
		public int selectionAnchorPosition
		{
			get { return m_AnchorPos; }
			set { m_AnchorPos = Mathf.Clamp(value, 0, m_Text.Length); }
		}

		/// <summary>Where the selection ends, at the caret (clamped to the text).</summary>
		public int selectionFocusPosition
		{
			get { return m_FocusPos; }
			set { m_FocusPos = Mathf.Clamp(value, 0, m_Text.Length); }
		}

		public void ActivateInputField()
		{
			if(!IsActive() || !IsInteractable()) return;
			if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject) EventSystem.current.SetSelectedGameObject(gameObject);
			m_Focused = true;
		}

		/// <summary>Ends the edit; a focused field raises onEndEdit with its text.</summary>
		public void DeactivateInputField()
		{
			if(!m_Focused) return;
			m_Focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if(eventData.button != PointerEventData.InputButton.Left) return;
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if(m_Focused) DeactivateInputField();
			else ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}
}
