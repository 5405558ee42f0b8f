using System;

/// <summary>
/// Moves a note from one tonic to another. Prepare must be called with the previous and target
/// tonics before Transform. The method finds the highest previous-tonic pitch at or below the note,
/// keeps the note's offset above it, and adds the difference between the tonics. The result is the
/// original pitch shifted by target minus previous.
/// </summary>
public class TonicTransform : INodeTransform
{
    private Notes target;
    private Scales scale;
    private Notes previous;
    private Func<Scales, ScaleConfig> findConfig;

    public void Prepare(Notes previous, Notes target)
    {
        this.previous = previous;
        this.target = target;
    }

    public int Transform(Note node)
    {
        int midi = node.midi;

        int octaveMidi = 108 + (int)previous;

        while(octaveMidi > midi)
            octaveMidi -= 12;
             
        int octave = midi - octaveMidi;
        int transpose = (int)target - (int)previous;
        int scaleTranspose = 0;

        // Trace with a previous value of 0, a target of 5 and midi 64: octaveMidi is 60 and the
        // offset is 4, so the result is 60 + 0 + 5 + 4 = 69, which is 64 + 5.
        return octaveMidi + scaleTranspose + transpose + octave;
    }
}
