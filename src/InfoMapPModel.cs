using MonsterLove.Data;
using UnityEngine;

/// <summary>
/// Developer panel for editing the level assigned to a map tile. It appears only in developer mode
/// (always in the editor), in Edit view mode, on an overworld level, with a map tile selected.
/// Selection, view mode and level loads all rerun the same visibility check. The setters write into
/// the selected TileMapBehaviour.
/// </summary>
public class InfoMapPModel : MonoBehaviour
{
	public PropertyStore<bool> visible = new PropertyStore<bool>(false);
	public PropertyStore<TileMapBehaviour> selected = new PropertyStore<TileMapBehaviour>(null);

	private DrawManager drawManager;
	private ViewController viewController;
	private LevelManager levelManager;

	void Start ()
	{
		this.drawManager = Main.GetManager<DrawManager>();
		this.viewController = Main.GetView<ViewController>();
		this.levelManager = Main.GetManager<LevelManager>();

		this.drawManager.activeSelection.Bind(OnSelectionChanged);
		this.viewController.mode.Bind(OnViewModeChanged);

		this.levelManager.LevelLoaded += OnLevelLoaded;
	}

	private void OnLevelLoaded()
	{
		this.RefreshVisible();
	}

	private void OnViewModeChanged(ViewController.Modes viewMode)
	{
		this.RefreshVisible();
	}

	private void OnSelectionChanged(IActor actor)
	{
		// A null selection returns early, so the previously selected map tile stays selected.
		if(actor == null)
		{
			return;
		}

		TileMapBehaviour tileMap = null;

		// Only map tiles are kept; any other actor sets selected to null and hides the panel.
		if(actor.Kind == (Kind)Tile.Types.Map)
		{
			Tile tile = actor.GetActorAs<Tile>();
			tileMap = (TileMapBehaviour)tile.Behaviour;
		}

		this.selected.Value = tileMap;

		this.RefreshVisible();
    }

	/// <summary>
	/// Each failed condition hides the panel and returns; all four must pass to show it.
	/// </summary>
	private void RefreshVisible()
	{
		bool developerMode = Application.isEditor ? true : Main.instance.devMode;

		if (!developerMode)
		{
			this.visible.Value = false;

			return;
		}

		if (this.viewController.mode.Value != ViewController.Modes.Edit)
		{
			this.visible.Value = false;

			return;
		}

		if (!this.levelManager.IsCurrentLevelOverworld)
		{
			this.visible.Value = false;

			return;
		}

		if (this.selected.Value == null)
		{
			this.visible.Value = false;

			return;
		}

		this.visible.Value = true;
    }

	public void SetLevel(LevelHeader level)
	{
		if(this.selected.Value == null)
		{
			Debug.LogError("No suitable node is selected. What's gone wrong?");
			return;
		}

		this.selected.Value.SetLevel(level);
    }

	public void SetLevelDifficulty(bool isDifficult)
	{
		if (this.selected.Value == null)
		{
			Debug.LogError("No suitable node is selected. What's gone wrong?");
			return;
		}

		this.selected.Value.isDifficult.Value = isDifficult;
	}

	public void SetLevelSpecial(bool isSpecial)
	{
		if (this.selected.Value == null)
		{
			Debug.LogError("No suitable node is selected. What's gone wrong?");
			return;
		}

		this.selected.Value.special.Value = isSpecial;
    }

	public void SetLocalisedString(string stringID)
	{
		selected.Value.SetLocalisationId(stringID);
	}
}
