/*
 * Lazily creates and caches two IMGUI label styles copied from the current GUI skin: a bold one
 * for section headings and a smaller gray one for hints.
 */
using UnityEngine;

public static class GameplayTrailerEditorStyles
{
	private static GUIStyle _boldLabel;
	private static GUIStyle _miniLabel;

	public static GUIStyle boldLabel
	{
		get
		{
			if (_boldLabel == null)
			{
				_boldLabel = new GUIStyle(GUI.skin.label);
				_boldLabel.fontStyle = FontStyle.Bold;
			}
			return _boldLabel;
		}
	}

	public static GUIStyle miniLabel
	{
		get
		{
			if (_miniLabel == null)
			{
				_miniLabel = new GUIStyle(GUI.skin.label);
				_miniLabel.fontSize = 10;
				_miniLabel.normal.textColor = Color.gray;
			}
			return _miniLabel;
		}
	}
}
