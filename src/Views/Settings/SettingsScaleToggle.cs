/*
 * Scale toggle that raises Triggered with its scale value when switched on. UpdateSilently sets
 * the toggle without raising events and locks it while it is on.
 */
using UnityEngine;

namespace Views.Settings
{
	public class SettingsScaleToggle : MonoBehaviour
	{
		public int scale;
		public UnityEngine.UI.Toggle toggle;

		public event System.Action<int> Triggered;

		private void Awake()
		{
			toggle.onValueChanged.AddListener(OnToggleChanged);
		}

		private void OnToggleChanged(bool isOn)
		{
			if (isOn)
			{
				Triggered.Dispatch(scale);
			}
		}

		public void UpdateSilently(bool isOn)
		{
			if (!isOn) toggle.interactable = true;

			toggle.SetIsOnWithoutNotify(isOn);
			toggle.interactable = !isOn;
		}
	}
}
