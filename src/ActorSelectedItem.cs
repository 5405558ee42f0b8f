/// <summary>
/// The piece chosen in the tool palette: its actor type and the node or tile mode index.
/// </summary>
public struct ActorSelectedItem
{
    public ActorTypes type;
    public int index;

    public override string ToString()
    {
        return string.Format("{0} {1}", type, index);
    }
}
