namespace Cadence.Tiles.TileGraphicOut
{
    /// <summary>
    /// The goal cat's state as its behaviour graph sees it (the "CatStates" blackboard variable).
    /// </summary>
    public enum CatStates
    {
        Sleeping,
        Ticking,
        Idle
    }
}
