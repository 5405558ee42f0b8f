/*
 * Reads player commands one per line and drives the engine with them: each command advances
 * frames, sets simulated key, mouse or scroll input, sends pointer events to an object found by
 * its name path, fills an input field, or prints texts or the active object tree. Start must run
 * before Run, since it resets the engine, registers and loads a scene and runs two frames. Most
 * input commands then run one frame so the game reacts before the next line. A failing command
 * prints "! " and its exception, and the loop goes on until input ends or a quit is asked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	/// <summary>
	/// The engine's part of a run: registers the scene builders, loads the first scene, ticks frames, and turns
	/// the console commands into the player's input (keys, mouse, clicks on UI elements, typed text).
	/// </summary>
	public class GameHost
	{
		readonly TextWriter output;
		bool quit;

		public GameHost(TextWriter output)
		{
			this.output = output;
		}

		/// <summary>
		/// True after the quit command or once the game itself has asked the application to quit;
		/// Run checks it before reading each line.
		/// </summary>
		public bool Quit { get { return quit || Application.QuitRequested; } }

		/// <summary>Registers the scenes and loads the first, then lets it run its first frames.</summary>
		public void Start(int scene = Scenes.First)
		{
			Engine.Reset();
			Scenes.Register();
			UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
			Engine.Frames(2);
		}

		public void Run(TextReader input)
		{
			string line;
			while(!Quit && (line = input.ReadLine()) != null)
			{
				line = line.Trim();
				// Blank lines and lines starting with '#' are skipped without being echoed.
				if(line.Length == 0 || line.StartsWith("#")) continue;
				// The "> " echo puts each command in the output just before whatever it prints.
				output.WriteLine("> " + line);
				try
				{
					Execute(line);
				}
				catch(Exception e)
				{
					// Catching every exception, for example from a missing argument or a number
					// that won't parse, keeps one bad line from ending the run.
					output.WriteLine("! " + e);
				}
			}
		}

		public void Execute(string line)
		{
			// A null separator splits on any whitespace; the line must hold at least one word,
			// which Run guarantees by skipping blank lines.
			string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// arg is everything after the command word, trimmed but keeping inner spaces: "type
			// UploadForm/Title My level" gives "UploadForm/Title My level".
			string arg = line.Length > parts[0].Length ? line.Substring(parts[0].Length).Trim() : "";
			switch(parts[0])
			{
				case "frames": Engine.Frames(int.Parse(parts[1])); break;
				// Seconds become frames rounded up: 0.05 s at a frame time of 0.02 s runs 3
				// frames, never less than the time asked.
				case "wait": Engine.Frames(Mathf.CeilToInt(float.Parse(parts[1], CultureInfo.InvariantCulture) / Engine.FrameTime)); break;
				case "key":
					var key = Key(parts[1]);
					Input.SetKey(key, true);
					// Holding the key for one frame and releasing it on the next lets the game see
					// both the press and the release.
					Engine.Frames(1);
					Input.SetKey(key, false);
					Engine.Frames(1);
					break;
				// down and up change the key state without running a frame; a following frames or
				// wait command lets it take effect.
				case "down": Input.SetKey(Key(parts[1]), true); break;
				case "up": Input.SetKey(Key(parts[1]), false); break;
				case "mouse": Pointer(new Vector3(Number(parts[1]), Number(parts[2]), 0)); break;
				case "cell": Pointer(CellToScreen(Number(parts[1]), Number(parts[2]))); break;
				case "press": Input.SetKey(KeyCode.Mouse0, true); Engine.Frames(1); break;
				case "release": Input.SetKey(KeyCode.Mouse0, false); Engine.Frames(1); break;
				case "scroll": Input.SetMouseScrollDelta(new Vector2(0, Number(parts[1]))); Engine.Frames(1); break;
				case "click":
					// A trailing " right" word (6 characters) picks the right button: "click
					// Gallery/Close right" clicks Gallery/Close.
					bool right = arg.EndsWith(" right");
					Click(right ? arg.Substring(0, arg.Length - 6) : arg, right);
					break;
				case "type":
					int space = arg.IndexOf(' ');
					// The first word is the path and the rest, possibly empty or with spaces, is
					// the text, so a path used here can't contain a space.
					Type(space < 0 ? arg : arg.Substring(0, space), space < 0 ? "" : arg.Substring(space + 1));
					break;
				case "text": PrintTexts(arg); break;
				case "tree": PrintTree(arg); break;
				case "quit": quit = true; break;
				default: output.WriteLine("! unknown command: " + parts[0]); break;
			}
		}

		/// <summary>
		/// The invariant culture makes "0.5" parse the same under any system locale.
		/// </summary>
		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static KeyCode Key(string name)
		{
			// Key names match case-insensitively, so "space" and "Space" both work.
			if(Enum.TryParse(name, true, out KeyCode key)) return key;
			if(name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			var byChar = new Dictionary<string, KeyCode> { { ",", KeyCode.Comma }, { ".", KeyCode.Period }, { "/", KeyCode.Slash } };
			if(byChar.TryGetValue(name, out key)) return key;
			throw new ArgumentException("no such key: " + name);
		}

		static void Pointer(Vector3 screen)
		{
			Input.SetMousePosition(screen);
			Engine.Frames(1);
		}

		// The screen point of a board cell's floor through the main camera.
		static Vector3 CellToScreen(float x, float y)
		{
			// A cell's x and y map to world x and z on the board floor; the depth of the screen
			// point is dropped.
			var world = CellEntity.TransformCellToWorldFloor(new Vector3(x, 0, y));
			var screen = Camera.main.WorldToScreenPoint(world);
			return new Vector3(screen.x, screen.y, 0);
		}

		// ---- UI ----

		/// <summary>The object at a '/'-separated path of names from a scene root.</summary>
		public static GameObject Find(string path)
		{
			// Surrounding slashes are ignored; the first name picks a scene root and the rest is
			// searched below it.
			string[] names = path.Trim('/').Split('/');
			// Several roots may share a name; the first that holds the rest of the path wins.
			foreach(var root in Engine.SceneRoots.Where(r => r.name == names[0]))
			{
				var t = names.Length == 1 ? root.transform : root.transform.Find(string.Join("/", names.Skip(1)));
				if(t != null) return t.gameObject;
			}
			throw new ArgumentException("nothing at " + path);
		}

		static void Click(string path, bool right)
		{
			var go = Find(path);
			// An inactive object would get no events from the event system, so clicking one is
			// reported as an error.
			if(!go.activeInHierarchy) throw new ArgumentException(path + " is not active");
			var data = new PointerEventData(EventSystem.current)
			{
				position = CentreOf(go),
				button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left,
				clickCount = 1
			};
			data.pressPosition = data.position;
			data.pointerEnter = go;
			data.pointerPress = go;
			// Enter, down, up, click is the order the event system sends for one real click.
			Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
			Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
			Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
			Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
			Engine.Frames(1);
		}

		// The screen point at the middle of a UI element; the pointer's place for other objects.
		static Vector2 CentreOf(GameObject go)
		{
			// Objects without a RectTransform get the current mouse position.
			if(!(go.transform is RectTransform rect)) return Input.mousePosition;
			// Forcing the update gives current corners even when the layout changed this frame.
			rect.ForceUpdateRectTransforms();
			var corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			// Corners 0 and 2 are bottom-left and top-right, so (100,50) and (300,90) give
			// (200,70); a null camera suits screen-space overlay canvases.
			return RectTransformUtility.WorldToScreenPoint(null, (corners[0] + corners[2]) / 2f);
		}

		// Like the event system: the nearest object up the hierarchy that handles the event gets it.
		static void Send<T>(GameObject go, Action<T> handle) where T : class
		{
			for(var t = go.transform; t != null; t = t.parent)
			{
				// Components that aren't Behaviours are always counted; disabled Behaviours are
				// skipped, and if no level has a handler nothing is sent.
				var handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
				if(handlers.Count == 0) continue;
				foreach(var h in handlers) handle(h);
				return;
			}
		}

		static void Type(string path, string text)
		{
			var go = Find(path);
			var field = go.GetComponent<UnityEngine.UI.InputField>();
			if(field != null)
			{
				field.text = text;
				// Setting the text and invoking onEndEdit acts like the player typing and
				// confirming the field.
				field.onEndEdit.Invoke(text);
			}
			else
			{
				var tmp = go.GetComponent<TMPro.TMP_InputField>();
				if(tmp == null) throw new ArgumentException("no input field at " + path);
				tmp.text = text;
				tmp.onEndEdit.Invoke(text);
			}
			Engine.Frames(1);
		}

		void PrintTexts(string path)
		{
			// With no path every scene root is printed; GetComponentsInChildren here leaves out
			// inactive objects.
			var roots = path.Length > 0 ? new[] { Find(path) } : Engine.SceneRoots.ToArray();
			foreach(var root in roots)
			{
				// Texts print grouped by kind, TextMeshPro first and legacy Text after, not in
				// hierarchy order.
				foreach(var t in root.GetComponentsInChildren<TMPro.TMP_Text>())
				{
					if(!string.IsNullOrEmpty(t.text)) output.WriteLine(PathOf(t.transform) + ": " + t.text);
				}
				foreach(var t in root.GetComponentsInChildren<UnityEngine.UI.Text>())
				{
					if(!string.IsNullOrEmpty(t.text)) output.WriteLine(PathOf(t.transform) + ": " + t.text);
				}
			}
		}

		static string PathOf(Transform t)
		{
			// The full path from the top root, the same form Find accepts.
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		void PrintTree(string path)
		{
			var roots = path.Length > 0 ? new[] { Find(path) } : Engine.SceneRoots.Where(r => r.activeInHierarchy).ToArray();
			foreach(var root in roots) PrintTree(root.transform, 0);
		}

		void PrintTree(Transform t, int depth)
		{
			// An inactive object's whole subtree is left out.
			if(!t.gameObject.activeInHierarchy) return;
			// RectTransform derives from Transform, so it is left out of the list too.
			var names = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
			output.WriteLine(new string(' ', depth * 2) + t.name + " [" + string.Join(", ", names) + "]");
			foreach(Transform child in t) PrintTree(child, depth + 1);
		}
	}
}
