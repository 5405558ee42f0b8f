/*
 * Asset of tuning data for the timer graphic: heights indexed by count, ring sprites indexed by
 * start count minus one, easing curves, and active and idle ring colours.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TileTimerGraphicProps", menuName = "Graph/TileTimerGraphicProps")]
public class TileTimerGraphicProps : ScriptableObject
{
    public float[] offsets;
    public Sprite[] images;

    public AnimationCurve easeInflate;
    public AnimationCurve easeRachetDown;
    public AnimationCurve easeRachetDownToZero;
    public AnimationCurve easeRetrigger;
    public AnimationCurve easeStopped;

    public Color ringColor;
    public Color ringIdleColor;
}
