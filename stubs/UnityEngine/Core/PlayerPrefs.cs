// Stand-in for UnityEngine.PlayerPrefs (engine): a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if(values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, object>();
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && (v is long || v is int) ? System.Convert.ToInt32(v) : defaultValue; }
		/// <summary>
		/// Every SetInt writes the whole file at once, whereas Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}
}
