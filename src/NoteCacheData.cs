using Cadence;

/// <summary>
/// Value snapshot of a note's pitch, start and length, used for restoring notes.
/// </summary>
public struct NoteCacheData
{
    public int midi;
    public int start;
    public int length;

    public NoteCacheData(int midi, int start, int length)
    {
        this.midi = midi;
        this.start = start;
        this.length = length;
    }
}
