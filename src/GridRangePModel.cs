/*
 * Backs the note-range slider by mirroring GridPModel's range, note list and expert flag, plus the
 * ToneManager tonic, while enabled. It maps slider positions in 0..1 to notes in noteRangeAll and
 * back. Range changes are sent back through GridPModel's setters, which apply the clamping.
 */
using MonsterLove.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridRangePModel : MonoBehaviour {
	
	public PropertyStore<bool> visible = new PropertyStore<bool>(false);

	public PropertyStore<bool> expertMode = new PropertyStore<bool>(false);
	public PropertyStore<List<int>> noteRangeAll = new PropertyStore<List<int>>(new List<int>(60));
	public PropertyStore<Notes> tonic = new PropertyStore<Notes>(Notes.C);
	public PropertyStore<int> rangeMin = new PropertyStore<int>(36);
	public PropertyStore<int> rangeMax = new PropertyStore<int>(96);

	private GridPModel parent;
	private ToneManager toneManager;

	private void Awake()
	{
	}

	private void OnEnable()
	{
		if(toneManager == null)
		{
			toneManager = Main.GetManager<ToneManager>();
		}

		// The parent is looked up again on every enable, and OnDisable unbinds from that same
		// instance.
		parent = Main.GetView<GridPModel>();

		parent.expertMode.Bind(expertMode);
		parent.noteRangeAll.Bind(noteRangeAll);
		parent.noteRangeMin.Bind(rangeMin);
		parent.noteRangeMax.Bind(rangeMax);
		toneManager.tonic.Bind(tonic);
    }

	private void OnDisable()
	{
		parent.expertMode.Unbind(expertMode);
		parent.noteRangeAll.Unbind(noteRangeAll);
		parent.noteRangeMin.Unbind(rangeMin);
		parent.noteRangeMax.Unbind(rangeMax);
		toneManager.tonic.Unbind(tonic);
	}

	public void SetRangeMin(float t)
	{
		parent.SetRangeMin(ValueToMidi(t));
	}

	public void SetRangeMax(float t)
	{
		parent.SetRangeMax(ValueToMidi(t));
	}

	/// <summary>
	/// noteRangeAll must be non-empty, since indexing an empty list throws whatever index LerpIndex
	/// returns.
	/// </summary>
	public int ValueToMidi(float t)
	{
		t = Mathf.Clamp01(t);
		int index = ListUtils.LerpIndex(t, noteRangeAll.Value);

		return noteRangeAll.Value[index];
	}


	/// <summary>
	/// Adds one before dividing, so the last note maps to 1 and the first to 1/count; with 4 notes,
	/// index 0 gives 0.25 and index 3 gives 1.0.
	/// </summary>
	public float MidiTo01(int midi)
	{
		if(noteRangeAll.Value.Count <= 0)
		{
			return 0;
		}

		return (float)(ListUtils.FindNearestIndex(midi, noteRangeAll.Value) + 1) / noteRangeAll.Value.Count;
	}


	public bool IsNoteVisible(int midi)
	{
		return this.parent.IsNoteVisilbe(midi);
    }
}
