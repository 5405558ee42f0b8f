/*
 * Chooses which gospel entry to show and when the panel is visible. An entry is looked up by world
 * and level after a successful campaign level, or a fixed entry is shown when the end game is
 * triggered. renWantsToTalk marks an unread valid entry. It is set when such an entry arrives,
 * cleared while the panel is open, and set again on close if the entry is still valid. Loading a
 * different level while the panel is open hides it and clears the entry. In dev mode, number keys
 * pick entries for testing.
 */
using UnityEngine;
using MonsterLove.Data;
using Views.Gospel;

public class GospelPModel: MonoBehaviour
{
	LevelManager levelManager;
	ProgressManager progressManager;
	OverworldController overworldController;

	public GospelDB database;
	public int debugWorld;

	public PropertyStore<bool> visible = new PropertyStore<bool>(false);
	public PropertyStore<GospelEntry> entry = new PropertyStore<GospelEntry>(new GospelEntry());
	public PropertyStore<int> pages = new PropertyStore<int>(0);
	public PropertyStore<int> current = new PropertyStore<int>(0);
	public PropertyStore<bool> renWantsToTalk = new PropertyStore<bool>(false);

	/// <summary>
	/// World and level numbers passed to the database for the end-game entry; they are 1-based like
	/// the ones FetchEntry computes.
	/// </summary>
	public int endGameWorldIndex = 6;
	public int endGameLevelIndex = 1;

	/// <summary>
	/// uid of the level the current entry was fetched for. It is used to tell a reload of the same
	/// level from a move to another one.
	/// </summary>
	string currentLevel = string.Empty;

	void Awake()
	{
		levelManager = Main.GetManager<LevelManager>();
		progressManager = Main.GetManager<ProgressManager>();
		overworldController = Main.GetView<OverworldController>();
		levelManager.LevelCompleted += OnLevelCompleted;
		levelManager.LevelLoaded += OnLevelLoaded;
		overworldController.EndGameTriggered += OnEndGameTriggered;
	}

	void Update()
	{
		// Debug keys work only in dev mode. 0 toggles visibility, and 1 to 9 pick that level's
		// entry in debugWorld.
		if(!Main.instance.devMode)
			return;

		if (Input.GetKeyDown(KeyCode.Alpha0))
		{
			visible.Value = !visible.Value;
		}

		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			var entry = database.GetEntry(debugWorld, 1);
			SetCurrentEntry(entry);
		}

		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			var entry = database.GetEntry(debugWorld, 2);
			SetCurrentEntry(entry);
		}

		if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			var entry = database.GetEntry(debugWorld, 3);
			SetCurrentEntry(entry);
		}

		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			var entry = database.GetEntry(debugWorld, 4);
			SetCurrentEntry(entry);
		}

		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			var entry = database.GetEntry(debugWorld, 5);
			SetCurrentEntry(entry);
		}

		if (Input.GetKeyDown(KeyCode.Alpha6))
		{
			var entry = database.GetEntry(debugWorld, 6);
			SetCurrentEntry(entry);
		}

		if (Input.GetKeyDown(KeyCode.Alpha7))
		{
			var entry = database.GetEntry(debugWorld, 7);
			SetCurrentEntry(entry);
		}

		if (Input.GetKeyDown(KeyCode.Alpha8))
		{
			var entry = database.GetEntry(debugWorld, 8);
			SetCurrentEntry(entry);
		}

		if (Input.GetKeyDown(KeyCode.Alpha9))
		{
			var entry = database.GetEntry(debugWorld, 9);
			SetCurrentEntry(entry);
		}
	}

	void OnLevelCompleted(bool success)
	{
		if(success)
			FetchEntry();
	}

	void OnEndGameTriggered()
	{
		var entry = database.GetEntry(endGameWorldIndex, endGameLevelIndex);
		SetCurrentEntry(entry);
		SetVisible(true);
	}

	void OnLevelLoaded()
	{
		// The entry only resets if the panel is open and the loaded level differs from the one it
		// came from. Reloading the same level keeps the panel showing.
		if(visible.Value && levelManager.CurrentLevel.uid != currentLevel)
		{
			visible.Value = false;
			SetCurrentEntry(new GospelEntry());
			currentLevel = string.Empty;
		}
	}

	void FetchEntry()
	{
		if(!levelManager.IsCurrentLevelCampaign)
			return;

		// The uid is recorded before the progress lookup, so it is set even when the lookup fails
		// below.
		currentLevel = levelManager.CurrentLevel.uid;
		var progressData = progressManager.GetItem(levelManager.CurrentLevel.md5);

		if(progressData == null)
		{
			Debug.LogError("Could not find progress entry for the current level " + levelManager.CurrentLevel.name);
			return;
		}

		// Progress indices are 0-based and the database is 1-based. For example graphIndex 0 and
		// index 2 give entry 1-3.
		var world = progressData.graphIndex + 1;
		var level = progressData.index + 1;
		var entry = database.GetEntry(world, level);
		SetCurrentEntry(entry);
	}

	void SetCurrentEntry(GospelEntry entry)
	{
		this.entry.Value = entry;
		renWantsToTalk.Value = HasValidEntry();
	}

	public void SetVisible(bool isVisible)
	{
		visible.Value = isVisible;

		if(isVisible)
		{
			renWantsToTalk.Value = false;
		} else {
			// Closing the panel with a valid entry sets the flag again, so the entry still counts
			// as waiting after it has been viewed.
			if(HasValidEntry())
				renWantsToTalk.Value = true;
		}
	}

	public bool HasValidEntry()
	{
		return entry.Value.IsValid();
	}

	public void NextLevel()
	{
		overworldController.TryToGoToNextLevel();
	}

	public void DebugForceCurrentLevel()
	{
		FetchEntry();
	}
}
