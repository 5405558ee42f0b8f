using UnityEngine;

/// <summary>
/// The tutorial's fixed tooltips in the scene: tap a node, go to the next level, and the next
/// map section.
/// </summary>
public class TooltipContainer : MonoBehaviour
{
    public TooltipPModel oneTapNode;
    public TooltipPModel oneNextLevel;
    public TooltipPModel nextSection;
}
