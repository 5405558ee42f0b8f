/*
 * An empty asset type that serves only as an identity to compare against.
 */
using UnityEngine;

namespace MonsterLove.Data
{
    [CreateAssetMenu(fileName = "PModel", menuName = "ResourceIdentifier", order = 0)]
    public class ResourceIdentifier : ScriptableObject
    {

    }
}
