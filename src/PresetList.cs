/*
 * Shows the preset list from the view model, clearing it when the data is null and repopulating
 * otherwise, follows the model's visibility, and loads a preset when an item is triggered.
 */
using MonsterLove.Data;

public class PresetList : CadenceList<EnsemblePresetMetaData>
{
	public ResourceIdentifier id;

	PresetListPModel viewModel;
	
	protected override void Start()
	{
		base.Start();
		viewModel = Main.GetView<PresetListPModel>(id);
		viewModel.listData.Bind(OnListChanged);
		viewModel.visible.Bind(OnVisibleChanged);
	}

	void OnListChanged(IListDataProvider<EnsemblePresetMetaData> listData)
	{
		if (listData == null)
		{
			ClearList();
			return;
		}

		PopulateList(listData, false);
	}

	void OnVisibleChanged(bool visible)
	{
		gameObject.SetActive(visible);
	}

	protected override void OnItemTriggered(EnsemblePresetMetaData preset)
	{
		viewModel.LoadPreset(preset);
	}
}
