/*
 * Stores a screen resolution on a dropdown item and labels it as width x height, for example "1920
 * x 1080".
 */
using UnityEngine;

namespace Views.Settings
{
	public class SettingsResolutionData : MonoBehaviour
	{
		public Resolution resolution;
		public CadenceDropdownItem dropdown;

		public void SetData(Resolution resolution)
		{
			this.resolution = resolution;
			dropdown.text.text = string.Format("{0} x {1}", resolution.width, resolution.height);
		}
	}
}
