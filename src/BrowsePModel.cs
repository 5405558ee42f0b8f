/*
 * Drives the browse screen's presentation state from the gallery manager and view controller.
 * Start subscribes to the current level, the user's vote and the vote score, and rewrites the
 * title, owner, date and vote fields that views bind to. Mode changes decide whether the chrome
 * shows. The public methods are UI commands, mostly forwarded to the gallery manager, the view
 * controller or the Steam overlay. viewController is fetched in Awake, so it is ready before Start
 * binds to its mode.
 */
using UnityEngine;
using MonsterLove.Data;

public class BrowsePModel : MonoBehaviour {
    /// <summary>
    /// Chrome visibility; OnModeChanged sets it true only in Browse mode.
    /// </summary>
    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<string> title = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> usernameTitle = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> dateTitle = new PropertyStore<string>(string.Empty);

    public PropertyStore<bool> favourited = new PropertyStore<bool>(false);

    public PropertyStore<bool> voteUpBtnSelected = new PropertyStore<bool>(false);
    /// <summary>
    /// Shows "-" until the first vote score arrives.
    /// </summary>
    public PropertyStore<string> voteLabel = new PropertyStore<string>("-");
    public PropertyStore<bool> voteDownBtnSelected = new PropertyStore<bool>(false);

    public PropertyStore<Texture2D> avatar = new PropertyStore<Texture2D>(null);

    public GalleryPModel galleryPModel;

    public DialogConfirmRequest reportDialog;

    SteamGalleryManager steamGalleryManager;
    SteamService steamService;
    LevelManager levelManager;
    ViewController viewController;
    DialogPModel dialogPModel;
    void Awake()
    {
        viewController = Main.GetView<ViewController>();
    }
    void Start()
    {
        steamService = Persistent.GetPersistent<SteamService>();
        steamGalleryManager = Main.GetManager<SteamGalleryManager>();
        steamGalleryManager.currentLevel.Bind(OnLevelSelected);
        steamGalleryManager.userVote.Bind(OnUserVoteForLevelChanged);
        steamGalleryManager.voteScore.Bind(OnVoteScoreChanged);
        dialogPModel = Main.GetView<DialogPModel>();

        viewController.mode.Bind(OnModeChanged);
    }

    /// <summary>
    /// A null level means nothing is selected; a non-null one also forces Browse mode and closes
    /// the gallery.
    /// </summary>
    void OnLevelSelected(ShareQueryItemResultVO lvl)
    {
        if (lvl != null)
        {
            // go back to level select mode
            viewController.SetViewMode(ViewController.Modes.Browse, false);
            galleryPModel.SetVisible(false);

            title.Value = lvl.title;
            // The owner name is stored on the level object, so reselecting the same level skips
            // the Steam lookup.
            if (lvl.ownerName != null) // cached user name
            {
                usernameTitle.Value = lvl.ownerName;
            }
            else
            {
                // The lookup is asynchronous, so the username field stays unchanged until the
                // callback runs; the callback then caches the name on lvl.
                steamService.FetchUserName(lvl.ownerID).Done(delegate (string name) {
                   usernameTitle.Value = name;
                    lvl.ownerName = name;
                });
            }
            // dateCreatedOrUpdated is read as seconds since the Unix epoch in UTC, e.g. 86400
            // gives 02 Jan 1970; the month abbreviation follows the current culture.
            var date = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(lvl.dateCreatedOrUpdated);

            dateTitle.Value = date.ToString("dd MMM yyyy");
        }
        else
        {
            // Only the title and username are reset here; dateTitle keeps whatever it held before.
            title.Value = I2.Loc.ScriptLocalization.Browser.BrowserNilTrackTitle;
            usernameTitle.Value = string.Empty;
        }
    }

    void OnUserVoteForLevelChanged(int voteScore)
    {
        // 1 selects only up, -1 selects only down; 0 and any other value clear both buttons.
        switch (voteScore)
        {
            case 1:
                voteUpBtnSelected.Value = true;
                voteDownBtnSelected.Value = false;
                break;
            case 0:
            default:
				voteUpBtnSelected.Value = false;
				voteDownBtnSelected.Value = false;
                break;
            case -1:
                voteUpBtnSelected.Value = false;
                voteDownBtnSelected.Value = true;
                break;
        }
    }

    void OnModeChanged(ViewController.Modes mode)
    {
        switch (mode)
        {
            case ViewController.Modes.Edit:
            case ViewController.Modes.Play:
                SetChromeVisible(false);
                galleryPModel.SetVisible(false);
                break;
            // Browse leaves the gallery as it is, while every other mode also hides it.
            case ViewController.Modes.Browse:
                SetChromeVisible(true);
                break;
            default:
                SetChromeVisible(false);
                galleryPModel.SetVisible(false);
                break;
        }
    }

    void OnVoteScoreChanged(int voteCount)
    {
        // The raw count is shown as is, e.g. -3 becomes "-3".
        voteLabel.Value = voteCount.ToString();
    }

    void SetChromeVisible(bool isVisible)
    {
        visible.Value = isVisible;
    }

    public void ToggleMenu()
    {
        viewController.ToggleMenu();
        galleryPModel.SetVisible(false);
    }

    public void ShowBrowser()
    {
        galleryPModel.SetVisible(true);
    }

    public void RestartLevel()
    {
        steamGalleryManager.Reload();
    }

    public void NextLevel()
    {
        steamGalleryManager.LoadNext();
    }

    public void PrevLevel()
    {
        steamGalleryManager.LoadPrevious();
    }

    public void OpenInSteam()
    {
        // Needs a running Steam client and a selected level; otherwise it does nothing.
        if (SteamManager.Initialized && steamGalleryManager.currentLevel.Value != null)
        {
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + steamGalleryManager.currentLevel.Value.steamFileID.ToString());
        }
    }

    public void VoteDown()
    {
        steamGalleryManager.SetVoteForLevel(-1);
    }

    public void VoteUp()
    {
        steamGalleryManager.SetVoteForLevel(1);
    }

    public void Import()
    {
        viewController.SendToEditMode();
    }

    public void Report()
    {
        // The callback is reassigned on every call, so the shared dialog request always answers to
        // this model.
        reportDialog.onCompleted = OnReportConfirmed;
        galleryPModel.SetVisible(false);
        dialogPModel.ShowConfirm(reportDialog);
    }

    void OnReportConfirmed(bool confirmed)
    {
        // A confirmed report only opens the level's Steam page; no report is sent from here.
        if (confirmed)
            OpenInSteam();
    }
}
