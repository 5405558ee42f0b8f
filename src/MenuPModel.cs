/*
 * Drives the pause menu's contents from the view controller's mode. Each mode maps to a state
 * whose enter method sets which menu entries are enabled, and the menu view reads these observable
 * flags. Showing the menu re-applies the current mode and registers this model as an interactivity
 * blocker with the draw manager; hiding removes it. Action methods forward to the view controller,
 * and most then close the menu.
 */
using I2.Loc;
using MonsterLove.Data;
using MonsterLove.StateMachine;
using UnityEngine;

public class MenuPModel : MonoBehaviour
{
    /// <summary>
    /// Each state is handled by methods named after it, such as Default_Enter and Levels_Exit,
    /// which the state machine calls on a change.
    /// </summary>
    public enum States
    {
        Default,
        Intro,
        Overworld,
        Edit,
        Levels,
        Browse,
    }

	public PropertyStore<bool> visible = new PropertyStore<bool>(false);
	public PropertyStore<string> title = new PropertyStore<string>();
	public PropertyStore<bool> openInEditEnabled = new PropertyStore<bool>(true);
	public PropertyStore<bool> settingsEnabled = new PropertyStore<bool>(true);
	public PropertyStore<bool> jumpToLvlEnabled = new PropertyStore<bool>(true);
	public PropertyStore<bool> openCommunityEnabled = new PropertyStore<bool>(true);
	public PropertyStore<bool> menuEnabled = new PropertyStore<bool>(true);
	public PropertyStore<bool> openMainMenuEnabled = new PropertyStore<bool>(true);
	public PropertyStore<bool> quitEnabled = new PropertyStore<bool>(true);
	public PropertyStore<bool> restartEnabled = new PropertyStore<bool>(true);
	public PropertyStore<bool> listEnabled = new PropertyStore<bool>(false);
	public PropertyStore<bool> backButtonEnabled = new PropertyStore<bool>(false);

	private ViewController viewController;
	private DrawManager drawManager;
	private StateMachine<States> fsm;

	private void Awake()
	{
		fsm = StateMachine<States>.Initialize(this, States.Default);
		drawManager = Main.GetManager<DrawManager>();
		viewController = Main.GetView<ViewController>();
		viewController.mode.Bind(OnEditModeChanged);
		// Set once at start; Default, Overworld, Edit and Browse reset quit the same way,
		// by platform and exhibit mode.
		quitEnabled.Value = GetQuitEnabled();
	}

	protected void OnEditModeChanged(ViewController.Modes modes)
	{
		// Play mode and any unmapped mode use Default; nothing here maps to Levels, and only Back
		// leaves it.
		States state;
		switch (modes)
		{
			case ViewController.Modes.Intro:
				state = States.Intro;
				break;
			case ViewController.Modes.Overworld:
				state = States.Overworld;
				break;
			case ViewController.Modes.Edit:
				state = States.Edit;
				break;
			case ViewController.Modes.Browse:
				state = States.Browse;
				break;
			default:
				state = States.Default;
				break;
		}

		fsm.ChangeState(state);
	}

	/// <summary>
	/// Enter methods set only some flags, so unset ones carry over from the previous state: after
	/// Overworld, Default leaves openMainMenuEnabled and settingsEnabled as Overworld set them.
	/// </summary>
	private void Default_Enter()
	{
		// Default is the only mode-driven state that sets the title; the others keep whatever
		// title is current.
		title.Value = ScriptLocalization.TopLevel.MenuHeader;
		menuEnabled.Value = true;
		restartEnabled.Value = true;
		jumpToLvlEnabled.Value = true;
		openInEditEnabled.Value = true;
		if (Application.isMobilePlatform)
		{
			openCommunityEnabled.Value = false;
			quitEnabled.Value = false;
		}
		else
		{
			openCommunityEnabled.Value = true;
			quitEnabled.Value = GetQuitEnabled();
		}
	}

	/// <summary>
	/// Intro leaves quitEnabled alone, so it keeps the value from Awake or from the previous state.
	/// </summary>
	private void Intro_Enter()
	{
		menuEnabled.Value = true;
		restartEnabled.Value = false;
		jumpToLvlEnabled.Value = false;
		openInEditEnabled.Value = false;
		settingsEnabled.Value = true;
		if (Application.isMobilePlatform)
		{
			openCommunityEnabled.Value = false;
		}
		else
		{
			openCommunityEnabled.Value = true;
		}

		openMainMenuEnabled.Value = false;
	}

