using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	/// <summary>
	/// The scenes, built in code as Unity's loader would leave them: each scene's objects are made inactive,
	/// their serialized fields filled (strings and lists empty, blank placeholders for unset references),
	/// the references a job needs set for real, and then the scene is woken.
	/// Each part of the game adds its objects in its own file (Scenes.Board.cs, Scenes.Music.cs, ...).
	/// </summary>
	public static partial class Scenes
	{
		public const int Home = 0;
		public const int Game = 1;
		public const int First = Home;

		/// <summary>The scene's main objects, handed to each part's builder.</summary>
		public class Parts
		{
			public GameObject root;
			public Main main;
			public GameObject managers;
			public GameObject controllers;
			public GameObject scene;
			public GameObject dynamic;
			public GameObject modules;
			public Camera camera;
			public Canvas canvas;
			public GameObject prefabs;
			/// <summary>Links between parts, run once every part has built its objects (before placeholders and waking).</summary>
			public readonly System.Collections.Generic.List<System.Action> links = new System.Collections.Generic.List<System.Action>();
		}

		public static void Register()
		{
			Engine.RegisterScene(Home, BuildHome);
			Engine.RegisterScene(Game, BuildGame);
		}

		public static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static T Add<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		/// <summary>A UI object (with a RectTransform) under parent.</summary>
		public static GameObject UiChild(GameObject parent, string name)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static T AddUi<T>(GameObject parent, string name) where T : Component
		{
			return UiChild(parent, name).AddComponent<T>();
		}

		/// <summary>Scene 1: Main with the managers, controllers and view models, the main camera, the event system and the canvas.</summary>
		public static void BuildGame()
		{
			var p = new Parts();
			p.root = new GameObject("Main");
			p.root.SetActive(false);
			p.main = p.root.AddComponent<Main>();
			// The build flags and the modes the scene's inspector sets, from the settings (README): a mobile build on a
			// mobile platform (GAME_MOBILE), a demo build (GAME_DEMO_MODE), an exhibit build (GAME_EXHIBIT_MODE).
			Main.isMobile = Application.isMobilePlatform;
			p.main.demoMode = System.Environment.GetEnvironmentVariable("GAME_DEMO_MODE") == "1";
			Main.exhibitMode = p.main.enableExhibitMode = System.Environment.GetEnvironmentVariable("GAME_EXHIBIT_MODE") == "1";
			p.managers = Child(p.root, "Managers");
			p.controllers = Child(p.root, "Controllers");
			p.scene = Child(p.root, "Scene");
			p.dynamic = Child(p.root, "Dynamic");
			p.modules = Child(p.root, "Modules");
			p.main.DynamicRoot = p.dynamic;
			// Prefabs and config objects the scene hands out: kept inactive, never woken where they lie.
			p.prefabs = Engine.CreateAsset(() => new GameObject("Prefabs"));

			var cameraObject = Child(p.root, "Main Camera");
			cameraObject.tag = "MainCamera";
			p.camera = cameraObject.AddComponent<Camera>();
			p.camera.orthographic = true;
			p.camera.orthographicSize = 6f;
			cameraObject.transform.position = new Vector3(0f, 20f, 0f);
			cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			cameraObject.AddComponent<Orbit>();

			var events = Child(p.root, "EventSystem");
			events.AddComponent<EventSystem>();
			events.AddComponent<StandaloneInputModule>();

			var canvasObject = UiChild(p.root, "Canvas");
			p.canvas = canvasObject.AddComponent<Canvas>();
			canvasObject.AddComponent<UnityEngine.UI.CanvasScaler>();

			Add<InputManager>(p.managers, "InputManager");
			Add<ViewController>(p.controllers, "ViewController");

			BuildLevels(p);
			BuildBoard(p);
			BuildMusic(p);
			BuildEditor(p);
			BuildScreens(p);
			BuildOverworld(p);
			BuildCommunity(p);
			BuildDevTools(p);
			foreach(var link in p.links) link();

			SerializedFields.FillPlaceholders(p.root);
			p.root.SetActive(true);
		}

		static partial void BuildLevels(Parts p);
		static partial void BuildBoard(Parts p);
		static partial void BuildMusic(Parts p);
		static partial void BuildEditor(Parts p);
		static partial void BuildScreens(Parts p);
		static partial void BuildOverworld(Parts p);
		static partial void BuildCommunity(Parts p);
		static partial void BuildDevTools(Parts p);
	}
}
