/*
 * Draws an IMGUI panel for the ensemble's FX delay mapping. A Sync toggle switches between two
 * modes: picking a note length and a note type from two grids, or setting a free time on a 0 to
 * 1500 slider. Below that comes one slider per entry in ValueList, each ranged by its own mapping
 * range. The mapping is fetched on the first Draw where the ensemble's FXDelay exists and is
 * cached from then on. Any GUI change triggers Dispatch.
 */
using System;

using UnityEngine;

/** Maps FXDelayerManager into the FX editing tab */
class InstrGUI_FXDelay : MonoBehaviour
{
		FXDelayMap mapping = null;

		/// <summary>
		/// Grid index i picks noteVals[i], which noteValNames shows as its label.
		/// </summary>
		int[] noteVals = new int[] { 1,2,4,8,16,32 };
		int[] noteTypeVals = new int[] { 0,1,2,3 };
		/// <summary>
		/// Label i stands for the dotkey value noteTypeVals[i].
		/// </summary>
		string[] noteTypes = new string[] { "_",".","T","T2" };
		float feedback = 0.4f;

		string[] noteValNames;
		int selectedNote;
		int selectedNoteType;

		public void Start()
		{
				EnsembleManager ensembleManager = Main.GetManager<EnsembleManager>();
				// Produces the labels "1", "2", "4", "8", "16", "32" for the note grid.
				noteValNames = Array.ConvertAll<int, string>(noteVals,
						delegate(int n){ return n.ToString(); } );

		}

		public void Draw()
		{
				if(mapping == null)
				{
						// init
						EnsembleManager ensembleManager = Main.GetManager<EnsembleManager>();
						if(ensembleManager.FXDelay == null)
								return;

						mapping = (FXDelayMap)ensembleManager.FXDelay.Mapping;
				}

				GUILayout.BeginArea(new Rect(20,20, 400, 400));

				// Time & Note

				GUILayout.BeginHorizontal();
				mapping.timeValue.sync = GUILayout.Toggle(mapping.timeValue.sync, "Sync", GUILayout.MaxWidth(75));

				if(mapping.timeValue.sync)
				{
						// The grid selections are rebuilt from the mapping every frame, so the
						// mapping itself holds the choice and these fields only carry it through
						// one Draw.
						selectedNote = Array.IndexOf(noteVals, mapping.timeValue.note);
						selectedNoteType = Array.IndexOf(noteTypeVals, mapping.timeValue.dotkey);

						selectedNote = GUILayout.SelectionGrid(selectedNote, noteValNames, noteValNames.Length);

						selectedNoteType = GUILayout.SelectionGrid(selectedNoteType, noteTypes, noteTypes.Length);

						mapping.timeValue.note = noteVals[selectedNote];
						mapping.timeValue.dotkey = noteTypeVals[selectedNoteType];
				}
				else
				{
						mapping.timeValue.Time = GUILayout.HorizontalSlider(mapping.timeValue.Time, 0f, 1500f);
						GUILayout.TextField(mapping.timeValue.Time.ToString(), GUILayout.MaxWidth(50));
				}

				GUILayout.EndHorizontal();

				// Feedback
				for (int i = 0; i < mapping.ValueList.Count; i++)
				{
						mapping.ValueList[i].Value = GUILayout.HorizontalSlider(
								mapping.ValueList[i].Value, 0f, mapping.ValueList[i].mapping.range);
				}

				if(GUI.changed)
				{
						mapping.Dispatch();
				}

				GUILayout.EndArea();
		}
}
