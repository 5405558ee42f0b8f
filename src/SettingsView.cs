/*
 * Settings screen view. In Awake it collects its section and menu-button children, binds handlers
 * to the settings model's values and hooks each control's events. Model values reach the controls
 * through SetIsOnWithoutNotify, SetValueWithoutNotify or UpdateSilently, so mirroring state does
 * not fire the user handlers. User actions call the matching SettingsPModel method. Sections are
 * shown according to the current filter and to whether graphics and purchases are available. The
 * resolution list is bound in Start and rebuilds pooled dropdown items on each change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Views.Settings;
using Febucci.UI.Core;
using MonsterLove.Data;

public class SettingsView : MonoBehaviour
{

    [Header("Progress")]
    public Button resetProgress;
    public Toggle unlockAll;

    [Header("Graphcis")]
    public Toggle toggleFullscreen;
    public CadenceDropdown resolutionDropdown;
    public SettingsResolutionData resolutionDropdownTemplate;

    [Header("Purchases")]
    public GameObject upgradeGameButtonContainer;
    public Button upgradeGameButton;
    public Button restorePurchasesButton;

    [Header("Audio")]
    public Slider sliderSfx;
    public Slider sliderMusic;

    [Header("Chrome")]
    public Button closeButton;
    public Button backButton;
    public SettingsMenuBtnSimple creditsBtn;
    public Button discordButton;
    public Button rateGameButton;

    public string linkDiscord;

    /// <summary>
    /// Filled from children in Awake, inactive ones included; each section's data value decides
    /// which filter shows it.
    /// </summary>
    protected List<SettingsSection> sections = new List<SettingsSection>();
    protected List<SettingsMenuBtn> menuBtns = new List<SettingsMenuBtn>();
    protected List<SettingsScaleToggle> scaleToggles = new List<SettingsScaleToggle>();
    protected List<SettingsLangToggle> langToggles = new List<SettingsLangToggle>();
    /// <summary>
    /// Buffer passed to ClearItems; the items it holds afterwards are released back to the pool.
    /// </summary>
    protected List<CadenceDropdownItem> cleanUpResolutionItems = new List<CadenceDropdownItem>();

    SettingsPModel settingsPModel;


    void Awake()
    {
        GetComponentsInChildren(true, sections);
        GetComponentsInChildren(true, menuBtns);

        // Must be fetched before any of the bindings below.
        settingsPModel = Main.GetView<SettingsPModel>();

        settingsPModel.visible.Bind(OnVisibleChanged);
        settingsPModel.volumeSfx.Bind(OnVolumeSfxChanged);
        settingsPModel.volumeMusic.Bind(OnVolumeMusicChanged);
        settingsPModel.resetProgressAvailable.Bind(OnResetProgressAvailChanged);
        settingsPModel.levelsUnlocked.Bind(OnLevelsUnlockedValueChanged);
        settingsPModel.filter.Bind(OnFilterChanged);
        settingsPModel.fullscreen.Bind(OnFullscreenChanged);
        settingsPModel.purchasesAvailable.Bind(OnPurchasesAvailableChanged);
        settingsPModel.purchaseBtnAvailable.Bind(OnPurchasesBtnAvailableChanged);
        settingsPModel.graphicsAvailable.Bind(OnGraphicsAvailableChanged);
        settingsPModel.graphicsResolution.Bind(OnResolutionChanged);
        settingsPModel.rateAvailable.Bind(OnRateAvailableChanged);

        // Control listeners are added once here, and nothing in this class removes them.
        resetProgress.onClick.AddListener(OnResetProgressTriggered);
        unlockAll.onValueChanged.AddListener(OnUnlockAllTriggered);
        toggleFullscreen.onValueChanged.AddListener(OnFullscreenTriggered);
        sliderSfx.onValueChanged.AddListener(OnSfxTriggered);
        sliderMusic.onValueChanged.AddListener(OnMusicTriggered);
        upgradeGameButton.onClick.AddListener(OnUpgradeGameTriggered);
        restorePurchasesButton.onClick.AddListener(OnRestorePurchasesTriggered);
        creditsBtn.Triggered += OnCreditsTriggered;
        discordButton.onClick.AddListener(OnDiscordTriggered);

        resolutionDropdown.Triggered += OnResolutionDropdownTriggered;

        // Inactive toggles too: the visible binding above may already have hidden this view.
        GetComponentsInChildren(true, scaleToggles);
        for (int i = 0; i < scaleToggles.Count; i++)
        {
            scaleToggles[i].Triggered += OnScaleFactorTriggered;
        }
        settingsPModel.scale.Bind(OnScaleFactorChanged);

        GetComponentsInChildren(true, langToggles);
        for (int i = 0; i < langToggles.Count; i++)
        {
            langToggles[i].Triggered += OnLangTriggered;
        }
        settingsPModel.lang.Bind(OnLangChanged);

        for (int i = 0; i < menuBtns.Count; i++)
        {
            menuBtns[i].Triggered += OnMenuBtnTriggered;
        }

        // Both chrome buttons are optional and close the settings model the same way.
        if (closeButton != null)
        {
            closeButton.onClick.AddListener(OnCloseTriggered);
        }
        if (backButton != null)
        {
            backButton.onClick.AddListener(OnBackTriggered);
        }
    }

    void Start()
    {
        settingsPModel.grpahicsAvailResolutions.Bind(OnResolutionsChanged);
    }

    private void OnResolutionChanged(Resolution resolution)
    {
    }

    private void OnResolutionsChanged(PropertyList<Resolution> resolutions)
    {
        // The old items are released to the pool before new ones are spawned, so the new list can
        // reuse those objects.
        resolutionDropdown.ClearItems(cleanUpResolutionItems);
        for (int j = 0; j < cleanUpResolutionItems.Count; j++)
        {
            PoolManager.ReleaseObject(cleanUpResolutionItems[j].gameObject);
        }

        // Runs from last to first, so for resolutions A, B and C the items are added as C, B, A.
        for (int i = resolutions.Count - 1; i >= 0; i--)
        {
            GameObject newElement_ = PoolManager.SpawnObject(resolutionDropdownTemplate.gameObject);
            // Pooled copies are activated explicitly before being filled and added.
            newElement_.SetActive(true);
            SettingsResolutionData resData_ = newElement_.GetComponent<SettingsResolutionData>();

            resData_.SetData(resolutions[i]);
            resolutionDropdown.AddItem(resData_.GetComponent<CadenceDropdownItem>());
        }
    }

    private void OnResolutionDropdownTriggered(CadenceDropdownItem dropdownItem)
    {
        // The clicked item's SettingsResolutionData supplies the resolution passed to the model.
        var data_ = dropdownItem.GetComponent<SettingsResolutionData>();
        Resolution res_ = data_.resolution;
        settingsPModel.SetResolution(res_);
    }

    private void OnVisibleChanged(bool isVisible)
    {
        // Hides the whole view; the model bindings stay in place, so controls keep updating while
        // hidden.
        gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// Graphics and Purchases sections need both their availability flag and a matching or Nil
    /// filter. Other sections show for Nil or their own filter. Example: with filter Graphics and
    /// graphics available, only the Graphics section stays active.
    /// </summary>
    private void OnFilterChanged(SettingsPModel.SettingsFilter filter)
    {
        for (int i = 0; i < sections.Count; i++)
        {
            SettingsSection section_ = sections[i];
            bool secWillBeActive = false;

            switch (section_.data)
            {
                case SettingsPModel.SettingsFilter.Graphics:
                    secWillBeActive = settingsPModel.graphicsAvailable.Value && (filter == SettingsPModel.SettingsFilter.Graphics || filter == SettingsPModel.SettingsFilter.Nil);
                    break;
                case SettingsPModel.SettingsFilter.Purchases:
                    secWillBeActive = settingsPModel.purchasesAvailable.Value && (filter == SettingsPModel.SettingsFilter.Purchases || filter == SettingsPModel.SettingsFilter.Nil);
                    break;
                default:
                    secWillBeActive = filter == SettingsPModel.SettingsFilter.Nil || section_.data == filter;
                    break;
            }
            section_.gameObject.SetActive(secWillBeActive);
        }
    }

    private void OnLevelsUnlockedValueChanged(bool isUnlocked)
    {
        // Updates the toggle without calling OnUnlockAllTriggered.
        unlockAll.SetIsOnWithoutNotify(isUnlocked);
    }

    private void OnGraphicsAvailableChanged(bool isAvailable)
    {
        ToggleSection(SettingsPModel.SettingsFilter.Graphics, isAvailable);
    }

    private void OnFullscreenChanged(bool isFullscreen)
    {
        toggleFullscreen.SetIsOnWithoutNotify(isFullscreen);
    }

    /// <summary>
    /// Only toggles whose scale equals the model value exactly are shown as on. For example, 2
    /// marks the toggle with scale 2 and clears the rest.
    /// </summary>
    private void OnScaleFactorChanged(float scale)
    {
        for (int i = 0; i < scaleToggles.Count; i++)
        {
            SettingsScaleToggle toggle_ = scaleToggles[i];
            toggle_.UpdateSilently(toggle_.scale == scale);
        }
    }

    private void OnVolumeSfxChanged(float volume01)
    {
        sliderSfx.SetValueWithoutNotify(volume01);
    }

    private void OnVolumeMusicChanged(float volume01)
    {
        sliderMusic.SetValueWithoutNotify(volume01);
    }

    /// <summary>
    /// The button stays visible but cannot be clicked while reset is unavailable.
    /// </summary>
    private void OnResetProgressAvailChanged(bool isAvail)
    {
        resetProgress.interactable = isAvail;
    }

    /// <summary>
    /// Marks only the toggles whose langCode matches the model's code.
    /// </summary>
    private void OnLangChanged(string langCode)
    {
        for (int i = 0; i < langToggles.Count; i++)
        {
            SettingsLangToggle langToggle_ = langToggles[i];
            langToggle_.UpdateSilently(langToggle_.langCode == langCode);
        }
    }

    private void OnPurchasesAvailableChanged(bool isAvailable)
    {
        ToggleSection(SettingsPModel.SettingsFilter.Purchases, isAvailable);
    }

    private void OnPurchasesBtnAvailableChanged(bool isAvailable)
    {
        upgradeGameButtonContainer.gameObject.SetActive(isAvailable);
    }

    private void OnRateAvailableChanged(bool isAvailable){
        rateGameButton.gameObject.SetActive(isAvailable);
    }

    private void OnMenuBtnTriggered(SettingsPModel.SettingsFilter filter)
    {
        settingsPModel.SetFilter(filter);
    }

    private void OnFullscreenTriggered(bool isOn)
    {
        settingsPModel.SetFullscreen(isOn);
    }

    private void OnScaleFactorTriggered(int scale)
    {
        settingsPModel.SetUIScale(scale);
    }

    private void OnSfxTriggered(float val01)
    {
        settingsPModel.SetVolumeSfx(val01);
    }

    private void OnMusicTriggered(float val01)
    {
        settingsPModel.SetVolumeMusic(val01);
    }

    private void OnResetProgressTriggered()
    {
        settingsPModel.ResetProgress();
    }

    /// <summary>
    /// The click is reverted at once. The toggle shows the new state only when the model changes
    /// levelsUnlocked and OnLevelsUnlockedValueChanged mirrors it.
    /// </summary>
    private void OnUnlockAllTriggered(bool isChecked)
    {
        unlockAll.SetIsOnWithoutNotify(!isChecked);
        settingsPModel.SetUnlockAll(isChecked);
    }

    private void OnUpgradeGameTriggered()
    {
        settingsPModel.UpgradeGame();

    }

    private void OnRestorePurchasesTriggered()
    {
        settingsPModel.RestorePurchases();
    }

    private void OnLangTriggered(string langCode)
    {
        settingsPModel.SetLanguage(langCode);
    }

    private void OnCreditsTriggered(){
        // Credits are opened through the view controller rather than as a settings section.
        ViewController viewController = Main.GetView<ViewController>();
        viewController.OpenCredits();
    }

    private void OnRateGameTriggerd(){
        settingsPModel.RateGame();
    }

    private void OnDiscordTriggered(){
        Application.OpenURL(linkDiscord);
    }

    private void OnCloseTriggered()
    {
        settingsPModel.Close();
    }

    /// <summary>
    /// Back and close have the same effect.
    /// </summary>
    private void OnBackTriggered()
    {
        settingsPModel.Close();
    }

    /// <summary>
    /// Shows or hides every section and menu button whose data matches the filter. Unlike
    /// OnFilterChanged, it ignores the current filter.
    /// </summary>
    private void ToggleSection(SettingsPModel.SettingsFilter filter, bool isAvailable)
    {
        for (int i = 0; i < sections.Count; i++)
        {
            if (sections[i].data == filter)
            {
                sections[i].gameObject.SetActive(isAvailable);
            }
        }
        for (int i = 0; i < menuBtns.Count; i++)
        {
            if (menuBtns[i].data == filter)
            {
                menuBtns[i].gameObject.SetActive(isAvailable);
            }
        }
    }
}
