/*
 * Keeps one pooled button per track in step with TrackSelectPModel, reusing existing buttons,
 * spawning extras and releasing leftovers. It also marks the button whose track is selected.
 */
using System.Collections.Generic;
using System.Linq;
using Cadence;
using UnityEngine;

public class TrackSelectView : MonoBehaviour
{
	public GameObject prefabTrackButton;
	public AttractorAnchorToUI attractorAnchor;
	private List<CadenceTrackButton> trackBtns = new List<CadenceTrackButton>();
	private TrackSelectPModel viewModel;

	private void Start()
	{
		viewModel = Main.GetView<TrackSelectPModel>();
		viewModel.tracks.Bind(UpdateTrackButtons);
		viewModel.selectedTrack.Bind(UpdateTrackSelection);
		viewModel.visible.Bind(OnVisibleChanged);
	}

	public void UpdateTrackButtons(List<Track> tracks)
	{
		// A null list leaves the current buttons as they are.
		if(tracks == null) return;
		int i = 0;
		for (; i < tracks.Count; i++)
		{
			if (i < trackBtns.Count)
			{
				trackBtns[i].Track = tracks[i];
			}
			else
			{
				CadenceTrackButton cadenceTrackButton = PoolManager.SpawnObject(prefabTrackButton).GetComponent<CadenceTrackButton>();
				cadenceTrackButton.GetComponent<RectTransform>().SetParent(transform, false);
				trackBtns.Add(cadenceTrackButton);
				cadenceTrackButton.TrackTriggered += HandleTrackTriggered;
				cadenceTrackButton.Track = tracks[i];
			}
		}

		if (trackBtns.Count > 1)
		{
			attractorAnchor.target = trackBtns[1].transform;
		}
		else
		{
			attractorAnchor.target = null;
		}

		// After the loop, i equals tracks.Count, and stepping back makes it the last index kept.
		// With 5 buttons and 3 tracks, i becomes 2 and buttons 4 then 3 are released. Walking
		// backwards keeps removals from shifting unvisited indices, and zero tracks releases every
		// button.
		i--;
		for (var j = trackBtns.Count - 1; j > i; j--)
		{
			var trackBtn = trackBtns[j];
			// Unhooking before release stops a pooled button that is reused elsewhere from still
			// calling this view.
			trackBtn.TrackTriggered -= HandleTrackTriggered;
			trackBtns.Remove(trackBtn);
			PoolManager.ReleaseObject(trackBtn.gameObject);
		}
	}

	public void UpdateTrackSelection(Track selectedTrack)
	{
		for (int i = 0; i < trackBtns.Count; i++)
		{
			// A null selection clears every button.
			var selected = selectedTrack != null ? trackBtns[i].Track == selectedTrack : false;
			trackBtns[i].Selected = selected;
		}
	}

	public void OnVisibleChanged(bool visible)
	{
		gameObject.SetActive(visible);
	}

	private void HandleTrackTriggered(Track track)
	{
		viewModel.SelectTrack(track);
	}
}
