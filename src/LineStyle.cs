/// <summary>
/// How an edge's line is drawn: plain, with a direction arrow, or as an instant link.
/// </summary>
public enum LineStyle
{
    Default,
    Directional,
    Instant
}
