using UnityEngine;

namespace Cadence.Tiles.TileGraphicOut
{
    /// <summary>
    /// Tuning data for the goal cat (TileOutGraphic): how fast and how far its head follows the cursor or a
    /// seek target, when it counts the cursor as idle, and how its purr fades.
    /// </summary>
    [CreateAssetMenu(fileName = "TileOutProps", menuName = "Graph/TileOutProps", order = 0)]
    public class TileOutProps : ScriptableObject
    {
        [Header("Headlook smoothing (per second)")]
        public float headlookSmooth = 4f;
        public float headlookTiltSmooth = 4f;
        public float headlookMouseSmooth = 6f;
        public float headlookSeekSmooth = 2f;

        [Header("Headlook targets")]
        public float headlookPlayingWeight = 1f;
        public float headlookCompleteThres = 0.01f;
        public float headlookTiltCompleteThres = 0.01f;
        public float idleTargetYOffset = 0.5f;
        public Vector3 seekBounds = new Vector3(3f, 1f, 3f);
        public float lookFov = 90f;

        [Header("Cursor")]
        public float mouseMoveThres = 0.01f;
        public float mouseIdleTimeout = 3f;

        [Header("Purr")]
        public float sfxPurrFadeDur = 1f;
        public AnimationCurve sfxPurrFadeOutEase = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
    }
}
