/*
 * Exposes a visible flag for the gallery loading dialog. It starts true and, from Start on, is
 * passed to SteamGalleryManager.loadingLevel.Bind.
 */
using UnityEngine;
using MonsterLove.Data;
using MonsterLove.StateMachine;

public class GalleryLoadingDialogPModel : MonoBehaviour
{
    public PropertyStore<bool> visible = new PropertyStore<bool>(true);
    private SteamGalleryManager steamGalleryManager;

    void Start()
    {
        steamGalleryManager = Main.GetManager<SteamGalleryManager>();
        steamGalleryManager.loadingLevel.Bind(visible);
    }
}
