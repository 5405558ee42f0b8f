// Stand-in for I2 Localization's LocalizationManager (plug-in I2.Loc): the current language and term look-ups, from Data/Localization.csv under the streaming assets.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public delegate void OnLocalizeCallback();

		/// <summary>Raised after the language changes and every Localize has been updated.</summary>
		public static event OnLocalizeCallback OnLocalizeEvent;

		static List<LanguageSourceData> sources;
		static string currentLanguageCode;
		static readonly List<Localize> localizeTargets = new List<Localize>();

		/// <summary>The language sources; the data file is loaded on first use.</summary>
		public static List<LanguageSourceData> Sources
		{
			get
			{
				InitializeIfNeeded();
				return sources;
			}
		}

		/// <summary>
		/// Code of the language in use (the data file's first language at start). Setting a code
		/// that a source has switches language, updates every Localize and raises OnLocalizeEvent;
		/// an unknown code is ignored.
		/// </summary>
		public static string CurrentLanguageCode
		{
			get
			{
				InitializeIfNeeded();
				return currentLanguageCode;
			}
			set
			{
				InitializeIfNeeded();
				if (string.Equals(currentLanguageCode, value, StringComparison.OrdinalIgnoreCase)) return;
				string code = FindLanguageCode(value);
				if (code == null) return;
				currentLanguageCode = code;
				LocalizeAll();
			}
		}

		/// <summary>Translation of the term into the current language, or null when there is no such term.</summary>
		public static string GetTranslation(string Term, bool FixForRTL = true)
		{
			InitializeIfNeeded();
			if (string.IsNullOrEmpty(Term)) return null;
			foreach (var source in sources)
			{
				var data = source.GetTermData(Term);
				if (data == null) continue;
				int idx = source.GetLanguageIndexFromCode(currentLanguageCode);
				string text = data.GetTranslation(idx);
				if (!string.IsNullOrEmpty(text)) return text;
				// A missing translation falls back to the first language that has one.
				foreach (var other in data.Languages)
				{
					if (!string.IsNullOrEmpty(other)) return other;
				}
				return null;
			}
			return null;
		}

		public static string GetTermTranslation(string Term, bool FixForRTL = true)
		{
			return GetTranslation(Term, FixForRTL);
		}

		public static TermData GetTermData(string term)
		{
			InitializeIfNeeded();
			foreach (var source in sources)
			{
				var data = source.GetTermData(term);
				if (data != null) return data;
			}
			return null;
		}

		internal static void Register(Localize localize)
		{
			if (!localizeTargets.Contains(localize)) localizeTargets.Add(localize);
		}

		internal static void Unregister(Localize localize)
		{
			localizeTargets.Remove(localize);
		}

		static void LocalizeAll()
		{
			foreach (var target in localizeTargets.ToArray())
			{
				if (target != null) target.OnLocalize(true);
			}
			if (OnLocalizeEvent != null) OnLocalizeEvent();
		}

		static string FindLanguageCode(string code)
		{
			if (string.IsNullOrEmpty(code)) return null;
			foreach (var source in sources)
			{
				int idx = source.GetLanguageIndexFromCode(code, false);
				if (idx >= 0) return source.mLanguages[idx].Code;
			}
			return null;
		}

		static void InitializeIfNeeded()
		{
			if (sources != null) return;
			sources = new List<LanguageSourceData>();
			var source = new LanguageSourceData();
			string path = Path.Combine(Application.streamingAssetsPath, "Data", "Localization.csv");
			if (File.Exists(path))
			{
				source.ImportCSV(File.ReadAllText(path));
			}
			else
			{
				Debug.LogError("I2 Localization: no language data at " + path);
			}
			sources.Add(source);
			currentLanguageCode = source.mLanguages.Count > 0 ? source.mLanguages[0].Code : string.Empty;
		}
	}
}
