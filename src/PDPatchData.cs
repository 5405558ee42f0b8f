/*
 * Holds a Pd patch name and a 1–16 MIDI channel, exposing a clamped 0–15 channel and the file name
 * with .pd.
 */
using System;
using UnityEngine;

[Serializable]
public class PDPatchData {
	public string patchName;
	[Range(1, 16)] public int channel;
	[HideInInspector] public int handle;

	public int CorrectedMidiChannel {
		get { return Mathf.Clamp(this.channel-1, 0, 15); }
	}

	public string CorrectedPatchName {
		get { return this.patchName + ".pd"; }
	}
}
