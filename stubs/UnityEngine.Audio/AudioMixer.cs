// Stand-in for UnityEngine.Audio's AudioMixer, AudioMixerGroup and AudioMixerSnapshot (engine mixer assets): exposed
// parameters are stored and printed as they are set; a snapshot transition is printed.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			if(name == null) return false;
			parameters[name] = value;
			Debug.Log("[mixer] " + name + " = " + value.ToString("0.###", CultureInfo.InvariantCulture));
			return true;
		}
	}

	public class AudioMixerGroup : Object
	{
	}

	public class AudioMixerSnapshot : Object
	{
		public void TransitionTo(float timeToReach)
		{
			Debug.Log("[mixer] snapshot " + name + " over " + timeToReach.ToString("0.###", CultureInfo.InvariantCulture) + "s");
		}
	}
}
