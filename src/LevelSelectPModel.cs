/*
 * Backs the level browser panel and its level commands. Visibility is owned by the toolbar: the
 * panel shows when the toolbar selection is Levels, and SetVisible works by changing that
 * selection. Two state machines cooperate. widgetFSM waits in Initializing until the level manager
 * reports its levels ready, then moves to Loaded. fsm switches the list between the campaign and
 * user level sets, and its Changed event writes the chosen source back into dataSource. Commands
 * on the current level show a localized confirm or prompt dialog, close the panel, and act only
 * when the dialog completes.
 */
using I2.Loc;
using MonsterLove.Data;
using UnityEngine;
using MonsterLove.StateMachine;

public class LevelSelectPModel : MonoBehaviour
{
    /// <summary>
    /// Which level set the list shows. These are also the states of fsm, whose Campaign_Enter and
    /// Users_Enter methods load the matching list.
    /// </summary>
    public enum DataSources
    {
        Campaign,
        Users
    }

    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<string> title = new PropertyStore<string>("Levels");
    public PropertyStore<IListDataProvider<LevelHeader>> listData = new PropertyStore<IListDataProvider<LevelHeader>>();
    public PropertyStore<DataSources> dataSource = new PropertyStore<DataSources>(DataSources.Users);
    public PropertyStore<bool> showFirstTimeMsg = new PropertyStore<bool>(false);
    public PropertyStore<bool> developerMode = new PropertyStore<bool>(false);
    public PropertyStore<bool> shareSteamEnabled = new PropertyStore<bool>(false);

    public DialogPromptRequest editNameRequest;
    public DialogConfirmRequest confirmNewLevel;
    public DialogConfirmRequest confirmDelete;
    public DialogConfirmRequest confirmReload;
    public ToolbarPModel toolbarPModel;
    public ShareToPModel shareToPModel;

    private LevelManager levelManager;
    private LevelManagerDecorator decoratorCampaign;
    private LevelManagerDecorator decoratorUser;

    /// <summary>
    /// Created without an initial state, so no list is assigned until the first ShowDataSoruce
    /// call.
    /// </summary>
    private StateMachine<DataSources> fsm;


    // =================================================================================
    // Widget StateMachine
    // =================================================================================
    public enum WidgetState
    {
        Initializing,
        WaitingForLoad,
        Loaded,
    }

    /// <summary>
    /// Events for widgetFSM. The state machine routes each event to the current state's method
    /// named State_Event, such as Initializing_SetDataSource or Loaded_SetDataSource.
    /// </summary>
    public class Driver
    {
        public StateEvent<DataSources> SetDataSource;
        public StateEvent LevelsLoaded;
    }

    private StateMachine<WidgetState, Driver> widgetFSM;
    private StateDispatcher<WidgetState, DataSources> aotStub;

    private void Awake()
    {
        fsm = StateMachine<DataSources>.Initialize(this);
        fsm.Changed += OnStateChanged;

        widgetFSM = new StateMachine<WidgetState, Driver>(this);
        widgetFSM.ChangeState(WidgetState.Initializing);

        levelManager = Main.GetManager<LevelManager>();

        levelManager.LevelsReady += OnLevelsReady;
        levelManager.LevelLoaded += OnLevelLoaded;

        // Developer options appear only when running in the Unity editor.
        developerMode.Value = Application.isEditor;

        shareSteamEnabled.Value = Main.steamEnabled;

        toolbarPModel.selectedState.Bind(OnViewStateChanged);
    }

    private void OnLevelsReady()
    {
        // Handled once: the decorators are built from the campaign and user level lists, then the
        // widget leaves Initializing.
        levelManager.LevelsReady -= OnLevelsReady;

        decoratorCampaign = new LevelManagerDecorator(levelManager, levelManager.LevelsCampaign);
        decoratorUser = new LevelManagerDecorator(levelManager, levelManager.LevelsUser);

        widgetFSM.Driver.LevelsLoaded.Invoke();
    }

    private void OnLevelLoaded()
    {
        // Loading any level closes the panel if it is open.
        if (visible.Value)
        {
            SetVisible(false);
        }
    }

    void Initializing_LevelsLoaded()
    {
        widgetFSM.ChangeState(WidgetState.Loaded);
    }

    /// <summary>
    /// The decorators do not exist yet in this state, so the list cannot be populated here.
    /// </summary>
    void Initializing_SetDataSource(DataSources dataSource)
    {
        this.dataSource.Value = dataSource;
        // we just want to cache the data source befor we really attempt to populate the list.
        // This way, when we enter the Loaded state we can show the desired data.
    }

    /// <summary>
    /// Once loaded, the request changes fsm. fsm enters the source's state and then writes
    /// dataSource through OnStateChanged.
    /// </summary>
    void Loaded_SetDataSource(DataSources dataSource)
    {
        ShowDataSoruce(dataSource);
    }

    void Campaign_Enter()
    {
        listData.Value = decoratorCampaign;
        title.Value = "LEVELS";
        showFirstTimeMsg.Value = false;
    }

    void Users_Enter()
    {
        listData.Value = decoratorUser;
        title.Value = "MY LEVELS";
        // The first-time message shows only while the user has no root-level levels. Users_Changed
        // keeps it current while this state is active.
        showFirstTimeMsg.Value = (decoratorUser.LevelsRoot.Count == 0) ? true : false;
        // Paired with the unsubscribe in Users_Exit, so re-entering Users does not add a second
        // handler.
        decoratorUser.Changed += Users_Changed;
    }

