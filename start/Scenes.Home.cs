using MonsterLove;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene 0: the home screen. A root "Home" holds the HomePModel, the camera rig (Orbit with OrbitHelper, a MenuOrbit tilt),
		/// the event system and a canvas with HomeView (buttons Play, Create, Community, Quit) and the splash (HomeSplashScreen).
		/// "Persistent" (DontDestroyOnLoad, with SteamService and WebSerivce) is made here and kept into the game scene.
		/// </summary>
		public static void BuildHome()
		{
			var root = new GameObject("Home");
			root.SetActive(false);
			Add<HomePModel>(root, "HomePModel");

			// The camera turns about the home pivot while the left button is held (OrbitHelper); the menu rig tilts with the pointer.
			var pivot = Child(root, "Pivot");
			var cameraObject = Child(root, "Main Camera");
			cameraObject.tag = "MainCamera";
			var camera = cameraObject.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 6f;
			cameraObject.transform.position = new Vector3(0f, 20f, -20f);
			cameraObject.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
			cameraObject.AddComponent<Orbit>();
			cameraObject.AddComponent<OrbitHelper>().target = pivot.transform;
			var rig = Add<MenuOrbit>(root, "Menu Rig");
			rig.xRotation = 10f;
			rig.yRotation = 10f;
			rig.speed = 30f;
			var anchor = Add<HomeViewAnchor>(root, "Anchor");
			anchor.target = rig.transform;

			var events = Child(root, "EventSystem");
			events.AddComponent<EventSystem>();
			events.AddComponent<StandaloneInputModule>();

			var canvasObject = UiChild(root, "Canvas");
			canvasObject.AddComponent<Canvas>();
			canvasObject.AddComponent<CanvasScaler>();

			var view = UiChild(canvasObject, "HomeView");
			var home = view.AddComponent<HomeView>();
			home.playBtn = AddUi<Button>(view, "Play");
			home.createBtn = AddUi<Button>(view, "Create");
			home.communityBtn = AddUi<Button>(view, "Community");
			home.quitBtn = AddUi<Button>(view, "Quit");

			// The splash covers the menu, waits fadeDelay, then fades out over the tween's duration (once per session).
			var splashObject = UiChild(canvasObject, "Splash");
			splashObject.AddComponent<CanvasGroup>();
			var splash = splashObject.AddComponent<HomeSplashScreen>();
			splash.fadeDelay = 1f;
			splash.fade = new TweenInstance { duration = 1f };

			var persistent = new GameObject("Persistent");
			persistent.SetActive(false);
			persistent.AddComponent<Persistent>();
			Add<SteamService>(persistent, "SteamService");
			Add<WebSerivce>(persistent, "WebSerivce");

			SerializedFields.FillPlaceholders(root);
			SerializedFields.FillPlaceholders(persistent);
			persistent.SetActive(true);
			root.SetActive(true);
		}
	}
}
