/*
 * Map-editing version of the level list. It shares LevelSelectPModel's list data, data source and
 * developer mode, but its visibility follows InfoMapPModel, and picking an item sets the map's
 * level instead of loading it. It also follows the selected TileMapBehaviour: its difficulty and
 * special flags are mirrored into two toggles and its localisation ID into an input field. Toggle
 * changes go back through InfoMapPModel, while label edits go straight to the tile map.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class LevelsMapList : CadenceList<LevelHeader>
{
    public GameObject headerContainer;
    public RectTransform listTransform;

    /// <summary>
    /// FormerlySerializedAs keeps values that were serialized under the old name "toggle".
    /// </summary>
    [FormerlySerializedAs("toggle")]
    public Toggle toggleDiff;
    public Toggle toggleSpecial;
    public InputField inputField;

    InfoMapPModel infoMapPModel;
    LevelSelectPModel viewModel;
    /// <summary>
    /// Tile map whose flag bindings this list currently holds; null when nothing is selected.
    /// </summary>
    TileMapBehaviour current;

    System.Collections.Generic.List<ListDataSourceButton> dataSourceButtons;
    
    protected override void Awake()
    {
        viewModel = Main.GetView<LevelSelectPModel>();
        infoMapPModel = Main.GetView<InfoMapPModel>();
        
        base.Awake();
        
        dataSourceButtons = new System.Collections.Generic.List<ListDataSourceButton>(GetComponentsInChildren<ListDataSourceButton>(true));
        for (int i = 0; i < dataSourceButtons.Count; ++i)
        {
            dataSourceButtons[i].Triggered += OnDataSourceTriggered;
        }
    }

    protected override void Start()
    {
        base.Start();

        infoMapPModel.visible.Bind(OnVisibleChanged);
        toggleDiff.onValueChanged.AddListener(OnToggleDiffTriggered);
        toggleSpecial.onValueChanged.AddListener(OnToggleSpecialTriggered);
        inputField.onEndEdit.AddListener(OnLabelEdited);
        viewModel.developerMode.Bind(OnDeveloperModeChanged);
        viewModel.listData.Bind(OnListChagned);
        viewModel.dataSource.Bind(OnDataSourceChanged);
        infoMapPModel.selected.Bind(OnSelectedChanged);
    }

    void OnLabelEdited(string str)
    {
        // onEndEdit passes the final text; it is dropped when no tile map is selected.
        if (current != null)
        {
            current.SetLocalisationId(str);
        }
    }

    void OnSelectedChanged(TileMapBehaviour selected)
    {
        // Unbinds the old selection first, so its flag changes stop moving the toggles.
        if (current != null)
        {
            current.isDifficult.Unbind(OnDifficultyChanged);
            current.special.Unbind(OnSpecialChanged);
        }

        current = selected;

        if (current != null)
        {
            current.isDifficult.Bind(OnDifficultyChanged);
            current.special.Bind(OnSpecialChanged);
            // The localisation ID is read once here, not bound, so later changes to it are not
            // shown.
            inputField.text = current.localisationID.Value;
        }
    }

    void OnDifficultyChanged(bool isDifficult)
    {
        // SetIsOnWithoutNotify keeps onValueChanged quiet, so mirroring a flag does not send it
        // back through SetLevelDifficulty.
        toggleDiff.SetIsOnWithoutNotify(isDifficult);
    }

    void OnSpecialChanged(bool isSpecial)
    {
        toggleSpecial.SetIsOnWithoutNotify(isSpecial);
    }

    protected void OnDeveloperModeChanged(bool isDeveloperMode)
    {
        headerContainer.gameObject.SetActive(isDeveloperMode);

        if (!isDeveloperMode)
        {
            // Same layout reset as the main level list: without developer mode the list's height
            // offset and y position are zero.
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
            dataSourceButtons[i].Selected = dataSource == dataSourceButtons[i].data;
        }
    }

    void OnListChagned(IListDataProvider<LevelHeader> listData)
    {
        if (listData == null)
        {
            ClearList();
            return;
        }

        PopulateList(listData);
    }

    void OnVisibleChanged(bool visible)
    {
        gameObject.SetActive(visible);
    }

    protected override void OnItemTriggered(LevelHeader level)
    {
        // Selecting an item hands the level to the map model rather than loading it.
        infoMapPModel.SetLevel(level);
    }

    void OnToggleDiffTriggered(bool isChecked)
    {
        infoMapPModel.SetLevelDifficulty(isChecked);
    }

    void OnToggleSpecialTriggered(bool isChecked)
    {
        infoMapPModel.SetLevelSpecial(isChecked);
    }

    protected override void OnItemTransferTriggered(LevelHeader level)
    {
        viewModel.TransferLevel(level);
    }

    void OnDataSourceTriggered(LevelSelectPModel.DataSources dataSource)
    {
        viewModel.ShowDataSoruce(dataSource);
    }
}
