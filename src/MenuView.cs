/*
 * Drives a menu panel from a menu view model. Awake wires each button's click, and the overlay's
 * Triggered event, to a handler that forwards to one view-model method. Start fetches the model
 * through Main.GetView and binds each of its observable properties to a handler that sets the
 * title text, shows or hides one button or section, or toggles the whole panel. The view keeps no
 * menu state of its own, so what is visible always follows the model. Update closes the menu
 * through the model whenever a click lands outside this panel.
 */
using Cadence;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuView : MonoBehaviour
{
    public GameObject menuBtns;
    public GameObject levelsList;

    public TextMeshProUGUI title;

    public Button editBtn;
    public Button settingsBtn;
    public Button closeBtn;
    public Button jumpLevelBtn;
    public Button communityBtn;
    public Button backBtn;
    public Button restartBtn;
    public Button exitBtn;
    public Button quitBtn;
    public PointerTrigger overlay;
    
    /// <summary>
    /// Assigned in Start, not Awake. Every click handler and Update read it, so they depend on
    /// Start having run.
    /// </summary>
    private MenuPModel viewModel;

    private RectTransform rectTrans;

    private void Awake()
    {
        // Kept for the outside-click test in Update.
        rectTrans =  gameObject.GetComponent<RectTransform>();
        
        editBtn.onClick.AddListener(OnEditTriggered);
        settingsBtn.onClick.AddListener(OnSettingsTriggered);
        closeBtn.onClick.AddListener(OnCloseTriggered);
        jumpLevelBtn.onClick.AddListener(OnJumpLvlTriggered);
        communityBtn.onClick.AddListener(OnCommunityTriggered);
        backBtn.onClick.AddListener(OnBackTriggered);
        restartBtn.onClick.AddListener(OnRestartTriggered);
        exitBtn.onClick.AddListener(OnMainMenuTriggered);
        quitBtn.onClick.AddListener(OnQuitTriggered);

        // A trigger on the overlay closes the menu by the same path as the close button.
        overlay.Triggered += OnCloseTriggered;
    }

    private void Start()
    {
        viewModel = Main.GetView<MenuPModel>();
        // The visible flag sets the panel's own active state. Hiding the panel also stops Unity
        // from calling Update on it.
        viewModel.visible.Bind(OnVisibleChanged);
        viewModel.title.Bind(OnTitleChanged);
        viewModel.menuEnabled.Bind(OnMenuEnabledChanged);
        viewModel.openInEditEnabled.Bind(OnOpenInEditEnabledChanged);
        viewModel.settingsEnabled.Bind(OnSettingsEnabledChanged);
        viewModel.jumpToLvlEnabled.Bind(OnJumpToLevelEnabledChanged);
        viewModel.openCommunityEnabled.Bind(OnOpenCommunityChanged);
        viewModel.backButtonEnabled.Bind(OnBackButtonEnabledChanged);
        viewModel.restartEnabled.Bind(OnRestartEnabledChanged);
        viewModel.openMainMenuEnabled.Bind(OnMainMenuEnabledChanged);
        viewModel.quitEnabled.Bind(OnQuitEnabledChanged);
        viewModel.listEnabled.Bind(OnListEnabledChanged);
    }

    private void Update()
    {
        // Runs every frame while the panel is active. A click outside this RectTransform closes
        // the menu through the model, like the close button and the overlay.
        if (DrawManager.ClickedOutside(rectTrans))
        {
            viewModel.Close();
        }
    }

    private void OnTitleChanged(string newTitle)
    {
        title.text = newTitle;
    }

    private void OnMenuEnabledChanged(bool isEnabled)
    {
        // The whole button group is toggled by its own flag, separately from the per-button flags
        // bound below.
        menuBtns.gameObject.SetActive(isEnabled);
    }

    private void OnSettingsEnabledChanged(bool isEnabled)
    {
        settingsBtn.gameObject.SetActive(isEnabled);
    }

    private void OnOpenInEditEnabledChanged(bool isEnabled)
    {
        editBtn.gameObject.SetActive(isEnabled);
    }

    private void OnOpenCommunityChanged(bool isEnabled)
    {
        communityBtn.gameObject.SetActive(isEnabled);
    }

    private void OnJumpToLevelEnabledChanged(bool isEnabled)
    {
        jumpLevelBtn.gameObject.SetActive(isEnabled);
    }

    private void OnRestartEnabledChanged(bool isEnabled)
    {
        restartBtn.gameObject.SetActive(isEnabled);
    }

    private void OnMainMenuEnabledChanged(bool isEnabled)
    {
        exitBtn.gameObject.SetActive(isEnabled);
    }

    private void OnBackButtonEnabledChanged(bool isEnabled)
    {
        backBtn.gameObject.SetActive(isEnabled);
    }

    private void OnQuitEnabledChanged(bool isEnabled)
    {
        quitBtn.gameObject.SetActive(isEnabled);
    }

    private void OnListEnabledChanged(bool isEnabled)
    {
        // The level list has a flag separate from menuBtns, so the model decides whether the
        // buttons and the list show together or apart.
        levelsList.gameObject.SetActive(isEnabled);
    }
    
    private void OnJumpLvlTriggered()
    {
        viewModel.OpenLevelsList();
    }

    private void OnCommunityTriggered()
    {
        viewModel.OpenCommunityBrowser();
    }

    private void OnVisibleChanged(bool isVisible)
    {
        // Because Update runs only on active objects, outside clicks are checked only while the
        // menu is visible.
        gameObject.SetActive(isVisible);
    }

    private void OnEditTriggered()
    {
        viewModel.SendToEditMode();
    }

    private void OnSettingsTriggered()
    {
        viewModel.OpenSettings();
    }

    private void OnCloseTriggered()
    {
        viewModel.Close();
    }

    private void OnBackTriggered()
    {
        viewModel.Back();
    }
    
    private void OnRestartTriggered()
    {
        viewModel.Restart();
    }

    private void OnMainMenuTriggered()
    {
        viewModel.GoToMainMenu();
    }

    private void OnQuitTriggered()
    {
        viewModel.Quit();
    }
}