	private void Overworld_Enter()
	{
		menuEnabled.Value = true;
		restartEnabled.Value = false;
		jumpToLvlEnabled.Value = false;
		// Opening the overworld in the editor is offered only in dev mode.
		if (Main.instance.devMode)
		{
			openInEditEnabled.Value = true;
		}
		else
		{
			openInEditEnabled.Value = false;
		}

		settingsEnabled.Value = true;
		openMainMenuEnabled.Value = true;
		if (Application.isMobilePlatform)
		{
			openCommunityEnabled.Value = false;
			quitEnabled.Value = false;
		}
		else
		{
			openCommunityEnabled.Value = true;
			quitEnabled.Value = GetQuitEnabled();
		}
	}

	private void Edit_Enter()
	{
		menuEnabled.Value = true;
		restartEnabled.Value = true;
		jumpToLvlEnabled.Value = false;
		openInEditEnabled.Value = false;
		settingsEnabled.Value = true;
		openMainMenuEnabled.Value = true;
		if (Application.isMobilePlatform)
		{
			openCommunityEnabled.Value = false;
			quitEnabled.Value = false;
		}
		else
		{
			openCommunityEnabled.Value = true;
			quitEnabled.Value = GetQuitEnabled();
		}
	}

	private void Browse_Enter()
	{
		menuEnabled.Value = true;
		restartEnabled.Value = false;
		jumpToLvlEnabled.Value = false;
		openInEditEnabled.Value = true;
		settingsEnabled.Value = true;
		
		openMainMenuEnabled.Value = true;
		if (Application.isMobilePlatform)
		{
			quitEnabled.Value = false;
			openCommunityEnabled.Value = false;
		}
		else
		{
			quitEnabled.Value = GetQuitEnabled();
			openCommunityEnabled.Value = true;
		}
	}

	/// <summary>
	/// menuEnabled goes false and the back button and list come on; Levels_Exit undoes all of these
	/// except settingsEnabled.
	/// </summary>
	private void Levels_Enter()
	{
		title.Value = ScriptLocalization.TopLevel.JumpToLevel;
		menuEnabled.Value = false;
		backButtonEnabled.Value = true;
		settingsEnabled.Value = true;
		listEnabled.Value = true;
	}

	private void Levels_Exit()
	{
		title.Value = ScriptLocalization.TopLevel.MenuHeader;
		menuEnabled.Value = true;
		backButtonEnabled.Value = false;
		listEnabled.Value = false;
	}

	/// <summary>
	/// Quit is offered only on non-mobile platforms outside exhibit mode.
	/// </summary>
	private bool GetQuitEnabled()
	{
		if (Application.isMobilePlatform)
		{
			return false;
		}

		if (Main.instance.enableExhibitMode)
		{
			return false;
		}

		return true;
	}

	public void Close()
	{
		SetVisible(false);
	}

	public void Toggle()
	{
		SetVisible(!visible.Value);
	}

	private void SetVisible(bool isVisible)
	{
		visible.Value = isVisible;
		// Showing re-runs the mode mapping so the flags match the current mode, then registers
		// this model as an interactivity blocker; hiding unregisters it.
		if (visible.Value)
		{
			OnEditModeChanged(viewController.mode.Value);
			drawManager.AddInteractivityBlocker(this);
		}
		else
		{
			drawManager.RemoveInteractivityBlocker(this);
		}
	}

	public void SendToEditMode()
	{
		viewController.SendToEditMode();
		Close();
	}

	public void Restart()
	{
		viewController.Restart();
		Close();
	}

	public void GoToMainMenu()
	{
		viewController.GoToMainMenu();
		Close();
	}

	public void Quit()
	{
		viewController.Quit();
		Close();
	}

	/// <summary>
	/// Settings and the community browser open without closing the menu.
	/// </summary>
	public void OpenSettings()
	{
		viewController.OpenSettings();
	}

	public void OpenCommunityBrowser()
	{
		viewController.OpenCommunityBrowser();
	}

	public void OpenLevelsList()
	{
		// Goes to the overworld rather than entering the Levels state, then closes the menu.
		viewController.GoToOverworld();
		Close();
	}

	public void Back()
	{
		// Back acts only in the Levels state, returning to Default.
		if (fsm.State == States.Levels)
		{
			fsm.ChangeState(States.Default);
		}
	}
}
