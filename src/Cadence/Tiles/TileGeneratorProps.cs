/*
 * Editor-created asset holding animation curves for height, rotation and disabled height plus two
 * vertical limits; it only stores values.
 */
using UnityEngine;

namespace Cadence.Tiles
{
    [CreateAssetMenu(fileName = "TileGeneratorProps", menuName = "Graph/TileGeneratorProps", order = 0)]
    public class TileGeneratorProps : ScriptableObject {

        public float maxY;
        
        public AnimationCurve animHeight;
        public AnimationCurve animRot;
        public AnimationCurve disabledHeight;
        public float maxShaftY;
    }
}
