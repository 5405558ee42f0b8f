// Stand-in for UnityEngine's immediate-mode GUI (IMGUI, inert): GUI, GUILayout, GUILayoutOption, GUIStyle,
// GUIStyleState, GUISkin and FontStyle. Nothing is drawn and no control is ever clicked or edited, so each control
// hands back the value it was given.
using System;

namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyle() { }

		/// <summary>A copy of the other style's settings.</summary>
		public GUIStyle(GUIStyle other)
		{
			if(other == null) return;
			name = other.name;
			fontStyle = other.fontStyle;
			fontSize = other.fontSize;
			normal = new GUIStyleState { textColor = other.normal.textColor };
		}

		public string name { get; set; } = "";
		public FontStyle fontStyle { get; set; }
		/// <summary>0 means the skin's default font size.</summary>
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
	}

	/// <summary>A layout size hint (made by GUILayout.Width and the like).</summary>
	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;

		internal GUILayoutOption(string kind, float value)
		{
			this.kind = kind;
			this.value = value;
		}
	}

	public static class GUI
	{
		static GUISkin currentSkin;

		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		/// <summary>Whether a control's value changed this event; nothing is ever edited here.</summary>
		public static bool changed { get; set; }

		public static GUISkin skin
		{
			get { return currentSkin ??= new GUISkin(); }
			set { currentSkin = value; }
		}

		public static void Box(Rect position, string text) { }

		/// <summary>A block whose end is the Dispose of a using statement.</summary>
		public abstract class Scope : IDisposable
		{
			bool disposed;

			protected abstract void CloseScope();

			public void Dispose()
			{
				if(disposed) return;
				disposed = true;
				CloseScope();
			}
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Space(float pixels) { }

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }

		/// <summary>Never pressed.</summary>
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }

		public class AreaScope : GUI.Scope
		{
			public AreaScope(Rect screenRect) { BeginArea(screenRect); }
			protected override void CloseScope() { EndArea(); }
		}
	}
}
