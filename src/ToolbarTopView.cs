/*
 * Routes each top-toolbar button to an action. Most buttons call the top toolbar model directly.
 * The files, mixer and grid buttons select a state on the shared toolbar model, new level goes to
 * the level-select model, and the song settings button toggles a panel. The models are fetched in
 * Awake before the listeners that use them are attached. The song settings button's selected look
 * follows the model's visibility value, not its own clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolbarTopView : MonoBehaviour
{
    //toolbar left btns:
    public Button menuButton;
    public Button filesButton;
    public ButtonTrigger saveButton;
    public Button newLvlButton;
    public Button deleteButton;

    //center btns:
    public Button previewButton;
    public Button camResetButton;
    
    //toolbar right btns:
    public CadenceButton resetButton;
    public ButtonTrigger songSettingsButton;
    public ButtonTrigger mixerButton;
    public ButtonTrigger gridButton;
    private ToolbarTopPModel viewModel;
    private ToolbarPModel toolbarVModel;
    private LevelSelectPModel levelSelectPModel;

    private void Awake()
    {
        viewModel = Main.GetView<ToolbarTopPModel>();
        toolbarVModel = Main.GetView<ToolbarPModel>();
        
        levelSelectPModel = Main.GetView<LevelSelectPModel>();
        
        menuButton.onClick.AddListener(OnMenuTriggered);
        filesButton.onClick.AddListener(OnFilesTriggered);
        saveButton.Triggered += OnSaveBtnTriggered;
        newLvlButton.onClick.AddListener(OnNewLvlTriggered);
        deleteButton.onClick.AddListener(OnDeleteTriggered);
        resetButton.Triggered += OnResetTriggered;
        camResetButton.onClick.AddListener(OnCamResetTriggered);
        previewButton.onClick.AddListener(OnPreviewTriggered);
        songSettingsButton.Triggered += OnSongSettingsTriggered;
        mixerButton.Triggered += OnMixerTriggered;
        gridButton.Triggered += OnGridTriggered;
    }

    /// <summary>
    /// Start runs after every Awake in the scene has finished, so this binding begins once the
    /// other components are initialised.
    /// </summary>
    private void Start()
    {
        toolbarVModel.songSettingsVisible.Bind(OnSongSettingsVisibleChanged);
    }

    private void OnSongSettingsVisibleChanged(bool isVisible)
    {
        // The highlight mirrors the model's value, so a change made from elsewhere also updates
        // this button.
        songSettingsButton.GetComponent<SimpleSelectableBtn>().Selected = isVisible;
    }

    private void OnPreviewTriggered()
    {
        viewModel.PreviewLevel();
    }

    private void OnNewLvlTriggered()
    {
        levelSelectPModel.NewLevel();
    }

    private void OnDeleteTriggered()
    {
        
    }

    private void OnMenuTriggered()
    {
        viewModel.ToggelMenu();
    }

    private void OnFilesTriggered()
    {
        toolbarVModel.SetSelection(ToolbarPModel.ToolbarStates.Levels);
    }

    private void OnSaveBtnTriggered()
    {
        viewModel.SaveLevel();
    }

    private void OnResetTriggered(CadenceButton btn)
    {
        viewModel.ResetLevel();
    }

    private void OnCamResetTriggered()
    {
        viewModel.ResetCamera();
    }

    private void OnSongSettingsTriggered()
    {
        // Reads the current value and writes its negation, so one click shows the panel and the
        // next hides it. The button's highlight then changes through OnSongSettingsVisibleChanged.
        bool currentlyVisible = toolbarVModel.songSettingsVisible.Value;
        toolbarVModel.SetSongSettingsVisible(!currentlyVisible);
    }
    private void OnMixerTriggered()
    {
        toolbarVModel.SetSelection(ToolbarPModel.ToolbarStates.Mixer);
    }

    private void OnGridTriggered()
    {
        toolbarVModel.SetSelection(ToolbarPModel.ToolbarStates.Editors);
    }
}
