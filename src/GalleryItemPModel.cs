/*
 * Presentation model for one gallery entry. SetData copies a ShareQueryItemResultVO into bindable
 * stores for title, description, vote count and user name, fetches the owner name when it is not
 * cached, and loads the preview texture asynchronously into image. PlayItem hands the same entry
 * to SteamGalleryManager, so SetData must come first. Services are looked up in OnEnable.
 */
using UnityEngine;
using MonsterLove.Data;

public class GalleryItemPModel : MonoBehaviour
{
    private WebSerivce webService;
    private SteamService steamService;
    private SteamGalleryManager steamGalleryManager;
    private LevelManager levelManager;
    public PropertyStore<string> title = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> username = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> description = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> voteLabel = new PropertyStore<string>(string.Empty);
    public PropertyStore<Texture2D> image = new PropertyStore<Texture2D>(null);
    private ShareQueryItemResultVO data;

    private void OnEnable()
    {
        levelManager = Main.GetManager<LevelManager>();
        steamGalleryManager = Main.GetManager<SteamGalleryManager>();
        webService = Persistent.GetPersistent<WebSerivce>();
        steamService = Persistent.GetPersistent<SteamService>();
    }

    public void SetData(ShareQueryItemResultVO data)
    {
        // Assigning the same object again does nothing, so no name fetch or texture load repeats.
        if (this.data == data) return;
        this.data = data;
        this.title.Value = data.title;
        this.description.Value = data.description;
        this.voteLabel.Value = data.GetVotes().ToString();

        if (data.ownerName != null)
        {
            this.username.Value = data.ownerName;
        }
        else
        {
            // The fetched name is also written back to data.ownerName, so a later SetData with
            // this entry skips the fetch.
            steamService.FetchUserName(data.ownerID).Done(name => {
                this.username.Value = name;
                data.ownerName = name;
            });
        }

        // Failures are logged together with the preview URL. On success, OnImageLoaded publishes
        // the texture.
        webService
            .LoadTexture(data.previewURL)
            .Catch((ex) => {
                Debug.LogError(ex.Message + " " + data.previewURL);
            })
            .Done(OnImageLoaded);
    }

    private void OnImageLoaded(Texture2D tex)
    {
        image.Value = tex;
    }

    public void PlayItem()
    {
        steamGalleryManager.LoadLevel(data);
    }
}
