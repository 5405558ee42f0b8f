// Stand-in for TextMeshPro's TMP_TextInfo, TMP_CharacterInfo, TMP_WordInfo, TMP_LinkInfo and TMP_TextUtilities (TMPro package): the laid-out text and the link hit test.
using System;
using UnityEngine;

namespace TMPro
{
	public class TMP_TextInfo
	{
		public TMP_Text textComponent;
		public int characterCount;
		public int wordCount;
		public int linkCount;
		public int lineCount;
		public TMP_CharacterInfo[] characterInfo = Array.Empty<TMP_CharacterInfo>();
		public TMP_WordInfo[] wordInfo = Array.Empty<TMP_WordInfo>();
		public TMP_LinkInfo[] linkInfo = Array.Empty<TMP_LinkInfo>();

		public TMP_TextInfo() { }
		public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
	}

	/// <summary>One visible character: its source index and its quad in the text's local space.</summary>
	public struct TMP_CharacterInfo
	{
		public char character;
		public int index;
		public int stringLength;
		public int lineNumber;
		public bool isVisible;
		public Vector3 bottomLeft;
		public Vector3 topLeft;
		public Vector3 topRight;
		public Vector3 bottomRight;
		public float xAdvance;
	}

	public struct TMP_WordInfo
	{
		public TMP_Text textComponent;
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public int characterCount;
	}

	public struct TMP_LinkInfo
	{
		public TMP_Text textComponent;
		public int hashCode;
		public int linkIdFirstCharacterIndex;
		public int linkIdLength;
		public int linkTextfirstCharacterIndex;
		public int linkTextLength;
		internal string linkID;
	}

	public static class TMP_TextUtilities
	{
		/// <summary>The index in textInfo.linkInfo of the link whose characters lie under the screen position, or -1.</summary>
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			if(text == null) return -1;
			var rt = text.rectTransform;
			if(rt == null) return -1;
			if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, new Vector2(position.x, position.y), camera, out var local)) return -1;
			var info = text.textInfo;
			for(int l = 0; l < info.linkCount; l++)
			{
				var link = info.linkInfo[l];
				for(int i = link.linkTextfirstCharacterIndex; i < link.linkTextfirstCharacterIndex + link.linkTextLength && i < info.characterCount; i++)
				{
					var c = info.characterInfo[i];
					if(local.x >= c.bottomLeft.x && local.x <= c.topRight.x && local.y >= c.bottomLeft.y && local.y <= c.topRight.y) return l;
				}
			}
			return -1;
		}
	}
}
