/// <summary>
/// Shows MenuLevelListPModel's level list while enabled. A null list clears the items, any other
/// list repopulates them, and a triggered item asks the model to load that level.
/// </summary>
public class MenuLevelsList : CadenceList<LevelHeader>
{
	public MenuLevelListPModel viewModel;

	private void OnEnable()
	{
		viewModel.listData.Bind(OnListChagned);
	}

	private void OnDisable()
	{
		viewModel.listData.Unbind(OnListChagned);
	}

	private void OnListChagned(IListDataProvider<LevelHeader> listData)
	{
		if (listData == null)
		{
			ClearList();
		}
		else
		{
			PopulateList(listData, false);
		}
	}

	protected override void OnItemTriggered(LevelHeader listItemData)
	{
		viewModel.LoadLevel(listItemData);
	}
}
