/*
 * Tags a settings section object with the filter it belongs to.
 */
using UnityEngine;

namespace Views.Settings
{
	public class SettingsSection : MonoBehaviour
	{
		public SettingsPModel.SettingsFilter data;
	}
}
