// Stand-in for I2 Localization's LanguageSourceData, LanguageData and TermData (plug-in I2.Loc): a language source read from a CSV data file.
using System;
using System.Collections.Generic;
using System.Text;

namespace I2.Loc
{
	[Serializable]
	public class LanguageData
	{
		public string Name;
		public string Code;
	}

	/// <summary>One term with its translations, one per language of its source, by language index.</summary>
	[Serializable]
	public class TermData
	{
		public string Term;
		public string[] Languages = new string[0];

		/// <summary>The translation at a language index, or null when the index is out of range.</summary>
		public string GetTranslation(int idx)
		{
			if (idx < 0 || idx >= Languages.Length) return null;
			return Languages[idx];
		}
	}

	/// <summary>Languages and terms of one source.</summary>
	[Serializable]
	public class LanguageSourceData
	{
		public List<LanguageData> mLanguages = new List<LanguageData>();
		public List<TermData> mTerms = new List<TermData>();

		readonly Dictionary<string, TermData> termsByKey = new Dictionary<string, TermData>(StringComparer.Ordinal);

		/// <summary>Index of the language with this code; with exactMatch off, "fr-CA" also finds "fr".</summary>
		public int GetLanguageIndexFromCode(string Code, bool exactMatch = true)
		{
			if (string.IsNullOrEmpty(Code)) return -1;
			for (int i = 0; i < mLanguages.Count; i++)
			{
				if (string.Equals(mLanguages[i].Code, Code, StringComparison.OrdinalIgnoreCase)) return i;
			}
			if (!exactMatch)
			{
				string baseCode = BaseCode(Code);
				for (int i = 0; i < mLanguages.Count; i++)
				{
					if (string.Equals(BaseCode(mLanguages[i].Code), baseCode, StringComparison.OrdinalIgnoreCase)) return i;
				}
			}
			return -1;
		}

		public TermData GetTermData(string term)
		{
			if (string.IsNullOrEmpty(term)) return null;
			TermData data;
			return termsByKey.TryGetValue(term, out data) ? data : null;
		}

		static string BaseCode(string code)
		{
			if (code == null) return string.Empty;
			int dash = code.IndexOfAny(new[] { '-', '_' });
			return dash < 0 ? code : code.Substring(0, dash);
		}

		/// <summary>
		/// Reads CSV text whose first row is "Key" followed by one language code per column and each
		/// following row is a term with its translations. Quoted fields may hold commas, doubled
		/// quotes and line breaks.
		/// </summary>
		internal void ImportCSV(string csv)
		{
			mLanguages.Clear();
			mTerms.Clear();
			termsByKey.Clear();
			var rows = ParseCSV(csv);
			if (rows.Count == 0) return;
			var header = rows[0];
			for (int c = 1; c < header.Count; c++)
			{
				string code = header[c].Trim();
				mLanguages.Add(new LanguageData { Name = code, Code = code });
			}
			for (int r = 1; r < rows.Count; r++)
			{
				var row = rows[r];
				if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
				var term = new TermData { Term = row[0], Languages = new string[mLanguages.Count] };
				for (int l = 0; l < mLanguages.Count; l++)
				{
					term.Languages[l] = l + 1 < row.Count ? row[l + 1] : string.Empty;
				}
				mTerms.Add(term);
				termsByKey[term.Term] = term;
			}
		}

		static List<List<string>> ParseCSV(string text)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var field = new StringBuilder();
			bool inQuotes = false;
			bool rowHasData = false;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (inQuotes)
				{
					if (ch == '"')
					{
						if (i + 1 < text.Length && text[i + 1] == '"')
						{
							field.Append('"');
							i++;
						}
						else
						{
							inQuotes = false;
						}
					}
					else
					{
						field.Append(ch);
					}
					continue;
				}
				switch (ch)
				{
					case '"':
						inQuotes = true;
						rowHasData = true;
						break;
					case ',':
						row.Add(field.ToString());
						field.Clear();
						rowHasData = true;
						break;
					case '\r':
						break;
					case '\n':
						if (rowHasData || field.Length > 0)
						{
							row.Add(field.ToString());
							rows.Add(row);
						}
						row = new List<string>();
						field.Clear();
						rowHasData = false;
						break;
					default:
						field.Append(ch);
						rowHasData = true;
						break;
				}
			}
			if (rowHasData || field.Length > 0)
			{
				row.Add(field.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}
