/*
 * Holds the settings screen's state as observable properties and applies the user's choices:
 * volume, language, fullscreen, resolution, UI scale, progress reset, unlocking all levels and
 * purchases. Open loads progress flags and the current user's volumes and language, and clears the
 * dirty flag. The volume and language setters mark the state dirty, and Close writes volumes and
 * language back to the user's settings only when it is dirty. Awake decides per platform: mobile
 * enables purchases, while desktop enables graphics options and fills the resolution list.
 * Progress reset and unlocking all levels go through confirm dialogs whose callbacks finish the
 * work.
 */
using System;
using MonsterLove.Data;
using UnityEngine;

public class SettingsPModel : MonoBehaviour
{
    /// <summary>
    /// Which settings section is expanded; Nil means none is expanded.
    /// </summary>
    public enum SettingsFilter
    {
        Nil,
        Audio,
        Progress,
        Graphics,
        Language,
        Purchases
    }

    public MonsterLove.Data.PropertyStore<bool> visible = new MonsterLove.Data.PropertyStore<bool>(false);
    public MonsterLove.Data.PropertyStore<float> volumeSfx = new MonsterLove.Data.PropertyStore<float>(0.75f);
    public MonsterLove.Data.PropertyStore<float> volumeMusic = new MonsterLove.Data.PropertyStore<float>(0.75f);
    public MonsterLove.Data.PropertyStore<bool> fullscreen = new MonsterLove.Data.PropertyStore<bool>(true);

    public MonsterLove.Data.PropertyStore<bool> resetProgressAvailable = new MonsterLove.Data.PropertyStore<bool>(true);
    public MonsterLove.Data.PropertyStore<bool> levelsUnlocked = new MonsterLove.Data.PropertyStore<bool>(false);
    public MonsterLove.Data.PropertyStore<SettingsFilter> filter = new MonsterLove.Data.PropertyStore<SettingsFilter>(SettingsFilter.Nil);
    /// <summary>
    /// Follows the localization system's language through OnLocalizeEvent, and is saved to the
    /// user's settings on a dirty Close.
    /// </summary>
    public MonsterLove.Data.PropertyStore<string> lang = new MonsterLove.Data.PropertyStore<string>("en");

    public MonsterLove.Data.PropertyStore<bool> purchasesAvailable = new MonsterLove.Data.PropertyStore<bool>(false);
    public MonsterLove.Data.PropertyStore<bool> purchaseBtnAvailable = new MonsterLove.Data.PropertyStore<bool>(true);
    
    public MonsterLove.Data.PropertyStore<bool> graphicsAvailable = new MonsterLove.Data.PropertyStore<bool>(false);
    public MonsterLove.Data.PropertyStore<Resolution> graphicsResolution = new MonsterLove.Data.PropertyStore<Resolution>();
    /// <summary>
    /// Filled once in Awake, on desktop only, from Screen.resolutions.
    /// </summary>
    public MonsterLove.Data.PropertyList<Resolution> grpahicsAvailResolutions = new PropertyList<Resolution>();
    public MonsterLove.Data.PropertyStore<float> scale = new MonsterLove.Data.PropertyStore<float>(1f);
    
    public MonsterLove.Data.PropertyStore<bool> rateAvailable = new MonsterLove.Data.PropertyStore<bool>(false);

    /// <summary>
    /// Confirm dialog requests. Their onCompleted callbacks are set each time before the dialog is
    /// shown.
    /// </summary>
    public DialogConfirmRequest resetRequest;
    public DialogConfirmRequest unlockAllRequest;

    private AudioManager audioManager;
    private ViewController viewController;
    private UserManager userManager;
    private ProgressManager progressManager;
    private DialogPModel dialogPModel;

    /// <summary>
    /// Set by the volume and language setters and cleared by Open and Close. It decides whether
    /// Close saves.
    /// </summary>
    private bool dirty = false;
    /// <summary>
    /// Last copy of Screen.resolutions seen by Update. Update compares against it each frame and
    /// logs the list when it changes.
    /// </summary>
    private Resolution[] _debugResolutions;
    
