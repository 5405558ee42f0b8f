/// <summary>
/// Maps a note to a new MIDI number (a change of scale or tonic).
/// </summary>
public interface INodeTransform
{
    int Transform(Note note);
}
