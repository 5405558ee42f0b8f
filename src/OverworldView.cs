/*
 * Renders the overworld controls from OverworldPModel. Its visible flag toggles the whole object,
 * and its enable flags set the section buttons' interactable state. The previous and forward
 * buttons call back into the model, while the menu button goes straight to the view controller's
 * main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverworldView : MonoBehaviour
{
	public SelectableButton menuButton;
	public CadenceButton prevButton;
	public CadenceButton forwardButton;
	private OverworldPModel overworldPModel;
	private ViewController viewController;

	private void Start()
	{
		viewController = Main.GetView<ViewController>();
		overworldPModel = Main.GetView<OverworldPModel>();
		menuButton.Triggered += OnMenuTriggered;
		prevButton.Triggered += OnPrevTriggered;
		forwardButton.Triggered += OnForwardTriggered;
		overworldPModel.prevButtonEnabled.Bind(OnPrevEnabledChanged);
		overworldPModel.forwardButtonEnabled.Bind(OnForwardEnabledChanged);
		overworldPModel.visible.Bind(OnVisibleChanged);
	}

	private void OnVisibleChanged(bool isVisible)
	{
		gameObject.SetActive(isVisible);
	}

	private void OnPrevEnabledChanged(bool isEnabled)
	{
		// A false flag leaves the Button on the same object shown but not clickable.
		prevButton.GetComponent<Button>().interactable = isEnabled;
	}

	private void OnForwardEnabledChanged(bool isEnabled)
	{
		forwardButton.GetComponent<Button>().interactable = isEnabled;
	}

	private void OnMenuTriggered(SelectableButton btn)
	{
		viewController.GoToMainMenu();
	}

	private void OnPrevTriggered(CadenceButton button)
	{
		overworldPModel.GotoPreviousSection();
	}

	private void OnForwardTriggered(CadenceButton button)
	{
		overworldPModel.GotoNextSection();
	}
}
