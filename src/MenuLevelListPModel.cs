/*
 * Publishes the campaign level list once the level manager reports its levels are ready, and
 * forwards a chosen level header to the manager to load.
 */
using MonsterLove.Data;
using UnityEngine;

public class MenuLevelListPModel : MonoBehaviour
{
	public PropertyStore<IListDataProvider<LevelHeader>> listData = new PropertyStore<IListDataProvider<LevelHeader>>();
	private LevelManager levelManager;
	private LevelManagerDecorator decoratorCampaign;

	private void Awake()
	{
		levelManager = Main.GetManager<LevelManager>();
		levelManager.LevelsReady += OnLevelsReady;
	}

	private void OnLevelsReady()
	{
		// Unsubscribes first so the list is built only once; listData stays null until this runs.
		levelManager.LevelsReady -= OnLevelsReady;
		decoratorCampaign = new LevelManagerDecorator(levelManager, levelManager.LevelsCampaign);
		listData.Value = decoratorCampaign;
	}

	public void LoadLevel(LevelHeader listItemData)
	{
		levelManager.Load(listItemData);
	}
}
