// Stand-in for UnityEngine.Application, Screen, SystemInfo and Cursor (engine). Paths: streamingAssetsPath is Assets/StreamingAssets of the
// checkout; persistentDataPath is GAME_DATA_PATH, by default ~/.local/share/music-puzzle; isEditor is GAME_IS_EDITOR and isMobilePlatform
// GAME_MOBILE (both false by default).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static bool quitRequested;

		public static bool isEditor { get { return Flag("GAME_IS_EDITOR"); } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return Flag("GAME_MOBILE"); } }
		/// <summary>
		/// Always LinuxPlayer in this stub, whatever the machine, where Unity reports the platform
		/// that is actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>Whether the game asked to quit; the host stops then.</summary>
		public static bool QuitRequested { get { return quitRequested; } }

		/// <summary>
		/// Only sets the flag and logs in this stub, where Unity's Quit shuts the player down.
		/// </summary>
		public static void Quit()
		{
			quitRequested = true;
			Debug.Log("[app] quit");
		}

		/// <summary>
		/// Only logs the URL in this stub, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[url] " + url); }

		public static string dataPath { get { return Path.Combine(CheckoutRoot(), "Assets"); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if(string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "music-puzzle");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		static bool Flag(string name)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
		}

		static string root;

		// The folder that holds Assets/: GAME_ROOT, else the first parent of the program or the working folder that has it.
		static string CheckoutRoot()
		{
			if(root != null) return root;
			string env = Environment.GetEnvironmentVariable("GAME_ROOT");
			if(!string.IsNullOrEmpty(env)) return root = env;
			foreach(var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for(var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if(Directory.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets"))) return root = dir.FullName;
				}
			}
			return root = Directory.GetCurrentDirectory();
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		static int w = 1920, h = 1080;

		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; } = true;
		public static Rect safeArea { get { return new Rect(0, 0, w, h); } }
		public static Resolution currentResolution { get { return new Resolution { width = w, height = h, refreshRate = 60 }; } }
		/// <summary>
		/// A fixed list of three modes in this stub, where Unity lists the modes the monitor
		/// supports.
		/// </summary>
		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1600, height = 900, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 }
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			w = width;
			h = height;
			fullScreen = fullscreen;
			Debug.Log("[screen] " + width + "x" + height + (fullscreen ? " fullscreen" : " windowed"));
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
	}

	public enum CursorMode { Auto = 0, ForceSoftware = 1 }

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		/// <summary>
		/// Does nothing in this stub, where Unity changes the cursor image.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}
}
