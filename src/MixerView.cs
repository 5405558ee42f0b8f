/*
 * Hosts the mixer panel: it gathers every channel view and add-instrument button beneath it,
 * forwards add, reassign and close actions to view models, and follows the mixer model's
 * visibility, mode and selected channel. When the track list changes, every channel is reset and
 * each track goes to the channel whose index equals its track ID.
 */
using System.Collections.Generic;
using Cadence;
using UnityEngine;
using UnityEngine.UI;

public class MixerView : MonoBehaviour
{
	public TrackDefinitionCollection trackDefinitionCollection;
	public RectTransform channelsContainer;
	public GameObject addNew;
	public ButtonTrigger closeButton;
	public ButtonTrigger reassignButton;
	public PointerTrigger overlay;
	public Image divider;

	List<MixerChannelView> channelViews = new List<MixerChannelView>();
	List<MixerAddInstrBtn> addInstrBtns = new List<MixerAddInstrBtn>();

	MixerPModel viewModel;
	ToolbarPModel toolbarPModel;

	void Awake()
	{
		GetComponentsInChildren(true, channelViews);
		GetComponentsInChildren(true, addInstrBtns);
		
		viewModel = Main.GetView<MixerPModel>();
		toolbarPModel = Main.GetView<ToolbarPModel>();
		
		for (int i = 0; i < addInstrBtns.Count; i++)
		{
			addInstrBtns[i].Triggered += OnAddTrackButtonTriggered;
		}

		reassignButton.Triggered += OnReassignTriggered;
		closeButton.Triggered += OnCloseTriggered;
		overlay.Triggered += OnCloseTriggered;
		
		viewModel.visilbe.Bind(OnVisibleChagned);
		viewModel.mode.Bind(OnModeChanged);
		viewModel.channelSelected.Bind(OnChannelSelected);

	}

	void OnAddTrackButtonTriggered(EnsembleManager.ModuleTypes module)
	{
		viewModel.SetInstrument(module);
	}

	void OnChannelSelected(int channelId)
	{
		// The divider takes the tile color of the selected channel's track definition.
		divider.color = trackDefinitionCollection.GetTrackDefinition(channelId).tileColor;
	}

	void OnModeChanged(MixerPModel.Modes mode)
	{
		// The add-new panel is shown only in AddNew mode.
		addNew.SetActive(mode == MixerPModel.Modes.AddNew);
	}

	void Start()
	{
		viewModel.tracks.Bind(OnTracksChanged);
	}

	protected void OnVisibleChagned(bool isVisible)
	{
		gameObject.SetActive(isVisible);

	}
	
	protected void OnTracksChanged(List<Track> tracks)
	{
		if (tracks == null)return;
		
		// Clearing every channel first leaves channels absent from the new list empty instead of
		// holding an old track.
		for (int i = 0; i < channelViews.Count; i++)
		{
			channelViews[i].viewModel.Init(null);
		}
		for (int i = 0; i < tracks.Count; i++)
		{
			var track = tracks[i];
			// Track IDs index channelViews directly, so an ID outside 0 to channelViews.Count - 1
			// is logged and skipped.
			if(track.trackID < 0 || track.trackID >= channelViews.Count)
			{
				Debug.LogError($"Trying to add out of range track with track ID {track.trackID}");
			}
			else
			{
				channelViews[track.trackID].viewModel.Init(track);
			}
		}
	}

	void OnReassignTriggered()
	{
		viewModel.ReassignInstrument();
	}

	void OnCloseTriggered()
	{
		// Closing sets the toolbar selection to Nil rather than changing the mixer model directly.
		toolbarPModel.SetSelection(ToolbarPModel.ToolbarStates.Nil);
	}


}
