// Stand-in for midi-dot-net's Midi namespace (MIDI hardware input): there are no MIDI devices here, so the device class
// only declares the handler delegates and the message classes carry nothing; nothing ever raises them.
namespace Midi
{
	public class NoteOnMessage
	{
	}

	public class ControlChangeMessage
	{
	}

	public class PitchBendMessage
	{
	}

	public class ProgramChangeMessage
	{
	}

	public class InputDevice
	{
		public delegate void NoteOnHandler(NoteOnMessage msg);
		public delegate void ControlChangeHandler(ControlChangeMessage msg);
		public delegate void PitchBendHandler(PitchBendMessage msg);
		public delegate void ProgramChangeHandler(ProgramChangeMessage msg);
	}
}