    private void Awake()
    {
        audioManager = Main.GetManager<AudioManager>();
        userManager = Main.GetManager<UserManager>();
        progressManager = Main.GetManager<ProgressManager>();
        viewController = Main.GetView<ViewController>();
        dialogPModel = Main.GetView<DialogPModel>();
        userManager.currentUser.Bind(OnUserChanged);

        // rateAvailable is false on both platforms.
        if (Main.isMobile)
        {
            graphicsAvailable.Value = false;
            purchasesAvailable.Value = true;
            rateAvailable.Value = false;
        }
        else
        {
            graphicsAvailable.Value = true;
            purchasesAvailable.Value = false;
            rateAvailable.Value = false;
            
            var resolutions = Screen.resolutions;
            _debugResolutions = Screen.resolutions;
            
            for (int i = 0; i < resolutions.Length; i++)
            {
                grpahicsAvailResolutions.Add(resolutions[i]);                    
            }

            graphicsResolution.Value = Screen.currentResolution;
        }
        
        Main.scaleFactor.Bind(scale);
        
        // Every language change reported by the localization system is mirrored into lang.
        I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalizeEvent;
    }

    private void Start()
    {
        if (Main.isMobile)
        {
            // On mobile, hasTheThing becoming true hides the purchase button. OnComplete calls
            // HandleResetLevelProgress while the settings screen is visible.
            RevenueCat.instance.hasTheThing.Bind(OnThingChanged);
            RevenueCat.instance.OnComplete += OnThingyComplete;
        }
    }

    private void Update()
    {
        // Compares only width and height. A different length or any different size logs the whole
        // new list and stores it. This runs every frame, whether or not the screen is visible.
        var resolutions = Screen.resolutions;
        var arraysAreEqual = true;
        if (_debugResolutions == null || _debugResolutions.Length != resolutions.Length)
        {
            arraysAreEqual = false;
        }
        else
        {
            for (int i = 0; i < resolutions.Length; i++)
            {
                var currentDebug = _debugResolutions[i];
                var current = resolutions[i];
                if (currentDebug.width != current.width || currentDebug.height != current.height)
                {
                    arraysAreEqual = false;
                    break;
                }
            }
        }

        if (!arraysAreEqual)
        {
            for (int i = 0; i < resolutions.Length; i++)
            {
                Debug.Log(String.Format("Resolutions: {0} x {1}", resolutions[i].width, resolutions[i].height));
            }
            _debugResolutions = resolutions;
        }
    }

    private void OnLocalizeEvent()
    {
        lang.Value = I2.Loc.LocalizationManager.CurrentLanguageCode;
    }
    
