/*
 * Editor-created asset with tuning values for a ratcheting kill-sequence display: down and reset
 * curves with their timing, segment spacing, ring sprites, colors, the hide threshold for letters,
 * kill effect and explosion settings, and fail flash timing.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Cadence.Tiles
{
    [CreateAssetMenu(fileName = "TileKillSequenceProps", menuName = "Graph/TileKillSequenceProps", order = 0)]
    public class TileKillSequenceProps : ScriptableObject {

        public AnimationCurve rachetDown;
        public AnimationCurve resetUp;
   /// <summary>
   /// FormerlySerializedAs lets assets saved under the old field names load their values into these
   /// renamed fields.
   /// </summary>
   [FormerlySerializedAs("ratchetStart")]   public float ratchetStartT;      // duration so we run rachetDown and resetUp at same speed
        [FormerlySerializedAs("ratchetEnd")]   public float ratchetEndT;
        public float segmentYIncrement;
        public Sprite[] ringImages;
        public TileKillSequenceColors colors;
        
        public float animHideLetterThres;
        
        public GameObject killFxPrefab;
        public float killFxYOffset;
        public float explodeForce;
        public float explodeRadius;
        public float explodeUpMod;
        
        public float explodeForce2;
        public float explodeUpMod2;
        
        public float failFlashDuration;
        public float failFlashHigh;
    }
}
