/*
 * Language toggle that raises Triggered with its language code when switched on, and that code can
 * set without raising events.
 */
using UnityEngine;

namespace Views.Settings
{
	public class SettingsLangToggle : MonoBehaviour
	{
		public string langCode;
		public I2.Loc.Localize label;
		public UnityEngine.UI.Toggle toggle;

		public event System.Action<string> Triggered;

		private void Awake()
		{
			toggle.onValueChanged.AddListener(OnToggleChanged);
		}

		private void OnToggleChanged(bool isOn)
		{
			if (isOn)
			{
				Triggered.Dispatch(langCode);
			}
		}

		/// <summary>
		/// A toggle set on is made non-interactable, so the current language can't be clicked off,
		/// and one set off becomes clickable again.
		/// </summary>
		public void UpdateSilently(bool isOn)
		{
			if (!isOn) toggle.interactable = true;

			toggle.SetIsOnWithoutNotify(isOn);
			toggle.interactable = !isOn;
		}
	}
}
