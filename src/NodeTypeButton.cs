/// <summary>
/// A selectable background button specialised to Node.Types values.
/// </summary>
public class NodeTypeButton: SelectableBgButton<Node.Types>
{
	
}
