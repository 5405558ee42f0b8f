// Stand-in for TextMeshPro's TMP_Text, TextMeshProUGUI and TextMeshPro (TMPro package): the text, its font size and wrapping, and a simple fixed-advance layout that fills textInfo (characters, words, links) and the preferred sizes; no mesh.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Layout model: every character advances half the font size, lines are 1.2 font sizes high,
	/// text starts at the rect's top-left corner and wraps at word breaks when word wrapping is on.
	/// Rich-text tags take no room; &lt;link&gt; tags are recorded in textInfo.linkInfo.
	/// </summary>
	public abstract class TMP_Text : MaskableGraphic, ILayoutElement
	{
		internal const float AdvancePerPoint = 0.5f;
		internal const float LineHeightPerPoint = 1.2f;

		string m_Text = "";
		float m_FontSize = 36f;
		float m_FontSizeBase = 36f;
		float m_FontSizeMin = 18f;
		float m_FontSizeMax = 72f;
		bool m_AutoSize;
		bool m_WordWrapping = true;
		bool m_Dirty = true;
		TMP_TextInfo m_TextInfo;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if(m_Text == value) return;
				m_Text = value;
				m_Dirty = true;
			}
		}

		/// <summary>The size in points; with auto sizing, the size the last layout chose.</summary>
		public float fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; m_FontSizeBase = value; m_Dirty = true; }
		}

		public float fontSizeMax { get { return m_FontSizeMax; } set { m_FontSizeMax = value; m_Dirty = true; } }
		public bool enableWordWrapping { get { return m_WordWrapping; } set { m_WordWrapping = value; m_Dirty = true; } }

		/// <summary>The layout of the current text; rebuilt when the text or its settings changed.</summary>
		public TMP_TextInfo textInfo
		{
			get
			{
				if(m_TextInfo == null || m_Dirty) Rebuild();
				return m_TextInfo;
			}
		}

		// SetText

		public void SetText(string sourceText) { text = sourceText; }

		// Layout

		public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { Rebuild(); }

		public virtual void CalculateLayoutInputHorizontal() { if(m_Dirty) Rebuild(); }
		public virtual void CalculateLayoutInputVertical() { if(m_Dirty) Rebuild(); }

		float RectWidth { get { var rt = rectTransform; return rt != null ? rt.rect.width : 0f; } }
		float RectHeight { get { var rt = rectTransform; return rt != null ? rt.rect.height : 0f; } }

		/// <summary>Width of the longest line without wrapping.</summary>
		public float preferredWidth { get { return Measure(m_Text, float.PositiveInfinity, m_FontSize).x; } }

		/// <summary>Height of the text wrapped at the current width.</summary>
		public float preferredHeight { get { return Measure(m_Text, m_WordWrapping ? RectWidth : float.PositiveInfinity, m_FontSize).y; } }

		public float minWidth { get { return 0f; } }
		public float minHeight { get { return 0f; } }

		public Vector2 GetPreferredValues() { return new Vector2(preferredWidth, preferredHeight); }

		Vector2 Measure(string source, float wrapWidth, float size)
		{
			var chars = new List<TMP_CharacterInfo>();
			var links = new List<TMP_LinkInfo>();
			Parse(source ?? "", chars, links);
			int lines = Lay(chars, wrapWidth, size, out float widest);
			return new Vector2(widest, chars.Count == 0 ? 0f : lines * size * LineHeightPerPoint);
		}

		void Rebuild()
		{
			m_Dirty = false;
			if(m_TextInfo == null) m_TextInfo = new TMP_TextInfo(this);
			var chars = new List<TMP_CharacterInfo>();
			var links = new List<TMP_LinkInfo>();
			Parse(m_Text, chars, links);

			float width = m_WordWrapping ? RectWidth : float.PositiveInfinity;
			if(width <= 0f) width = float.PositiveInfinity;
			float size = m_FontSizeBase;
			if(m_AutoSize)
			{
				// The largest whole size between min and max that fits the rect (the minimum if none does).
				size = m_FontSizeMin;
				float height = RectHeight;
				for(float s = Mathf.Floor(m_FontSizeMax); s >= m_FontSizeMin; s -= 1f)
				{
					int n = Lay(chars, width, s, out float widest);
					bool fitsWidth = m_WordWrapping || RectWidth <= 0f || widest <= RectWidth;
					bool fitsHeight = height <= 0f || n * s * LineHeightPerPoint <= height;
					if(fitsWidth && fitsHeight) { size = s; break; }
				}
			}
			m_FontSize = size;
			int lineCount = Lay(chars, width, size, out _);

			var words = new List<TMP_WordInfo>();
			int start = -1;
			for(int i = 0; i <= chars.Count; i++)
			{
				bool inWord = i < chars.Count && IsWordChar(chars, i);
				if(inWord && start < 0) start = i;
				if(!inWord && start >= 0)
				{
					words.Add(new TMP_WordInfo { textComponent = this, firstCharacterIndex = start, lastCharacterIndex = i - 1, characterCount = i - start });
					start = -1;
				}
			}

			var info = m_TextInfo;
			info.characterInfo = chars.ToArray();
			info.characterCount = chars.Count;
			info.wordInfo = words.ToArray();
			info.wordCount = words.Count;
			for(int i = 0; i < links.Count; i++)
			{
				var l = links[i];
				l.textComponent = this;
				links[i] = l;
			}
			info.linkInfo = links.ToArray();
			info.linkCount = links.Count;
			info.lineCount = chars.Count == 0 ? 0 : lineCount;
		}

		static bool IsWordChar(List<TMP_CharacterInfo> chars, int i)
		{
			char c = chars[i].character;
			if(char.IsLetterOrDigit(c)) return true;
			// An apostrophe or hyphen between letters stays inside the word.
			if((c == '\'' || c == '-') && i > 0 && i + 1 < chars.Count) return char.IsLetterOrDigit(chars[i - 1].character) && char.IsLetterOrDigit(chars[i + 1].character);
			return false;
		}

		static readonly Regex Tag = new Regex(@"^<(/?)([a-zA-Z]+|#[0-9a-fA-F]{3,8})(?:=(""[^""]*""|[^>]*))?[^<>]*>");

		// Visible characters (tags removed, <br> as a line break) with their source index, and the links around them.
		static void Parse(string source, List<TMP_CharacterInfo> chars, List<TMP_LinkInfo> links)
		{
			int openLink = -1;
			for(int i = 0; i < source.Length; )
			{
				if(source[i] == '<')
				{
					var m = Tag.Match(source.Substring(i));
					if(m.Success)
					{
						bool closing = m.Groups[1].Value == "/";
						string name = m.Groups[2].Value.ToLowerInvariant();
						if(name == "br" && !closing)
						{
							chars.Add(new TMP_CharacterInfo { character = '\n', index = i, stringLength = m.Length, isVisible = false });
						}
						else if(name == "link" && !closing)
						{
							string id = m.Groups[3].Success ? m.Groups[3].Value.Trim('"') : "";
							int idStart = m.Groups[3].Success ? i + m.Groups[3].Index + (m.Groups[3].Value.StartsWith("\"") ? 1 : 0) : i;
							links.Add(new TMP_LinkInfo { linkID = id, hashCode = id.GetHashCode(), linkIdFirstCharacterIndex = idStart, linkIdLength = id.Length, linkTextfirstCharacterIndex = chars.Count });
							openLink = links.Count - 1;
						}
						else if(name == "link" && closing && openLink >= 0)
						{
							var l = links[openLink];
							l.linkTextLength = chars.Count - l.linkTextfirstCharacterIndex;
							links[openLink] = l;
							openLink = -1;
						}
						i += m.Length;
						continue;
					}
				}
				char c = source[i];
				chars.Add(new TMP_CharacterInfo { character = c, index = i, stringLength = 1, isVisible = !char.IsWhiteSpace(c) });
				i++;
			}
			if(openLink >= 0)
			{
				var l = links[openLink];
				l.linkTextLength = chars.Count - l.linkTextfirstCharacterIndex;
				links[openLink] = l;
			}
		}

		// Places the characters line by line (in rect-local space, from the top-left) and returns the line count.
		int Lay(List<TMP_CharacterInfo> chars, float wrapWidth, float size, out float widest)
		{
			float advance = size * AdvancePerPoint;
			float lineHeight = size * LineHeightPerPoint;
			var rt = rectTransform;
			var r = rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
			float left = r.xMin, top = r.yMax;
			widest = 0f;
			int line = 0;
			float x = 0f;
			for(int i = 0; i < chars.Count; i++)
			{
				char c = chars[i].character;
				if(c == '\n')
				{
					Put(chars, i, line, x, advance, lineHeight, left, top, 0f);
					line++;
					x = 0f;
					continue;
				}
				// At the start of a word, wrap the whole word if it does not fit on this line.
				if(!float.IsInfinity(wrapWidth) && x > 0f && !char.IsWhiteSpace(c) && (i == 0 || char.IsWhiteSpace(chars[i - 1].character)))
				{
					int end = i;
					while(end < chars.Count && !char.IsWhiteSpace(chars[end].character)) end++;
					if(x + (end - i) * advance > wrapWidth + 0.001f)
					{
						line++;
						x = 0f;
					}
				}
				// A word longer than the line breaks where it overflows.
				if(!float.IsInfinity(wrapWidth) && x > 0f && x + advance > wrapWidth + 0.001f && !char.IsWhiteSpace(c))
				{
					line++;
					x = 0f;
				}
				Put(chars, i, line, x, advance, lineHeight, left, top, advance);
				x += advance;
				if(!char.IsWhiteSpace(c)) widest = Mathf.Max(widest, x);
			}
			return line + 1;
		}

		static void Put(List<TMP_CharacterInfo> chars, int i, int line, float x, float advance, float lineHeight, float left, float top, float width)
		{
			var ci = chars[i];
			ci.lineNumber = line;
			float y0 = top - (line + 1) * lineHeight;
			ci.bottomLeft = new Vector3(left + x, y0, 0f);
			ci.topLeft = new Vector3(left + x, y0 + lineHeight, 0f);
			ci.topRight = new Vector3(left + x + width, y0 + lineHeight, 0f);
			ci.bottomRight = new Vector3(left + x + width, y0, 0f);
			ci.xAdvance = left + x + width;
			chars[i] = ci;
		}

		public override string ToString() { return base.ToString() + " \"" + m_Text + "\""; }
	}

	public class TextMeshProUGUI : TMP_Text { }

	/// <summary>The world-space text (a mesh in Unity); same model.</summary>
	public class TextMeshPro : TMP_Text { }
}