    void Users_Changed()
    {
        showFirstTimeMsg.Value = (decoratorUser.LevelsRoot.Count == 0) ? true : false;
    }

    void Users_Exit()
    {
        decoratorUser.Changed -= Users_Changed;
    }

    private void OnViewStateChanged(ToolbarPModel.ToolbarStates state)
    {
        visible.Value = (state == ToolbarPModel.ToolbarStates.Levels);

        if (visible.Value)
        {
            // Each time the panel opens, the cached dataSource is resent. The list then reflects
            // the last chosen source, which is Users on first open.
            widgetFSM.Driver.SetDataSource.Invoke(dataSource.Value);
        }
    }

    public void SetVisible(bool isVisible)
    {
        if (!isVisible)
        {
            // Hiding clears the selection only if Levels is the current one, so another tool's
            // selection is not overwritten.
            if (toolbarPModel.selectedState.Value == ToolbarPModel.ToolbarStates.Levels)
            {
                toolbarPModel.SetSelection(ToolbarPModel.ToolbarStates.Nil);
            }
        }
        else
        {
            toolbarPModel.SetSelection(ToolbarPModel.ToolbarStates.Levels);
        }
    }

    public bool GetVisible()
    {
        return toolbarPModel.selectedState.Value == ToolbarPModel.ToolbarStates.Levels;
    }

    public void LoadLevel(LevelHeader level)
    {
        levelManager.Load(level);
    }

    public void LoadLevel(LevelMetaData level)
    {
        levelManager.Load(level);
    }

    private void OnStateChanged(DataSources state)
    {
        dataSource.Value = state;
    }

    public void ShowDataSoruce(DataSources dataSource)
    {
        fsm.ChangeState(dataSource);
    }

    public void SaveLevel()
    {
        levelManager.Save(levelManager.CurrentLevel);
    }

    public void SaveLevelAs()
    {
        levelManager.DuplicateLevel(levelManager.CurrentLevel);
    }

    public void ShowEditLevel()
    {
        // Does nothing when no level is loaded. Otherwise the prompt is prefilled with the level
        // name, and its text is the localized term formatted with that name.
        if (levelManager.CurrentLevel != null)
        {
            editNameRequest.fieldText = levelManager.CurrentLevel.name;
            editNameRequest.customText = string.Format(
                I2.Loc.LocalizationManager.GetTermTranslation(editNameRequest.textID),
                levelManager.CurrentLevel.name
            );
            editNameRequest.useCustomText = true;
        }
        else
        {
            return;
        }

        // The rename happens only when the prompt completes, using the text the user entered.
        editNameRequest.onPromptCompleted = (string newName) =>
        {
            levelManager.RenameLevel(newName);
        };

        Main.GetView<DialogPModel>().ShowPrompt(editNameRequest);
        // The panel is closed right after the dialog is shown, not after it is answered.
        SetVisible(false);
    }

    public void NewLevel()
    {
        if (levelManager.CurrentLevel != null)
        {
            confirmNewLevel.customText = string.Format(
                I2.Loc.LocalizationManager.GetTermTranslation(confirmNewLevel.textID),
                levelManager.CurrentLevel.name
            );
            confirmNewLevel.useCustomText = true;
        }
        else
        {
            return;
        }

        // Set on every call because confirmNewLevel is a shared field used by each request.
        confirmNewLevel.onCompleted = NewLevelConfirmed;
        Main.GetView<DialogPModel>().ShowConfirm(confirmNewLevel);

        SetVisible(false);
    }
    private void NewLevelConfirmed(bool confirmed)
    {
        // A declined dialog leaves the level manager untouched.
        if (confirmed) levelManager.AddNewLevel();
    }

    public void DeleteLevel()
    {
        if (levelManager.CurrentLevel != null)
        {
            confirmDelete.customText = string.Format(
                I2.Loc.LocalizationManager.GetTermTranslation(confirmDelete.textID),
                levelManager.CurrentLevel.name
            );
            confirmDelete.useCustomText = true;
            confirmDelete.useCustomText = true;
        }
        else
        {
            return;
        }

        confirmDelete.onCompleted = DeleteConfirmed;
        Main.GetView<DialogPModel>().ShowConfirm(confirmDelete);
        SetVisible(false);
    }

    private void DeleteConfirmed(bool confirmed)
    {
        if (confirmed) levelManager.Delete(true);
    }

    public void ResetLevel()
    {
        if (levelManager.CurrentLevel != null)
        {
            confirmReload.customText = string.Format(
                I2.Loc.LocalizationManager.GetTermTranslation(confirmReload.textID),
                levelManager.CurrentLevel.name
            );
            confirmReload.useCustomText = true;
        }
        else
        {
            return;
        }

        confirmReload.onCompleted = ResetConfirmed;
        Main.GetView<DialogPModel>().ShowConfirm(confirmReload);
        SetVisible(false);
    }

    private void ResetConfirmed(bool confirmed)
    {
        if (confirmed) levelManager.ReloadLevel();
    }

    public void TransferLevel(LevelHeader level)
    {
        levelManager.TransferLevel(level);
    }

    public void ShareLevel()
    {
        SetVisible(false);
        // The panel is closed before publishing through ShareToPModel.
        shareToPModel.Publish(ShareToPModel.Targets.Steam);
    }
}
