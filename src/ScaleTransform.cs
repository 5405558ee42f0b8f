using System;

/// <summary>
/// Maps a note's pitch onto a scale around a tonic. Prepare must be called first. Transform finds
/// the highest tonic pitch at or below the note by starting at 108 plus the tonic and stepping down
/// in octaves. It takes the distance above that tonic as an interval, lets the scale's ScaleConfig
/// remap the interval, and adds the result back.
/// </summary>
public class ScaleTransform : INodeTransform
{
    private Notes tonic;
    private Scales scale;
    private Func<Scales, ScaleConfig> findConfig;

    public ScaleTransform(Func<Scales, ScaleConfig> findConfig)
    {
        this.findConfig = findConfig;
    }

    public void Prepare(Scales scale, Notes tonic)
    {
        this.scale = scale;
        this.tonic = tonic;
    }

    public int Transform(Note note)
    {
        int midi = note.midi;

        int octaveMidi = 108 + (int)tonic;

        // Trace with a tonic value of 0 and midi 64: 108 steps down to 96, 84, 72 and then 60. The
        // interval is 4, which is then remapped. A pitch above 108 plus the tonic never steps
        // down, so its interval is 12 or more.
        while(octaveMidi > midi)
            octaveMidi -= 12;

        Intervals interval = (Intervals)(midi - octaveMidi);
            
        interval = findConfig(scale).MapInterval(interval);

        return octaveMidi + (int)interval;
    }
}
