/*
 * Filter button for the settings menu that tints its background by state. It follows
 * SettingsPModel.filter, entering Selected when the filter equals its own data and Idle otherwise.
 * A click raises Triggered with data but does not change the state itself. Pointer and selection
 * handlers change the tint for a moment and restore the state's color on up, exit and deselect.
 */
using System;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Views.Settings
{
	public class SettingsMenuBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		private enum States {Idle, Selected}

		public SettingsPModel.SettingsFilter data;
		public Image bg;
		public Color selectedColor;
		public float pressedFactor;
		public float higlightedFactor;

		private Button btn;
		private SettingsPModel settingsPModel;
		private Color idleColor;
		private StateMachine<States> fsm;

		public event Action<SettingsPModel.SettingsFilter> Triggered;

		private void Awake()
		{
			btn = GetComponent<Button>();
			btn.onClick.AddListener(OnClicked);
			fsm = StateMachine<States>.Initialize(this, States.Idle);
			// The idle color is the selected color made fully transparent, so an idle button shows
			// no background.
			idleColor = selectedColor;
			idleColor.a = 0;

			settingsPModel = Main.GetView<SettingsPModel>();
			settingsPModel.filter.Bind(OnFilterChanged);
		}

		void OnFilterChanged(SettingsPModel.SettingsFilter selected)
		{
			if (data == selected)
			{
				fsm.ChangeState(States.Selected);
			}
			else
			{
				fsm.ChangeState(States.Idle);
			}
		}

		private void OnClicked()
		{
			Triggered.Dispatch(data);
		}

		void Idle_Enter()
		{
			bg.color = idleColor;
		}

		void Selected_Enter()
		{
			bg.color = selectedColor;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// A pressedFactor of 0 keeps the selected color and 1 gives black, whichever state the
			// button is in.
			var c = Color.Lerp(selectedColor, Color.black, pressedFactor);
			bg.color = c;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			var c = fsm.State == States.Idle ? idleColor : selectedColor;
			bg.color = c;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// An idle button on hover shows the selected color at 20% alpha, while a selected one
			// is lightened toward white by higlightedFactor.
			if (fsm.State == States.Idle)
			{
				var c = selectedColor;
				c.a = 0.2f;
				bg.color = c;
			}
			else
			{
				var c = Color.Lerp(selectedColor, Color.white, higlightedFactor);
				bg.color = c;
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			var c = fsm.State == States.Idle ? idleColor : selectedColor;
			bg.color = c;
		}

		public void OnSelect(BaseEventData eventData)
		{
			// Keyboard or controller selection reuses the hover tint. The handler never reads the
			// null event data.
			OnPointerEnter(null);
		}

		public void OnDeselect(BaseEventData eventData)
		{
			var c = fsm.State == States.Idle ? idleColor : selectedColor;
			bg.color = c;
		}
	}
}
