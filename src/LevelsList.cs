/*
 * Level browser list built on CadenceList<LevelHeader> and driven by LevelSelectPModel. Bindings
 * made in Start control visibility, the developer header, the list contents, the selected data
 * source, the first-time message and the workshop button. Toolbar buttons and list items call back
 * into the model to load, transfer, create, reset, save, edit, delete or share levels. Closing,
 * from the close button or the overlay, clears the toolbar selection instead of deactivating this
 * object; visibility follows only the model's visible value.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelsList : CadenceList<LevelHeader>
{
    public ButtonTrigger newButton;
    public ButtonTrigger resetButton;
    public Button saveButton;
    public Button saveAsButton;
    public Button editButton;
    public ButtonTrigger deleteButton;
    public ButtonTrigger workshopButton;
    public TextMeshProUGUI firstTimeMessage;
    public ButtonTrigger closeButton;
    public PointerTrigger overlay;

    public GameObject headerContainer;
    public RectTransform listTransform;

    LevelSelectPModel viewModel;
    ToolbarPModel toolbarPModel;

    System.Collections.Generic.List<ListDataSourceButton> dataSourceButtons;

    protected override void Awake()
    {
        viewModel = Main.GetView<LevelSelectPModel>();
        toolbarPModel = Main.GetView<ToolbarPModel>();
        
        base.Awake();
        
        // Gathers every data-source button, inactive ones included; each reports its DataSources
        // value when clicked.
        dataSourceButtons = new System.Collections.Generic.List<ListDataSourceButton>(GetComponentsInChildren<ListDataSourceButton>(true));
        for (int i = 0; i < dataSourceButtons.Count; ++i)
        {
            dataSourceButtons[i].Triggered += OnDataSourceTriggered;
        }
    }

    protected override void Start()
    {
        base.Start();

        //set up view model bindings
        viewModel.visible.Bind(OnVisibleChanged);
        viewModel.developerMode.Bind(OnDeveloperModeChanged);
        viewModel.listData.Bind(OnListChagned);
        viewModel.title.Bind(OnTitleChanged);
        viewModel.dataSource.Bind(OnDataSourceChanged);
        viewModel.showFirstTimeMsg.Bind(OnShowFirstTimeMsg);
        viewModel.shareSteamEnabled.Bind(OnShareSteamEnabledChanged);
        
        //set up button triggers
        newButton.Triggered += OnNewButtonTriggered;
        resetButton.Triggered += OnResetButtonTriggered;
        saveButton.onClick.AddListener(OnSaveClick);
        saveAsButton.onClick.AddListener(OnSaveAsClick);
        editButton.onClick.AddListener(OnEditClick);
        deleteButton.Triggered += OnDeleteButtonTriggered;
        workshopButton.Triggered += OnShareWorkshipTriggered;
        closeButton.Triggered += OnCloseButtonTriggered;
        // A click on the overlay closes the list just as the close button does.
        overlay.Triggered += OnCloseButtonTriggered;
    }

    protected void OnDeveloperModeChanged(bool isDeveloperMode)
    {
        // The header row is shown only in developer mode.
        headerContainer.gameObject.SetActive(isDeveloperMode);

        if (!isDeveloperMode)
        {
            // Outside developer mode the list's height offset and vertical position are set to
            // zero, so its height equals its vertical anchor span.
            var size = listTransform.sizeDelta;
            var pos =listTransform.anchoredPosition;
            size.y = 0;
            pos.y = 0;
            listTransform.sizeDelta = size;
            listTransform.anchoredPosition = pos;
        }
    }

    protected void OnDataSourceChanged(LevelSelectPModel.DataSources dataSource)
    {
        for (int i = 0; i < dataSourceButtons.Count; ++i)
        {
            // Marks only the buttons whose data equals the active source as selected.
            dataSourceButtons[i].Selected = dataSource == dataSourceButtons[i].data;
        }
    }

    void OnListChagned(IListDataProvider<LevelHeader> listData)
    {
        // A null provider empties the list instead of populating it.
        if (listData == null)
        {
            ClearList();
            return;
        }

        PopulateList(listData);
    }

    void OnTitleChanged(string text)
    {
    }

    protected void OnShowFirstTimeMsg(bool visible)
    {
        firstTimeMessage.gameObject.SetActive(visible);
    }

    void OnVisibleChanged(bool visible)
    {
        gameObject.SetActive(visible);
    }

    void OnShareSteamEnabledChanged(bool isEnabled)
    {
        workshopButton.gameObject.SetActive(isEnabled);
    }

    protected override void OnItemTriggered(LevelHeader level)
    {
        // Picking an item asks the model to load that level.
        viewModel.LoadLevel(level);
    }

    protected override void OnItemTransferTriggered(LevelHeader level)
    {
        viewModel.TransferLevel(level);
    }

    void OnDataSourceTriggered(LevelSelectPModel.DataSources dataSource)
    {
        viewModel.ShowDataSoruce(dataSource);
    }

    void OnNewButtonTriggered()
    {
        viewModel.NewLevel();
    }

    void OnResetButtonTriggered()
    {
        viewModel.ResetLevel();
    }

    void OnSaveClick()
    {
        viewModel.SaveLevel();
    }

    void OnSaveAsClick()
    {
        viewModel.SaveLevelAs();
    }

    void OnEditClick()
    {
        viewModel.ShowEditLevel();
    }

    void OnDeleteButtonTriggered()
    {
        viewModel.DeleteLevel();
    }

    void OnCloseButtonTriggered()
    {
        // Closing goes through the toolbar model by setting its selection to Nil.
        toolbarPModel.SetSelection(ToolbarPModel.ToolbarStates.Nil);
    }

    void OnShareWorkshipTriggered()
    {
        viewModel.ShareLevel();
    }
}
