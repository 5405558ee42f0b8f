// Stand-in for UnityEngine.Input (engine): key, mouse and scroll state set by the host, with Unity's per-frame GetKeyDown/GetKeyUp semantics and scroll delta. No touches.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
		static Vector3 mouse;
		static Vector2 scroll;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return pressed.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return released.Contains(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return pressed.Count > 0; } }
		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector2 mouseScrollDelta { get { return scroll; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		// ---- Host side ----

		/// <summary>Holds or releases a key (mouse buttons are KeyCode.Mouse0..Mouse6).</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if(down && held.Add(key)) pressed.Add(key);
			if(!down && held.Remove(key)) released.Add(key);
		}

		public static void SetMousePosition(Vector3 position) { mouse = position; }

		/// <summary>The scroll wheel's movement in this frame (notches; y positive forward).</summary>
		public static void SetMouseScrollDelta(Vector2 delta) { scroll = delta; }

		internal static void EndFrame()
		{
			pressed.Clear();
			released.Clear();
			scroll = Vector2.zero;
		}

		internal static void Reset()
		{
			held.Clear();
			EndFrame();
			mouse = Vector3.zero;
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}
}
