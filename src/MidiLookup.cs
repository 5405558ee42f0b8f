/*
 * Converts between note names such as "Db3" and MIDI numbers. NoteNameToNumber reads a capital
 * letter, an optional accidental and a one-digit octave. NoteNumberToName reverses this by folding
 * the letters through FindClosest, which compares against the static noteNum, so noteNum must be
 * set before Aggregate runs.
 */
using System.Collections.Generic;
using System.Linq;

public class MidiLookup
{
	public static bool preferFlats = true;

	/// <summary>
	/// Semitone offsets from C. The dictionary sorts by char, so Aggregate visits A to G.
	/// </summary>
	static SortedDictionary<char, int> noteLookup = new SortedDictionary<char, int>() {
		{System.Convert.ToChar("C"), 0},
		{System.Convert.ToChar("D"), 2},
		{System.Convert.ToChar("E"), 4},
		{System.Convert.ToChar("F"), 5},
		{System.Convert.ToChar("G"), 7},
		{System.Convert.ToChar("A"), 9},
		{System.Convert.ToChar("B"), 11},
	};

	static Dictionary<char, int> accentLookup = new Dictionary<char, int>() {
		{System.Convert.ToChar("b"), -1},
		{System.Convert.ToChar("#"), 1},
	};

	/// <summary>
	/// Returns -1 unless the first char is a natural letter. An accidental is read only when the
	/// name is exactly three chars long. For example, "C#4" gives 4*12+24+0+1 = 73.
	/// </summary>
	public static int NoteNameToNumber(string noteName) {
		char[] noteLetters = noteName.ToCharArray();
		if (noteLookup.ContainsKey(noteLetters[0]) == false) {
			return -1;
		}
		int octave = int.Parse(noteLetters[noteLetters.Length - 1].ToString());
		int baseNote = noteLookup[noteLetters[0]];
		int mod = noteLetters.Length == 3 ? accentLookup[noteLetters[1]] : 0;
		return (octave * 12) + 24 + baseNote + mod;
	}

	public static string NoteNumberToName(int id) {
		if (id < 0 || id > 127) {
			return "r";
		}
		var octave = UnityEngine.Mathf.FloorToInt((id - 24) / 12f);
		noteNum = id % 12;
		// For id 61: octave 3 and noteNum 1. C and D tie at distance 1, so preferFlats picks D,
		// and the offset -1 becomes "Db3". Without preferFlats the result is "C#3".
		var noteDef = noteLookup.Aggregate(FindClosest);
		var noteName = noteDef.Key.ToString();
		var accent = "";
		if (UnityEngine.Mathf.Abs(noteNum - noteDef.Value) > 0) {
			accent = accentLookup.First(keyVal => keyVal.Value == noteNum - noteDef.Value).Key.ToString();
		}
		return noteName + accent + octave.ToString();
	}

	private static int noteNum;
	private static KeyValuePair<char, int> FindClosest(KeyValuePair<char, int> a, KeyValuePair<char, int> b) {
		if (UnityEngine.Mathf.Abs(noteNum - a.Value) == UnityEngine.Mathf.Abs(noteNum - b.Value)) {
			return preferFlats ? Max(a, b) : Min(a, b);
		}
		if (System.Math.Abs(a.Value - noteNum) < System.Math.Abs(b.Value - noteNum)) {
			return a;
		}
		return b;
	}

	private static KeyValuePair<char, int> Max(KeyValuePair<char, int> a, KeyValuePair<char, int> b) {
		return a.Value > b.Value ? a : b;
	}

	private static KeyValuePair<char, int> Min(KeyValuePair<char, int> a, KeyValuePair<char, int> b) {
		return a.Value < b.Value ? a : b;
	}
}
