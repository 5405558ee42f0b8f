// Stand-in for TextMeshPro's TMP_InputField (TMPro package): the text with its change and end-edit events; no on-screen editing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		string m_Text = "";
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		SubmitEvent m_OnEndEdit = new SubmitEvent();

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

		/// <summary>Setting a different text raises onValueChanged.</summary>
		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if(m_Text == value) return;
				m_Text = value;
				m_OnValueChanged.Invoke(m_Text);
			}
		}
	}
}
