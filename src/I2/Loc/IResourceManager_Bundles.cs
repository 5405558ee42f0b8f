/*
 * Interface that loads an asset of a given type from a bundle path.
 */
namespace I2.Loc
{
    using UnityEngine;
 
    public interface IResourceManager_Bundles
    {
		Object LoadFromBundle(string path, System.Type assetType);
    }
}
