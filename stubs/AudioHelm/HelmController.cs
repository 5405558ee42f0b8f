// Stand-in for AudioHelm's HelmController (the component that plays one Helm synth channel): channel number and patch
// loading, handed on to the Native stand-in.
using UnityEngine;

namespace AudioHelm
{
	public class HelmController : MonoBehaviour
	{
		public int channel;

		public void LoadPatch(HelmPatch patch)
		{
			if(patch == null) return;
			Native.LoadPatch(channel, patch.patchName, patch.settings.Count);
		}
	}
}
