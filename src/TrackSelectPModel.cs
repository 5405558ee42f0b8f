/*
 * Mirrors the track manager's list and selection as observable properties for the track picker,
 * and forwards the user's choice back to the manager.
 */
using System.Collections.Generic;
using Cadence;
using MonsterLove.Data;
using UnityEngine;

public class TrackSelectPModel : MonoBehaviour
{
	public PropertyStore<List<Track>> tracks = new PropertyStore<List<Track>>();
	public PropertyStore<Track> selectedTrack = new PropertyStore<Track>();
	public PropertyStore<bool> visible = new PropertyStore<bool>(true);
	private TrackManager trackManager;

	private void Awake()
	{
		trackManager = Main.GetManager<TrackManager>();
		trackManager.TrackSelected += OnTrackSelected;
		trackManager.TrackAdded += OnTracksChanged;
		trackManager.TrackDeleted += OnTrackDeleted;
		tracks.Value = trackManager.Tracks;
	}

	private void OnTrackSelected(Track track)
	{
		selectedTrack.Value = track;
	}

	private void OnTracksChanged(Track track)
	{
		tracks.Value = trackManager.Tracks;
		// The picker shows only with more than one track; until a track is added or deleted, it
		// keeps its initial true value.
		visible.Value = trackManager.Tracks.Count > 1;
	}

	private void OnTrackDeleted(Track track, bool onTeardown)
	{
		// Deletions flagged as teardown leave the list and visibility untouched.
		if (!onTeardown)
		{
			OnTracksChanged(null);
		}
	}

	public void SelectTrack(Track track)
	{
		trackManager.SelectTrack(track);
	}
}
