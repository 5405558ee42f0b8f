// Stand-in for AudioHelm's HelmPatch (a Helm synth patch read from a .helm file): LoadPatchData reads the file's JSON and
// keeps its name and numeric settings for HelmController.LoadPatch.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace AudioHelm
{
	public class HelmPatch : MonoBehaviour
	{
		internal string patchName = "";
		internal Dictionary<string, float> settings = new Dictionary<string, float>();

		/// <summary>Throws like the plug-in when the file is missing; a file that isn't JSON gives a patch with no settings.</summary>
		public void LoadPatchData(string path)
		{
			string text = File.ReadAllText(path);
			patchName = Path.GetFileNameWithoutExtension(path);
			settings = new Dictionary<string, float>();
			JObject json;
			try { json = JObject.Parse(text); }
			catch(Newtonsoft.Json.JsonException)
			{
				Debug.LogWarning("[helm] patch " + path + " is not JSON; no settings read");
				return;
			}
			var values = json["settings"] as JObject;
			if(values == null) return;
			foreach(var p in values.Properties())
			{
				if(p.Value.Type == JTokenType.Float || p.Value.Type == JTokenType.Integer)
					settings[p.Name] = p.Value.Value<float>();
			}
		}
	}
}
