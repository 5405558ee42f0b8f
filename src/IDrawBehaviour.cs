/// <summary>
/// What a draw mode (select, create, erase, move, map) does with the pointer events DrawManager reads
/// from the board.
/// </summary>
public interface IDrawBehaviour
{
    void Hover(DrawEvent evt);
    void DrawStart(DrawEvent evt);
    void DrawUpdate(DrawEvent evt);
    void DrawCancelled();
    void DrawEnd(DrawEvent evt);
    void ClickNode(DrawEvent evt);
    void ClickRelease();
    void ClickEmptyRaw(DrawEvent evt);
    void DoubleClick(DrawEvent evt);
}
