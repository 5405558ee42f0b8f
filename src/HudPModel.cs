/*
 * Holds the in-level HUD's state as observable properties for the HUD view, and turns its button
 * presses into calls on the level manager, view controller and hint controller. Lookups happen in
 * Awake and subscriptions in Start, which Unity runs after the scene's Awake calls.
 */
using MonsterLove.Data;
using MonsterLove.StateMachine;
using UnityEngine;

public class HudPModel : MonoBehaviour
{
	public PropertyStore<bool> toolbarButtonVisible = new PropertyStore<bool>(true);
	public PropertyStore<bool> resetButtonVisible = new PropertyStore<bool>(true);
	public PropertyStore<bool> previewActive = new PropertyStore<bool>(false);
	public PropertyStore<bool> visible = new PropertyStore<bool>(true);
	private ViewController viewController;
	private NodeHintController nodeHintController;
	private LevelManager levelManager;

	private void Awake()
	{
		levelManager = Main.GetManager<LevelManager>();
		viewController = Main.GetView<ViewController>();
		nodeHintController = Main.GetView<NodeHintController>();
	}

	private void Start()
	{
		viewController.mode.Bind(OnViewModeChanged);
		// Ties previewActive to the controller's preview flag, which HudView reads to pick the
		// eject tooltip.
		viewController.previewMode.Bind(previewActive);
	}

	private void OnViewModeChanged(ViewController.Modes mode)
	{
		// Only Play mode shows the HUD, and every other mode hides it.
		switch (mode)
		{
			case ViewController.Modes.Play:
				SetVisible(true);
				break;
			default:
				SetVisible(false);
				break;
		}
	}

	public void SetVisible(bool visible)
	{
		this.visible.Value = visible;
	}

	public void SetToolsBtnVisible(bool value)
	{
		toolbarButtonVisible.Value = value;
	}

	public void SetResetBtnVisilbe(bool value)
	{
		resetButtonVisible.Value = value;
	}

	public void ResetLevel()
	{
		levelManager.ReloadLevel();
	}

	public void OpenMenu()
	{
		viewController.ToggleMenu();
	}

	public void ReturnToPrevious()
	{
		// In preview mode, eject calls the preview exit path; otherwise it returns to the
		// overworld.
		if (viewController.previewMode.Value)
		{
			viewController.PreviewExitPlayMode();
		}
		else
		{
			viewController.GoToOverworld();
		}
	}

    internal void ShowHelp()
    {
         nodeHintController.ToggleAllHints();
    }
}
