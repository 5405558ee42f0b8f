/*
 * Asset of tuning data for the cooldown graphic: slug y offsets, ring sprites per start count,
 * easing curves and ring colors.
 */
using UnityEngine;

using RSG;
using Cadence;

public class TileCooldownProps : ScriptableObject
{
    public float[] offsets;
    public Sprite[] images;
    public AnimationCurve ease;
    public AnimationCurve easeStopped;
    public AnimationCurve easePunchUp;
    public AnimationCurve xFadePunchUpToEase;

    public Color ringColor;
    public Color ringIdleColor;
}
