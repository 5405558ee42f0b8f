/*
 * Selectable background button whose data is a draw mode.
 */
using UnityEngine;

public class ToolsDrawModeButton : SelectableBgButton<DrawManager.Modes>
{
}
