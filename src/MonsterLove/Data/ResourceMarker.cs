/*
 * Attaches a ResourceIdentifier asset to a scene object.
 */
using UnityEngine;

namespace MonsterLove.Data
{
    public class ResourceMarker : MonoBehaviour
    {
        public ResourceIdentifier id;
    }
}
