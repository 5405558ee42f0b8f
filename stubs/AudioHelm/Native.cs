// Stand-in for AudioHelm's Native (the Helm synth plug-in's native calls): no synth runs here, so each call prints what
// it was told to play and the sounding notes, tempo and loaded patch of each channel are kept.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace AudioHelm
{
	public static class Native
	{
		static readonly Dictionary<int, HashSet<int>> sounding = new Dictionary<int, HashSet<int>>();
		static readonly Dictionary<int, string> patches = new Dictionary<int, string>();
		static float bpm = 120f;

		static HashSet<int> Notes(int channel)
		{
			HashSet<int> notes;
			if(!sounding.TryGetValue(channel, out notes))
			{
				notes = new HashSet<int>();
				sounding[channel] = notes;
			}
			return notes;
		}

		static string F(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }

		public static void SetBpm(float bpm)
		{
			Native.bpm = bpm;
			Debug.Log("[helm] bpm = " + F(bpm));
		}

		public static void HelmNoteOn(int channel, int note, float velocity)
		{
			Notes(channel).Add(note);
			Debug.Log("[helm] note on slot=" + channel + " pitch=" + note + " vel=" + F(velocity));
		}

		public static void HelmNoteOff(int channel, int note)
		{
			Notes(channel).Remove(note);
			Debug.Log("[helm] note off slot=" + channel + " pitch=" + note);
		}

		public static void HelmAllNotesOff(int channel)
		{
			var notes = Notes(channel);
			Debug.Log("[helm] all notes off slot=" + channel + " (" + notes.Count + " sounding)");
			notes.Clear();
		}

		/// <summary>Called by HelmController.LoadPatch: the channel's synth now plays this patch.</summary>
		internal static void LoadPatch(int channel, string patchName, int settings)
		{
			patches[channel] = patchName;
			Debug.Log("[helm] load patch " + patchName + " slot=" + channel + " (" + settings + " settings)");
		}
	}
}
