using UnityEngine;

/// <summary>
/// Asset linking a node type to its prefab, icons and localized tooltip.
/// </summary>
public class NodeDefinition : ScriptableObject
{
    public Node.Types kind;

    public GameObject prefab;
    public Sprite iconGrid;
    public Sprite iconToolbar;
    [Localized]
    public string tooltipHint;
}
