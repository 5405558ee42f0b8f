/*
 * Drives the piano-roll grid for whichever track the TrackManager has selected, but only while the
 * grid is visible. When a track is selected it binds the track's meter and grain, restores or
 * computes a visible note range, and switches a small state machine. That state machine picks
 * which ToneManager note list (scale, all notes or percussion) feeds noteRangeAll. noteRangeAll is
 * filtered by noteRangeMin/noteRangeMax into noteRange and the noteLookup row table. The track's
 * timeline rows are mirrored into pooled GridElementPModel children, which are reused by index and
 * released when no longer needed.
 */
using Cadence;
using MonsterLove.Collections;
using MonsterLove.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridPModel : MonoBehaviour
{
	/// <summary>
	/// Each state except Invalid binds OnScaleChanged to one ToneManager list: Default the scale,
	/// Expert all notes, Percussion the percussion notes.
	/// </summary>
	public enum States
	{
		Invalid,
		Default,
		Expert,
		Percussion
	}

	public GameObject gridNodePrefab;

	public ColorPalette colorPalette;

	public ToolbarPModel toolbarPModel;

	public PropertyStore<bool> visible = new PropertyStore<bool>(false);
	public PropertyStore<float> meter = new PropertyStore<float>(4f);
	public PropertyStore<float> grain = new PropertyStore<float>(4f);
	public PropertyStore<int> trackId = new PropertyStore<int>(-1);

	public PropertyList<GridElementPModel> gridElements = new PropertyList<GridElementPModel>();
	/// <summary>
	/// The visible subset of noteRangeAll, inclusive of noteRangeMin and noteRangeMax;
	/// UpdateNoteRange clears and refills this same list instance.
	/// </summary>
	public PropertyStore<List<int>> noteRange = new PropertyStore<List<int>>(new List<int>(60));
	public PropertyStore<List<int>> noteRangeAll = new PropertyStore<List<int>>(new List<int>(0));

	public PropertyStore<bool> expertMode = new PropertyStore<bool>(false);
	public PropertyStore<bool> snapping = new PropertyStore<bool>(true);
	public PropertyStore<int> noteRangeMin = new PropertyStore<int>(36);
	public PropertyStore<int> noteRangeMax = new PropertyStore<int>(96);

	public PropertyStore<Color> chromeColor = new PropertyStore<Color>(Color.cyan);

	private List<Node> invalidNodesCache = new List<Node>(1);
	/// <summary>
	/// Maps each visible midi note to its grid row, rebuilt together with noteRange.
	/// </summary>
	private Dictionary<int, int> noteLookup = new Dictionary<int, int>(127);
	private GraphManager graphManager;
	private DrawManager drawManager;
	private EdgeManager edgeManager;
	private NodeManager nodeManager;
	private ToneManager toneManager;
	private TrackManager trackManager;
	private IslandManager islandManager;

	/// <summary>
	/// The selected track's rows; null when no track is selected, which makes UpdateTimeline
	/// release every grid row.
	/// </summary>
	private List<List<Node>> timeline;
	private Track currentTrack;
	private States state = States.Default;
	/// <summary>
	/// Smallest allowed gap between noteRangeMin and noteRangeMax, kept by both range setters.
	/// </summary>
	const int MIN_OFFSET = 12;

	void Awake()
	{
		PoolManager.WarmPool(gridNodePrefab, 10);
	}

	void Start()
	{
		this.graphManager = Main.GetManager<GraphManager>();
		this.drawManager = Main.GetManager<DrawManager>();
		this.edgeManager = Main.GetManager<EdgeManager>();
		this.nodeManager = Main.GetManager<NodeManager>();
		this.toneManager = Main.GetManager<ToneManager>();
		this.trackManager = Main.GetManager<TrackManager>();
		this.islandManager = Main.GetManager<IslandManager>();
	}

	/// <summary>
	/// Track selection is only followed while visible; hiding unsubscribes but keeps currentTrack
	/// and the current rows.
	/// </summary>
	public void SetVisible(bool isVisible)
	{
		this.visible.Value = isVisible;

		if (this.visible.Value)
		{
			this.trackManager.TrackSelected += OnTrackSelected;

			// Run the handler once now so the grid fills without waiting for the next selection
			// event.
			OnTrackSelected(this.trackManager.GetSelectedTrack());
		}
		else
		{
			this.trackManager.TrackSelected -= OnTrackSelected;
		}
	}

    /// <summary>
    /// Detaches from the previous track, then attaches to the new one and rebuilds range, state and
    /// rows; a null track clears the rows.
    /// </summary>
    private void OnTrackSelected(Track track)
	{
		if(this.currentTrack != null)
		{
			// unsubscribe
			this.currentTrack.meter.Unbind(meter);
			this.currentTrack.grain.Unbind(grain);

			this.currentTrack.TimelineUpdated -= OnTimelineUpdated;

			// Clearing timeline here means a null new track leaves UpdateTimeline nothing to draw.
			this.timeline = null;
		}

		this.currentTrack = track;

		if (this.currentTrack != null)
		{
			// subscribe
			this.currentTrack.meter.Bind(meter);
            this.currentTrack.grain.Bind(grain);

            this.trackId.Value = this.currentTrack.trackID;
			// A track whose range was set before gets it back from its cache; otherwise the range
			// is derived from the notes already placed on the track.
			if (this.currentTrack.gridCache.initialized)
			{
				this.noteRangeMin.Value = this.currentTrack.gridCache.rangeMin;
				this.noteRangeMax.Value = this.currentTrack.gridCache.rangeMax;
				this.expertMode.Value = this.currentTrack.gridCache.expertMode;
            }
			else
			{
				// get note bounds
				int minMidiFound;
				int maxMidiFound;
				FindNoteBounds(this.nodeManager.Nodes, currentTrack.trackID, out minMidiFound, out maxMidiFound);

				// The found lowest and highest notes are passed through GetTonicBelow and
				// GetTonicAbove with the current tonic before being stored as the range.
				int tonicBelow = ToneManager.GetTonicBelow(minMidiFound, toneManager.tonic.Value);
				int tonicAbove = ToneManager.GetTonicAbove(maxMidiFound, toneManager.tonic.Value);

				this.noteRangeMin.Value = tonicBelow;
				this.noteRangeMax.Value = tonicAbove;

				UpdateNoteRange();
			}

			this.timeline = track.timeline;

			this.chromeColor.Value = this.colorPalette.GetTrackColor(this.currentTrack.trackID);

            track.TimelineUpdated += OnTimelineUpdated;

			// Must follow the range setup: entering a state rebinds the note source that fills
			// noteRangeAll.
			UpdateState();

            UpdateTimeline();
        }
		else
		{
			this.trackId.Value = -1;

			UpdateTimeline();
		}
    }

    private void OnTimelineUpdated()
    {
        UpdateTimeline();
    }

    /// <summary>
    /// Only the track is written; the grid's meter store follows it through the binding made in
    /// OnTrackSelected.
    /// </summary>
    public void SetMeter(float meter)
	{
		if(currentTrack != null)
		{
			currentTrack.SetMeter(meter);
		}
	}

	public void SetGrain(float grain)
	{
		if(currentTrack != null)
		{
			currentTrack.SetGrain(grain);
		}
	}


	/// <summary>
	/// Clamps the request into noteRangeAll, pushes the max up to keep MIN_OFFSET and caps it at
	/// TonicMax, then pulls the min back down if the cap broke the gap. Example with notes 36..96
	/// and max 96: a request of 90 gives max 102; if TonicMax were 96, max becomes 96 and min
	/// becomes 84.
	/// </summary>
	public void SetRangeMin(int rangeMin)
	{
		List<int> all = this.noteRangeAll.Value;
		if (all.Count < 1)
		{
			return;
		}

		int lastMidi = all[all.Count - 1];
		int lowerMidi = Mathf.Clamp(rangeMin, all[0], lastMidi);
		int higherMidi = this.noteRangeMax.Value;

		higherMidi = Mathf.Max(lowerMidi + MIN_OFFSET, higherMidi);
		higherMidi = Mathf.Min(higherMidi, toneManager.TonicMax);

		lowerMidi = Mathf.Min(higherMidi - MIN_OFFSET, lowerMidi);

		// Compared before writing so the note range and cache are only rebuilt when something
		// actually moved.
		bool changed = this.noteRangeMin.Value != lowerMidi || this.noteRangeMax.Value != higherMidi;

		this.noteRangeMax.Value = higherMidi;
		this.noteRangeMin.Value = lowerMidi;

		if(changed)
		{
			UpdateNoteRange();


			// Saving into the track's cache and marking it initialized makes OnTrackSelected
			// restore this range next time instead of recomputing it.
			if (currentTrack != null)
			{
				currentTrack.gridCache.rangeMin = this.noteRangeMin;
				currentTrack.gridCache.rangeMax = this.noteRangeMax;
				currentTrack.gridCache.expertMode = this.expertMode.Value;
				currentTrack.gridCache.initialized = true;
			}
		}
	}


	/// <summary>
	/// Mirror of SetRangeMin: the max is clamped into noteRangeAll, the min is pushed down to keep
	/// MIN_OFFSET and raised to at least TonicMin, then the max is pushed up again if needed.
	/// </summary>
	public void SetRangeMax(int rangeMax)
	{
		List<int> all = this.noteRangeAll.Value;
		if (all.Count < 1)
		{
			return;
		}

		int lastMidi = all[all.Count - 1];
		int higherMidi = Mathf.Clamp(rangeMax, all[0], lastMidi);
		int lowerMidi = this.noteRangeMin.Value;

		lowerMidi = Mathf.Min(higherMidi - MIN_OFFSET, lowerMidi);
		lowerMidi = Mathf.Max(lowerMidi, toneManager.TonicMin);

		higherMidi = Mathf.Max(lowerMidi + MIN_OFFSET, higherMidi);

		bool changed = this.noteRangeMin.Value != lowerMidi || this.noteRangeMax.Value != higherMidi;
		
		this.noteRangeMin.Value = lowerMidi;
		this.noteRangeMax.Value = higherMidi;

		if (changed)
		{
			UpdateNoteRange();

			if (currentTrack != null)
			{
				currentTrack.gridCache.rangeMin = this.noteRangeMin;
				currentTrack.gridCache.rangeMax = this.noteRangeMax;
				currentTrack.gridCache.expertMode = this.expertMode.Value;
				currentTrack.gridCache.initialized = true;
			}
		}
	}


	/// <summary>
	/// Shared handler for whichever note list the current state has bound.
	/// </summary>
	private void OnScaleChanged(List<int> scaleMidi)
	{
		this.noteRangeAll.Value = scaleMidi;

		UpdateNoteRange();
	}


	/// <summary>
	/// Expert mode wins over percussion; a percussion track only gets its own state when expert
	/// mode is off.
	/// </summary>
	private void UpdateState()
	{
		if (expertMode.Value)
		{
			ChangeState(States.Expert);
		}
		else
		{
			if(currentTrack != null && currentTrack.IsPercussion)
			{
				ChangeState(States.Percussion);
			}
			else
			{
				ChangeState(States.Default);
			}
		}
	}

	#region States
	private void Default_Enter()
	{
		this.toneManager.scaleMidi.Bind(OnScaleChanged);
	}

	private void Default_Exit()
	{
		this.toneManager.scaleMidi.Unbind(OnScaleChanged);
	}

	private void Expert_Enter()
	{
		this.toneManager.allNotes.Bind(OnScaleChanged);
		this.toneManager.scaleMidi.Bind(Expert_OnScaleChanged);
	}

	/// <summary>
	/// In Expert mode noteRangeAll already holds all notes, so a scale change only recomputes the
	/// visible range.
	/// </summary>
	private void Expert_OnScaleChanged(List<int> scaleMidi)
	{
		UpdateNoteRange();
	}

	private void Expert_Exit()
	{
		this.toneManager.allNotes.Unbind(OnScaleChanged);
		this.toneManager.scaleMidi.Unbind(Expert_OnScaleChanged);
	}

	private void Percussion_Enter()
	{
		this.toneManager.percNotes.Bind(OnScaleChanged);
	}

	private void Percussion_Exit()
	{
		this.toneManager.percNotes.Unbind(OnScaleChanged);
	}
    #endregion

    /// <summary>
    /// Filters noteRangeAll to the current bounds and numbers rows from the top. Example: visible
    /// notes 60, 62, 64 give 64→0, 62→1, 60→2, so higher notes get lower row indices.
    /// </summary>
    private void UpdateNoteRange()
	{
		int rangeMin = this.noteRangeMin.Value;
		int rangeMax = this.noteRangeMax.Value;

		List<int> range = this.noteRange.Value;
		range.Clear();
		this.noteLookup.Clear();

		List<int> all = this.noteRangeAll.Value;
		for (int i = 0; i < all.Count; i++)
		{
			int midi = all[i];
			if (midi < rangeMin || midi > rangeMax)
			{
				continue;
			}

			range.Add(midi);
		}

		for(int i = 0; i < range.Count; i++)
		{
			int midi = range[i];
			// Dictionary.Add throws on a repeated key, so noteRangeAll must not contain the same
			// note twice within the range.
			noteLookup.Add(midi, range.Count - 1 - i);
		}

		this.noteRange.Value = range;
	}

    /// <summary>
    /// Row i of the timeline always goes to grid element i; missing elements are spawned from the
    /// pool and surplus ones are released.
    /// </summary>
    private void UpdateTimeline()
	{
		if(this.timeline == null)
		{
			ClearNodes();
			return;
		}

		int i = 0;
		int lastRowIndex;
		for(int rowIndex = 0; rowIndex < this.timeline.Count; rowIndex++)
		{
			List<Node> rowNodes = this.timeline[rowIndex];

			if(i >= this.gridElements.Count)
			{
				GameObject child = PoolManager.SpawnObject(this.gridNodePrefab);
				
				GridElementPModel model = child.GetComponent<GridElementPModel>();
				this.gridElements.Add(model);
			}

			this.gridElements[i].SetNodes(rowNodes);

			i++;
		}

		// Example: 5 elements and 3 rows give lastRowIndex 2, so elements 4 and 3 are released; an
		// empty timeline gives -1 and releases all.
		lastRowIndex = i - 1;

		// dealwith any remaining rows being currently used
		for (int j = this.gridElements.Count - 1; j > lastRowIndex; j--)
		{
			GridElementPModel model = this.gridElements[j];

			ClearItem(model);
		}
    }


	/// <summary>
	/// Both bounds are inclusive.
	/// </summary>
	public bool IsNoteVisilbe(int midi)
	{
		return midi >= noteRangeMin.Value && midi <= noteRangeMax.Value;
	}

	private void ClearNodes()
	{
		// Walks backwards because ClearItem removes from gridElements, which would shift later
		// indices.
		for (int i = this.gridElements.Count - 1; i > -1; i--)
		{
			GridElementPModel item = this.gridElements[i];

			ClearItem(item);
		}
	}


	private void ClearItem(GridElementPModel item)
	{
		this.gridElements.Remove(item);

		PoolManager.ReleaseObject(item.gameObject);
    }

	public void ToggleExpertMode()
	{
		SetExpertMode(!this.expertMode.Value);
	}

	private void SetExpertMode(bool value)
	{
		this.expertMode.Value = value;

		UpdateState();
    }

	/// <summary>
	/// Returns -1 for notes outside the visible range or not in noteRangeAll.
	/// </summary>
	public int NoteToYIndex(int midi)
	{
		if(this.noteLookup.ContainsKey(midi))
		{
			return this.noteLookup[midi];
		}

		return -1;
	}

	/// <summary>
	/// Always runs the old state's exit and the new state's enter, even when both are the same, so
	/// a repeated call rebinds the note source.
	/// </summary>
	private void ChangeState(States newState)
	{
		switch (this.state)
		{
			case States.Default: Default_Exit(); break;
			case States.Expert: Expert_Exit(); break;
			case States.Percussion: Percussion_Exit(); break;
		}
		this.state = newState;
		switch (this.state)
		{
			case States.Default: Default_Enter(); break;
			case States.Expert: Expert_Enter(); break;
			case States.Percussion: Percussion_Enter(); break;
		}
	}

	/// <summary>
	/// The starting values 120 and 24 are overwritten by any found note's extremes. Example: notes
	/// 48 and 72 give 48 and 72. With no notes on the track, both bounds fall back to 60.
	/// </summary>
	public void FindNoteBounds(List<Node> nodes, int trackID, out int minNote, out int maxNote)
	{
		minNote = 120;
		maxNote = 24;
		bool foundNotes = false;
		for(int i = 0; i < nodes.Count; i++)
		{
			Node node = nodes[i];
			if(node.TrackID == trackID)
			{
				for(int j = 0; j < node.notes.Count; j++)
				{
					int midi = node.notes[j].midi;
					minNote = Mathf.Min(minNote, midi);
					maxNote = Mathf.Max(maxNote, midi);

					foundNotes = true;
				}
			}
		}

        if (!foundNotes)
		{
			minNote = 60;
			maxNote = 60;
		}
	}

	/// <summary>
	/// An id with no track opens the mixer on that channel instead of selecting anything.
	/// </summary>
	public void SetTrack(int trackId)
	{
		Track track = trackManager.FindTrackByID(trackId);
		
		if (track != null)
		{
			trackManager.SelectTrack(track);
		}
		else
		{
			ShowMixerPanel(trackId);
		}
	}

	public void ShowMixerPanel(int trackId)
	{
		toolbarPModel.ShowMixerWithChannel(trackId);
	}

	public bool TrackExists(int trackId)
	{
		Track track = trackManager.FindTrackByID(trackId);
		return track != null;
	}
}
