/*
 * Exposes the overworld UI's visibility and section-button states from the overworld controller
 * and the view mode, and moves between sections with a sound effect. Visibility is recomputed from
 * both current values whenever the mode or the end-game animation flag changes, so the order of
 * those events does not matter.
 */
using Febucci.Attributes;
using MonsterLove.Data;
using UnityEngine;

public class OverworldPModel : MonoBehaviour
{
	public PropertyStore<bool> visible = new PropertyStore<bool>(false);
	public PropertyStore<bool> prevButtonEnabled = new PropertyStore<bool>(false);
	public PropertyStore<bool> forwardButtonEnabled = new PropertyStore<bool>(false);
	private ViewController viewController;
	private OverworldController overworldController;
	private AudioManager audioManager;
	private ProgressManager progressManager;

	private void Start()
	{
		viewController = Main.GetView<ViewController>();
		overworldController = Main.GetView<OverworldController>();
		progressManager = Main.GetManager<ProgressManager>();
		audioManager = Main.GetManager<AudioManager>();
		viewController.mode.Bind(OnViewModeChanged);
		overworldController.currentGraphIndex.Bind(OnSectionChanged);
		overworldController.isInEndGameAnim.Bind(OnEndGameAnimChanged);
	}

	private void OnSectionChanged(int section)
	{
		// With GraphCount 4 the sections are 0 to 3: section 0 disables the previous button, and
		// section 3 disables the forward one.
		prevButtonEnabled.Value = section > 0;
		forwardButtonEnabled.Value = section < progressManager.GraphCount - 1;
	}

	private void OnEndGameAnimChanged(bool isAnimating)
	{
		Redraw();
	}

	private void OnViewModeChanged(ViewController.Modes mode)
	{
		Redraw();
	}

	private void Redraw()
	{
		var mode = viewController.mode.Value;
		// The panel shows only in Overworld mode and hides while the end-game animation plays.
		visible.Value = mode == ViewController.Modes.Overworld && !overworldController.isInEndGameAnim.Value;
	}

	public void GotoPreviousSection()
	{
		if (overworldController.currentGraphIndex.Value > 0)
		{
			overworldController.FrameSection(overworldController.currentGraphIndex.Value - 1);
			audioManager.PlaySFX(AudioManager.SfxKeys.OverworldPrevSection);
		}
	}

	public void GotoNextSection()
	{
		overworldController.FrameSection(overworldController.currentGraphIndex.Value + 1);
		audioManager.PlaySFX(AudioManager.SfxKeys.OverworldNextSection);
	}
}
