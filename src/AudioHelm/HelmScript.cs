/*
 * Declares a set of parameter identifiers with fixed, non-sequential numbers (kNone is 0,
 * kFilterCutoff is 14) and a note interface that switches single notes on or off, or all notes off
 * at once, with velocity defaulting to 1.0.
 */
using UnityEngine;

namespace AudioHelm {
	public enum CommonParam {
		kNone = 0,
		kFilterCutoff = 14,
		kResonance = 85,
		kFilterAttack = 25,
		kFilterRelease = 28,
		kFilterEnvelopeDepth = 27,
		kFormantX = 38,
		kFormantY = 39,
		kAmplitudeAttack = 1,
		kAmplitudeRelease = 4,
		kCrossMod = 13,
		kOsc1Tune = 61,
		kOsc2Tune = 67,
		kOsc1Transpose = 60,
		kOsc2Transpose = 66,
		kOsc1UnisonDetune = 62,
		kOsc2UnisonDetune = 68,
		kDelayFrequency = 17,
		kDelayTempo = 20,
	};

	public interface NoteHandler {
		void AllNotesOff();
		void NoteOn(int note, float velocity = 1.0f);
		void NoteOff(int note);
	}
}
