/*
 * Owns the game's top-level view mode and routes menu, dialog and level requests. Start caches
 * managers and views from Main, then restores the mode held in the static VIEW_MODE, or the
 * inspector's debug mode in the editor. Every mode change goes through SetViewMode, which can
 * divert Browse to a community dialog, records a level quit whenever the current mode is Play, and
 * sends an analytics screen visit. Preview mode pushes the current mode onto a stack, plays the
 * edited level, and on exit pops the mode and reloads a saved snapshot.
 */
using MonsterLove.Data;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using Views.Credits;
using Views.IAP;

public class ViewController : MonoBehaviour {


    public enum Modes : int
    {
        Intro = 0,
        Play = 1,
        Edit = 2,
        Browse = 3,
        Overworld = 4
    }

    /// <summary>
    /// Used as the start mode only in the editor with debugMode set.
    /// </summary>
    public Modes debugModeSetting = Modes.Play;

    public float interactionTimeout;
    public bool debugMode = false;

    public PropertyStore<Modes> mode = new PropertyStore<Modes>(Modes.Intro);
    public PropertyStore<bool> previewMode = new PropertyStore<bool>(false);

    /// <summary>
    /// Because this is static, a new ViewController starts in the last mode set. A fresh process
    /// begins at Intro, the enum's zero value.
    /// </summary>
    public static Modes VIEW_MODE;

    /// <summary>
    /// Holds the mode to return to after preview: PreviewEnterPlayMode pushes and
    /// PreviewExitPlayMode pops.
    /// </summary>
    Stack<Modes> modeStack = new Stack<Modes>();

    // intro
    TutorialController tutorialController;

    LevelManager levelManager;
    TrackManager trackManager;
    DrawManager drawManager;
    GraphManager graphManager;

    // ui
    MenuPModel menu;
    SettingsPModel settings;
    CreditsPModel credits;
    DemoCommunityPModel demoDialog;
    GalleryPModel gallery;
    GospelPModel gospel;
    AppStoreUpsellPModel appStoreDialog;

    bool timeoutEnabled;
    /// <summary>
    /// Holds the Time.time of the last input.
    /// </summary>
    float lastInteractionTime = 0.0f;

    LevelData previewLevelSnapshot;
    string previewLevelName;

    Vector3 lastMousePos;

    void Start () {
        timeoutEnabled = Main.instance.enableExhibitMode;

        tutorialController = Main.GetView<TutorialController>();

        levelManager = Main.GetManager<LevelManager>();
        trackManager = Main.GetManager<TrackManager>();
        drawManager = Main.GetManager<DrawManager>();
        graphManager = Main.GetManager<GraphManager>();

        menu = Main.GetView<MenuPModel>();
        settings = Main.GetView<SettingsPModel>();
        credits = Main.GetView<CreditsPModel>();
        demoDialog = Main.GetView<DemoCommunityPModel>();
        appStoreDialog = Main.GetView<AppStoreUpsellPModel>();
        gallery = Main.GetView<GalleryPModel>();
        gospel = Main.GetView<GospelPModel>();

        lastMousePos = Vector3.zero;

        // set the local level viewmode

        if(Application.isEditor && debugMode)
        {
            SetViewMode(debugModeSetting);
        }
        else
        {
            SetViewMode(VIEW_MODE);
        }
    }
	
	void Update () {

        // Running graph playback counts as activity, so lastInteractionTime keeps advancing while
        // a walk plays. lastMousePos keeps z at 0, as Input.mousePosition does, so only pointer
        // motion registers.
        if(Input.anyKeyDown || Input.mousePosition != lastMousePos || graphManager.Playing)
        {
            lastMousePos.x = Input.mousePosition.x;
            lastMousePos.y = Input.mousePosition.y;
            lastInteractionTime = Time.time;
        }

        // Escape backs out of settings first and toggles the menu only when settings are hidden.
        if(InputManager.GetKeyDown(KeyCode.Escape))
        {
            if(settings.visible.Value)
            {
                settings.ReturnToMenu();
            }
            else {
                ToggleMenu();
            }
        }
    }

    public void ToggleMenu()
    {
        menu.Toggle();
    }

    public void SetViewMode(Modes newMode, bool loadDefaultLevel = false)
    {
        // In demo, exhibit and mobile builds Browse opens the community dialog instead. The mode,
        // VIEW_MODE and analytics are then left untouched.
        if (newMode == Modes.Browse && (Main.instance.demoMode || Main.instance.enableExhibitMode || Application.isMobilePlatform))
        {
            demoDialog.SetCommunityVisible(true);
            return;
        }

        // This is checked before the mode changes, so it sees the mode being left. Going from Play
        // to Play, as LoadLevelFromOverworld does, also records a quit.
        if (mode.Value == Modes.Play)
        {
            levelManager.RecordQuitLevel();
        }

        VIEW_MODE = newMode;
        mode.Value = newMode;
        // The default level loads after the new mode is set.
        if(loadDefaultLevel)
        {
            levelManager.LoadDefaultLevel();
        }

        AnalyticsEvent.ScreenVisit(newMode.ToString(), null);
    }

