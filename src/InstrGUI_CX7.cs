/*
 * Draws an IMGUI editor for the selected track's CX7Map. Each value gets a label and a text field,
 * laid out in columns of 18 entries placed 170 pixels apart. Typed text is cut down to digits,
 * dots and minus signs and is stored only if it parses as a float. Any GUI change then calls
 * mapping.Dispatch.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

/** Maps a CX7 into the Note/Etc/... editing tabs */

public class InstrGUI_CX7 : MonoBehaviour
{
		TrackManager trackManager;

		private void Start()
		{
				trackManager = Main.GetManager<TrackManager>();
		}

		// Draw method to render GUI contents
		public void Draw()
		{
				CX7Map mapping = null;
				// Any exception while reaching the mapping leaves it null, as does a mapping of
				// another type, and then nothing is drawn.
				try
				{
						mapping = trackManager.GetSelectedTrack().Instrument.Mapping as CX7Map;
				}
				catch (Exception) {}

				if(mapping == null) return;

				string lastValue = string.Empty;

				int newColumn = 0;
				int maxEntries = 18;
				for (int i = 0; i < mapping.ValuesList.Count; i++)
				{
						if(newColumn == 0)
						{
								// Entry 18 opens column 1 at x = 190, and entry 36 opens column 2
								// at x = 360.
								int column = i / maxEntries;
								GUILayout.BeginArea(new Rect(20 + column * 170, 20, 150, Screen.height));
						}

						GUILayout.BeginHorizontal();
						GUILayout.Label(mapping.ValuesList[i].name);
						lastValue = GUILayout.TextField(mapping.ValuesList[i].Value.ToString());
						// Text that still fails to parse, such as "-" or "1.2.3", leaves the
						// stored value unchanged.
						lastValue = Regex.Replace(lastValue, "[^0-9.-]", "" );
						float parsedValue;
						if (float.TryParse(lastValue, out parsedValue))
								mapping.ValuesList[i].Value = parsedValue;
						GUILayout.EndHorizontal();

						newColumn++;
						if(newColumn >= maxEntries)
						{
								newColumn = 0;
								GUILayout.EndArea();
						}
				}

				// Closes the last area when the count isn't a multiple of 18; e.g. 20 entries
				// leave a column of 2 still open.
				if(newColumn != 0)
						GUILayout.EndArea();

				if (GUI.changed)
						mapping.Dispatch();
		}
}
