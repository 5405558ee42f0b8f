/// <summary>
/// The cursor shown over the board for each draw mode.
/// </summary>
public enum CursorIcons
{
    Select,
    Move,
    Erase
}