    private void OnUserChanged(UserData user)
    {
        // Reads CurrentUser rather than the user passed in. A non-empty saved language is applied
        // to the localization system.
        if (userManager.CurrentUser == null || userManager.CurrentUser.settings == null)
        {
            return;
        }

        var userLang = userManager.CurrentUser.settings.lang.Value; 
        if (!string.IsNullOrEmpty(userLang))
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = userLang;   
        }
    }

    private void OnThingyComplete()
    {
        if (visible.Value)
        {
            viewController.HandleResetLevelProgress();
        }
    }
    
    private void OnThingChanged(bool hasThing)
    {
        purchaseBtnAvailable.Value = !hasThing;
    }
    
    public void Open()
    {
        levelsUnlocked.Value = progressManager.GetUnlockAllLevels();
        resetProgressAvailable.Value = progressManager.DoesUserHaveProgress();
        if (userManager.CurrentUser != null && userManager.CurrentUser.settings != null)
        {
            volumeSfx.Value = (float)userManager.CurrentUser.settings.volSFX;
            volumeMusic.Value = (float)userManager.CurrentUser.settings.volMusic;
            lang.Value = GetLangaugeCode();
            // dirty is reset only when user settings were loaded; otherwise a flag set earlier
            // survives Open.
            dirty = false;
        }

        visible.Value = true;
    }

    public void Close()
    {
        visible.Value = false;
        // When dirty, this requires a current user with settings.
        if (dirty)
        {
            dirty = false;
            userManager.CurrentUser.settings.SetVolumeSFX(volumeSfx.Value);
            userManager.CurrentUser.settings.SetVolumeMusic(volumeMusic.Value);
            userManager.CurrentUser.settings.SetLang(lang.Value);
        }

        // The expanded section is reset, so the next Open starts collapsed.
        filter.Value = SettingsFilter.Nil;
    }

    public void ReturnToMenu()
    {
        Close();
        viewController.ToggleMenu();
    }

    public void SetVolumeSfx(float vol)
    {
        // The volume is applied to audio at once but saved only on Close.
        dirty = true;
        volumeSfx.Value = vol;
        audioManager.SetVolumeSFX(vol);
    }

    public void SetVolumeMusic(float vol)
    {
        dirty = true;
        volumeMusic.Value = vol;
        audioManager.SetVolumeMusic(vol);
    }

    public void ResetProgress()
    {
        resetRequest.onCompleted = OnResetProgressComplete;
        dialogPModel.ShowConfirm(resetRequest);
    }

    public void OnResetProgressComplete(bool confirmed)
    {
        if (!confirmed)
        {
            return;
        }
        
        progressManager.ResetAllLevels();
        resetProgressAvailable.Value = false;
        // Runs only after the user confirms. Progress is wiped and the reset option is hidden
        // until Open recomputes it.
        viewController.HandleResetLevelProgress();
    }

    /// <summary>
    /// Checking the box asks for confirmation first and applies the dialog's answer, so declining
    /// sets unlock-all to false. Unchecking applies false at once, without a dialog.
    /// </summary>
    public void SetUnlockAll(bool isChecked)
    {        
        if (isChecked)
        {
            this.unlockAllRequest.onCompleted = OnUnlockAllConfirmed;
            dialogPModel.ShowConfirm(unlockAllRequest);
        }
        else
        {
            OnUnlockAllConfirmed(isChecked);
        }
    }
    
    private void OnUnlockAllConfirmed(bool confirmed)
    {
        progressManager.SetUnlockAllLevels(confirmed);
        levelsUnlocked.Value = confirmed;
        viewController.HandleUnlockAllLevelsChanged();
    }

    public void SetFilter(SettingsFilter filter)
    {
        // Picking the section that is already open collapses it to Nil; picking another one
        // switches to it.
        if (this.filter.Value == filter)
        {
            this.filter.Value = SettingsFilter.Nil;
        }
        else
        {
            this.filter.Value = filter;
        }
    }

    public void SetLanguage(string langCode)
    {
        // Only the localization system is changed here; lang is updated by OnLocalizeEvent, and
        // the choice is saved on Close.
        dirty = true;
        I2.Loc.LocalizationManager.CurrentLanguageCode = langCode;
    }
    
    public string GetLangaugeCode()
    {
        // Prefers the user's saved language. It falls back to the localization system's current
        // code when there is no user, no settings or an empty value.
        string currentUserLang = userManager.CurrentUser?.settings?.lang.Value;
        if (string.IsNullOrEmpty(currentUserLang))
        {
            currentUserLang = I2.Loc.LocalizationManager.CurrentLanguageCode;
        }

        return currentUserLang;
    }

    public void SetFullscreen(bool isFullscreen)
    {
        if (Main.isMobile)
        {
            return;
        }

        // Keeps the current resolution and switches only the fullscreen mode.
        var currResolution = Screen.currentResolution;
        Screen.SetResolution(currResolution.width, currResolution.height, isFullscreen);
        fullscreen.Value = isFullscreen;
    }

    public void SetResolution(Resolution resolution)
    {
        Debug.Log(String.Format("Setting Resolution to {0} x {1}", resolution.width, resolution.height));
        // Uses the fullscreen value last set through SetFullscreen, which starts at true.
        Screen.SetResolution(resolution.width, resolution.height, fullscreen.Value);
    }

    public void SetUIScale(int scale)
    {
        Main.instance.OverrideScaleFactor(scale);
    }

    public void UpgradeGame()
    {
        viewController.OpenAppStoreUpsell();
    }

    public void RestorePurchases()
    {
        RevenueCat.instance.RestorePurchases();
    }

    public void RateGame()
    {
    }
}
