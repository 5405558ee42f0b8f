/// <summary>
/// The musical scales a level can use. Saved by name; Atonal (no mapping) is the fallback for files without one.
/// </summary>
public enum Scales
{
    Atonal,
    Major,
    Minor,
    MajorPentatonic,
    MinorPentatonic
}
