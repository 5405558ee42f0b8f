/*
 * Renders the in-level HUD from HudPModel and the toolbar model. Property changes toggle the whole
 * HUD, the reset button, the toolbar button's selected look and the eject tooltip. Button triggers
 * call back into HudPModel to open the menu, eject, show help or reset. Both models are looked up
 * in Start before any binding.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class HudView : MonoBehaviour
{
	public SelectableButton toolbarButton;
	/// <summary>
	/// The attribute lets serialized data stored under selectLvlButton load into this field.
	/// </summary>
	[FormerlySerializedAs("selectLvlButton")] public CadenceButton ejectButton;
	[Localized] public string ejectTooltipPlayMode;
	[Localized] public string ejectTooltipPreviewMode;
	public CadenceButton resetButton;
	public SelectableButton helpButton;

	private HudPModel viewModel;
	private ToolbarPModel toolbarViewModel;

	private void Start()
	{
		viewModel = Main.GetView<HudPModel>();
		toolbarViewModel = Main.GetView<ToolbarPModel>();
		viewModel.toolbarButtonVisible.Bind(OnToolbarVisibleChanged);
		viewModel.resetButtonVisible.Bind(OnResetVisibleChanged);
		viewModel.visible.Bind(OnVisibleChanged);
		viewModel.previewActive.Bind(OnPreviewActive);
		toolbarViewModel.visible.Bind(OnToolbarChanged);
		toolbarButton.Triggered += OnToolbarButton;
		ejectButton.Triggered += OnEjectTriggered;
        helpButton.Triggered += HelpButtonTriggered;
		resetButton.Triggered += ResetButtonOnTriggered;
	}

	private void OnVisibleChanged(bool visible)
	{
		gameObject.SetActive(visible);
	}

	private void OnToolbarVisibleChanged(bool visilbe)
	{
	}

	private void OnResetVisibleChanged(bool visible)
	{
		resetButton.gameObject.SetActive(visible);
	}

	private void OnPreviewActive(bool active)
	{
		// Preview mode and play mode use different localized tooltip text IDs for the same eject
		// button.
		ejectButton.GetComponent<TooltipTrigger>().textID =
			active ? ejectTooltipPreviewMode : ejectTooltipPlayMode;
	}

	private void OnToolbarButton(SelectableButton selectableButton)
	{
		viewModel.OpenMenu();
	}

	private void OnEjectTriggered(CadenceButton cadenceButton)
	{
		viewModel.ReturnToPrevious();
	}

	private void OnToolbarChanged(bool visible)
	{
		// The toolbar button shows as selected while the toolbar is open.
		toolbarButton.Selected = visible;
	}

	private void ResetButtonOnTriggered(CadenceButton cadenceButton)
	{
		viewModel.ResetLevel();
	}

    private void HelpButtonTriggered(SelectableButton btn)
    {
        viewModel.ShowHelp();
    }
}
