/*
 * Selectable background button whose data is an edge type.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolsLineModeButton : SelectableBgButton<Edge.Types>
{
}
