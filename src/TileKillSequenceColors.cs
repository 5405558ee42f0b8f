/*
 * Inspector-editable colours for the kill-sequence tile's background and countdown ring states.
 */
using System;
using UnityEngine;

[Serializable]
public class TileKillSequenceColors {
    public Color bgIdle;
    public Color bgRunning;
    public Color bgPulsed;
    public Color bgFailed;
    public Color ringIdle;
    public Color ringRunning;
    
}
