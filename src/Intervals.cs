/// <summary>
/// Intervals above the tonic; each value is its number of semitones, so it can be added to a MIDI note.
/// </summary>
public enum Intervals
{
    Uni1 = 0,
    Min2 = 1,
    Maj2 = 2,
    Min3 = 3,
    Maj3 = 4,
    Per4 = 5,
    Aug4 = 6,
    Per5 = 7,
    Min6 = 8,
    Maj6 = 9,
    Min7 = 10,
    Maj7 = 11
}