    public void SendToEditMode()
    {
        SetViewMode(Modes.Edit);
        levelManager.CopyToUserRoot();
    }


    public void PreviewEnterPlayMode()
    {
        // The snapshot is taken before switching to Play, so exiting can restore the level as it
        // was in the editor.
        previewLevelSnapshot = levelManager.SaveSnapshot(levelManager.CurrentLevel);
        previewLevelName = levelManager.CurrentLevel.name;

        // mode converts here to its current value, which is the mode before the switch below.
        modeStack.Push(mode);
        previewMode.Value = true;
        SetViewMode(Modes.Play);
        // Subscribing after the switch means each level loaded during preview replaces the
        // snapshot, so exit restores the latest loaded level under its own name.
        levelManager.LevelLoaded += Preview_OnLevelLoaded;
    }

    void Preview_OnLevelLoaded()
    {
        previewLevelSnapshot = levelManager.SaveSnapshot(levelManager.CurrentLevel);
        previewLevelSnapshot.metaData.name = levelManager.CurrentLevel.name;
    }

    public void PreviewExitPlayMode()
    {
        graphManager.StopWalk();

        previewMode.Value = false;

        Modes retMode = Modes.Edit;

        // With an empty stack the mode falls back to Edit after logging an error.
        if (modeStack.Count > 0)
        {
            retMode = modeStack.Pop();
        }
        else
        {
			Debug.LogError("Trying to exit preview mode exists in the stack");
		}
        SetViewMode(retMode);

        // Unsubscribing before the load means restoring the snapshot cannot re-enter
        // Preview_OnLevelLoaded and overwrite it.
        levelManager.LevelLoaded -= Preview_OnLevelLoaded;
        levelManager.LoadLevelSnapshot(previewLevelSnapshot, LevelManager.LevelLoadKind.PreviewLevelExit);

        previewLevelSnapshot = null;
        previewLevelName = null;
    }

    public void LoadLevelFromOverworld(LevelHeader level)
    {
        // Requests made in any other mode are ignored.
        if(mode.Value == Modes.Overworld || mode.Value == Modes.Play)
        {
            SetViewMode(Modes.Play);
            levelManager.Load(level);
        }
    }

    public void OpenCommunityBrowser()
    {
        menu.Close();

        // Unlike the Browse check in SetViewMode, mobile platforms are not diverted here.
        if (Main.instance.demoMode || Main.instance.enableExhibitMode)
        {
            demoDialog.SetCommunityVisible(true);
        }
        else
        {
            gallery.SetVisible(true);
        }
    }

    public void OpenSettings()
    {
        menu.Close();
        settings.Open();
    }

    public void OpenCredits(bool isEndGame = false)
    {
        // Ending the game hides the gospel view before the credits open.
        if(isEndGame) { gospel.SetVisible(false); }
        credits.Open(isEndGame);
    }

    public void ResetAfterCredits()
    {
        GoToMainMenu();
    }

    public void OpenEndGame()
    {
        if (Main.instance.demoMode || Main.instance.enableExhibitMode)
        {
            demoDialog.SetThanksVisible(true);
        }
    }

    public void OpenAppStoreUpsell()
    {
        // The upsell is never shown on non-mobile platforms.
        if(!Main.isMobile) { return; }

        appStoreDialog.SetVisible(true);
    }

    public void HandleResetLevelProgress()
    {
        // Resetting progress reloads the overworld in Overworld or in non-preview Play. Preview
        // play and other modes only close the settings.
        switch (this.mode.Value)
        {
            case Modes.Play:
                if (!this.previewMode.Value)
                {
                    GoToOverworld();
                }
                break;
            case Modes.Overworld:
                GoToOverworld();
                break;

        }
        settings.Close();
    }

    public void HandleUnlockAllLevelsChanged()
    {
        // Only the overworld reloads when the unlock-all setting changes.
        switch (this.mode.Value)
        {
            case Modes.Overworld:
                GoToOverworld();
                break;

        }
    }

    public bool IsInPlayMode
    {
        get { return mode.Value == Modes.Play; }
    }

    public bool IsInEditMode
    {
        get { return mode.Value == Modes.Edit; }
    }

    public bool IsInOverworldMode
    {
        get { return mode.Value == Modes.Overworld; }
    }

    public void ResetGame()
    {
        tutorialController.ResetGame();
        levelManager.Load(0);
    }

    public void Restart()
    {
        levelManager.ReloadLevel();
    }

    public void GoToOverworld()
    {
        // Both GoToOverworld and GoToMainMenu load the default level after the mode switch.
        SetViewMode(Modes.Overworld, true);
    }

    public void GoToMainMenu()
    {
        SetViewMode(Modes.Intro, true);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void ShowRenSpeech()
    {
        // The gospel view opens only when it has a valid entry to show.
        if(gospel.HasValidEntry())
        {
            gospel.SetVisible(true);
        }
    }
}
