using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The developer tools. GAME_DEV_MODE=1 makes a dev build (Main.devMode, false by default): the trailer tool
		/// (kept on the camera in every build, it disables itself otherwise) answers its keys, and the debug overlays,
		/// the tween demos and the audio monitor are placed. The tools nothing in the game calls are run by function
		/// keys (DevKeys), as an inspector would: F1 the graph execution example, F2 the audio stress test,
		/// F3 the instrument panels, F4 the visualizers. In the editor (GAME_IS_EDITOR=1): the ShowInfo toggle and
		/// the map tile panel's model are placed, the tools panel gets the Map draw mode and Map line buttons,
		/// F5 generates a random level and F6 saves every campaign level.
		/// </summary>
		static partial void BuildDevTools(Parts p)
		{
			p.main.devMode = Environment.GetEnvironmentVariable("GAME_DEV_MODE") == "1";
			// The inspector's debug start level (GAME_START_LEVEL, e.g. Overworld): loaded instead of a new level in Edit view.
			p.main.debugStartLevelName = Environment.GetEnvironmentVariable("GAME_START_LEVEL") ?? "";
			p.main.debugStartLevel = p.main.debugStartLevelName != "";

			var cameraObject = p.camera.gameObject;
			cameraObject.AddComponent<VignetteEffect>();
			var trailer = cameraObject.AddComponent<GameplayTrailerTool>();
			DevField(trailer, "pcCanvasObject", p.canvas.gameObject);
			DevField(trailer, "orbitCamera", cameraObject.GetComponent<Orbit>());
			trailer.edgeCreatedSfx = AudioManager.SfxKeys.TutorialLineDrawn;

			Add<InfoMapPModel>(p.controllers, "InfoMapPModel");
			Add<ShowInfoPModel>(p.controllers, "ShowInfoPModel");
			var showInfo = UiChild(p.canvas.gameObject, "ShowInfo");
			showInfo.AddComponent<ShowInfoView>();
			AddUi<SimpleSelectableBtn>(showInfo, "Button").bg = AddUi<Image>(showInfo, "Bg");

			BuildLevelsMapList(p);

			var tools = Child(p.root, "DevTools");
			if(p.main.devMode)
			{
				BuildCanvasDebugPanel(p);
				tools.AddComponent<RaycastDebugger>();
				tools.AddComponent<AudioEventSystemValidator>().enableMonitoring = true;
				tools.AddComponent<InstrGUI_CX7>();
				// InstrGUI_FXDelay is internal to the game assembly: added by its name, drawn by message.
				tools.AddComponent(typeof(InstrGUI_CX7).Assembly.GetType("InstrGUI_FXDelay"));

				var basics = Add<Basics>(tools, "TweenBasics");
				basics.cubeA = Child(basics.gameObject, "CubeA").transform;
				basics.cubeB = Child(basics.gameObject, "CubeB").transform;
				var sequences = Add<Sequences>(tools, "TweenSequences");
				sequences.target = Child(sequences.gameObject, "Target").transform;

				BuildVisualizers(p, tools);
			}
			if(Application.isEditor)
			{
				// The editor's Map draw mode and Map line kind, next to the tools panel's modes (Canvas/Toolbar/Tools/Map, LineMap).
				var toolsPanel = p.canvas.transform.Find("Toolbar/Tools").gameObject;
				SelectableBg<ToolsDrawModeButton, DrawManager.Modes>(toolsPanel, "Map", 50f, 350f, DrawManager.Modes.Map);
				SelectableBg<ToolsLineModeButton, Edge.Types>(toolsPanel, "LineMap", 50f, 150f, Edge.Types.Map);
				var generator = tools.AddComponent<LevelGenerator>();
				generator.edgeProbabilty = 0.5f;
				generator.edgeForwardProbability = 0.3f;
			}
			tools.AddComponent<DevKeys>();
		}

		// The map tile editor (Canvas/LevelsMap): shown by InfoMapPModel in the editor or a dev build, in Edit view on the
		// overworld with a map tile selected; its rows are the level list's rows, its Header/Campaign|User tabs pick the list.
		static void BuildLevelsMapList(Parts p)
		{
			var panel = UiChild(p.canvas.gameObject, "LevelsMap");
			// On the right, clear of the board (a press on a map tile there selects another one) and of the draw mode buttons.
			var rect = (RectTransform)panel.transform;
			rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(1f, 0.5f);
			rect.anchoredPosition = new Vector2(-60f, 0f);
			rect.sizeDelta = new Vector2(300f, 600f);
			var list = panel.AddComponent<LevelsMapList>();
			list.listItemPrefab = p.canvas.GetComponentInChildren<LevelsList>(true).listItemPrefab;
			list.header = AddUi<TextMeshProUGUI>(panel, "Title");
			list.headerContainer = UiChild(panel, "Header");
			DataSourceTab(list.headerContainer, "Campaign", LevelSelectPModel.DataSources.Campaign);
			DataSourceTab(list.headerContainer, "User", LevelSelectPModel.DataSources.Users);
			list.toggleDiff = AddUi<Toggle>(panel, "Difficult");
			list.toggleSpecial = AddUi<Toggle>(panel, "Special");
			list.inputField = AddUi<InputField>(panel, "LocalisationId");
			var scroll = AddUi<ScrollRect>(panel, "List");
			scroll.content = (RectTransform)UiChild(scroll.gameObject, "Content").transform;
			list.listTransform = (RectTransform)scroll.transform;
		}

		// Device, dpi, scale and resolution labels with the three scale buttons (Canvas/CanvasDebugPanel/Scale1..3). In the
		// top left corner under the HUD and the top toolbar, right of the tools column and left of the settings panel, so it
		// takes no press meant for the board: x 60..340, y 710..970 on the 1920x1080 screen at scale 1. The buttons lie at its
		// top, near the corner the canvas scales from, so that they stay on the screen at every scale.
		static void BuildCanvasDebugPanel(Parts p)
		{
			var panelObject = UiChild(p.canvas.gameObject, "CanvasDebugPanel");
			var rect = (RectTransform)panelObject.transform;
			rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0f, 1f);
			rect.anchoredPosition = new Vector2(60f, -110f);
			rect.sizeDelta = new Vector2(280f, 260f);
			panelObject.AddComponent<Image>();
			var panel = panelObject.AddComponent<Utils.CanvasDebugPanel>();
			panel.lblDevice = DebugPanelLabel(panelObject, "Device", 0);
			panel.lblDpi = DebugPanelLabel(panelObject, "Dpi", 1);
			panel.lblScale = DebugPanelLabel(panelObject, "Scale", 2);
			panel.lblAppliedScale = DebugPanelLabel(panelObject, "AppliedScale", 3);
			panel.lblRes = DebugPanelLabel(panelObject, "Resolution", 4);
			panel.lblScreenResolution = DebugPanelLabel(panelObject, "ScreenResolution", 5);
			panel.btn1 = DebugPanelButton(panelObject, "Scale1", 0);
			panel.btn2 = DebugPanelButton(panelObject, "Scale2", 1);
			panel.btn3 = DebugPanelButton(panelObject, "Scale3", 2);
			panel.canvasScaler = p.canvas.GetComponent<CanvasScaler>();
		}

		// A row of the debug panel's labels, 30 px high, under its buttons.
		static TextMeshProUGUI DebugPanelLabel(GameObject panel, string name, int row)
		{
			var label = AddUi<TextMeshProUGUI>(panel, name);
			Place(label, 10f, 70f + row * 30f, 260f, 30f);
			return label;
		}

		// One of the three scale buttons along the panel's top, with an image that takes the pointer's rays.
		static Button DebugPanelButton(GameObject panel, string name, int column)
		{
			var button = AddUi<Button>(panel, name);
			button.gameObject.AddComponent<Image>();
			Place(button, 10f + column * 90f, 10f, 80f, 50f);
			return button;
		}

		// The spectrum visualizers, inactive until F4: a ring of particles and a line, both on an audio source.
		static void BuildVisualizers(Parts p, GameObject tools)
		{
			var particle = Engine.CreateAsset(() => new GameObject("VisualizerParticle"));
			particle.AddComponent<VisualizerParticle>();
			particle.transform.SetParent(p.prefabs.transform, false);

			var visualizers = Child(tools, "Visualizers");
			visualizers.SetActive(false);
			visualizers.AddComponent<AudioSource>();
			var ring = visualizers.AddComponent<Visualizer>();
			ring.prefab = particle;
			ring.numParticles = 64;
			visualizers.AddComponent<LineRenderer>();
			var line = visualizers.AddComponent<VisualizerLine>();
			line.aSource = visualizers.GetComponent<AudioSource>();
			line.samplesAmount = 64;
		}

		static void DevField(object target, string name, object value)
		{
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}

		/// <summary>The function keys that run the dev tools nothing in the game calls (see BuildDevTools).</summary>
		public class DevKeys : MonoBehaviour
		{
			void Update()
			{
				if(Main.instance.devMode)
				{
					if(Input.GetKeyDown(KeyCode.F1)) RunGraphExample();
					if(Input.GetKeyDown(KeyCode.F2)) AudioEventSystemValidator.RunStressTest(1, 1000);
					if(Input.GetKeyDown(KeyCode.F3))
					{
						SendMessage("Draw");
						Debug.Log("Instrument panels drawn");
					}
					if(Input.GetKeyDown(KeyCode.F4))
					{
						var visualizers = transform.Find("Visualizers").gameObject;
						visualizers.SetActive(!visualizers.activeSelf);
					}
				}
				if(Application.isEditor)
				{
					if(Input.GetKeyDown(KeyCode.F5))
					{
						var generator = GetComponent<LevelGenerator>();
						for(int i = 0; i < 6; i++) generator.Generate();
						generator.GenerateEdge();
						Debug.Log("Generated " + Main.GetManager<NodeManager>().Nodes.Count + " nodes");
					}
					if(Input.GetKeyDown(KeyCode.F6)) GetComponent<LevelGenerator>().SaveAll();
				}
			}

			// The current level's board as one graph: its analysis printed, then the example run on it.
			void RunGraphExample()
			{
				var graph = BoardGraph();
				GraphIntegrationGuide.PrintGraphAnalysis(graph);
				var example = new GameObject("GraphExecutionExample");
				example.SetActive(false);
				example.transform.SetParent(transform, false);
				example.AddComponent<GraphExecutionExample>().exampleGraph = graph;
				example.SetActive(true);
			}
		}

		/// <summary>A graph of every node and hub-owning tile on the board.</summary>
		public static Graph BoardGraph()
		{
			var graph = new Graph(0);
			foreach(var node in Main.GetManager<NodeManager>().Nodes) graph.AddHub(node.Hub);
			foreach(var owner in Main.GetManager<TileManager>().TilesHubOwner) graph.AddHub(owner.Hub);
			return graph;
		}
	}
}
