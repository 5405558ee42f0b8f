using UnityEngine;
using MonsterLove.Data;

/// <summary>
/// Switches a blank tile's material to its meta override while the tile instance's isMeta property
/// is true. OnEnable caches the ActorMaterialSwitcher on the same GameObject. OnAttach and OnRemove
/// bind and unbind isMeta. Both cast tile.Instance to TileInstance and use the result at once, so
/// the instance must be a TileInstance.
/// </summary>
public class TileBlankGraphic : MonoBehaviour, ITileGraphic
{
    private ActorMaterialSwitcher matSwitcher;

    void OnEnable()
    {
        matSwitcher = this.GetComponent<ActorMaterialSwitcher>();
    }

    public void OnAttach(Tile tile)
    {
        TileInstance tileInst = (tile.Instance as TileInstance);
        tileInst.isMeta.Bind(OnMetaChanged);
    }

    public ITileBehaviour TileBehaviour => null;

    void OnMetaChanged(bool isMeta)
    {
        // Relies on matSwitcher already being cached by OnEnable when isMeta changes.
        matSwitcher.SetOverrideMeta(isMeta);
    }
    
    public void OnRemove(Tile tile)
    {
        TileInstance tileInst = (tile.Instance as TileInstance);
        tileInst.isMeta.Unbind(OnMetaChanged);
    }

    public void OnClicked()
    {
    }

    public void OnRub()
    {
    }

}
