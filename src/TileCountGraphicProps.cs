/*
 * Asset of layout and animation settings for the counter graphic: base link height, plate step,
 * ring sprites, easing curves and ring colors.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TileCountGraphicProps", menuName = "Graph/TileCountGraphicProps", order = 0)]
public class TileCountGraphicProps : ScriptableObject
{
    public float startY;
    public float plateH;
    public Sprite[] images;

    public AnimationCurve easePlateDown;
    public AnimationCurve easePlatesUp;

    public Color ringColor;
    public Color ringIdleColor;
}
