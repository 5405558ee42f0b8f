using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DevToolsTests
	{
		// A game started with an environment flag set (dev build, editor), the flag cleared afterwards.
		static void WithFlag(string flag, Action<TestGame> run, int scene = Scenes.Game)
		{
			Environment.SetEnvironmentVariable(flag, "1");
			try
			{
				using(var game = new TestGame(scene)) run(game);
			}
			finally
			{
				Environment.SetEnvironmentVariable(flag, null);
			}
		}

		// The editor on a copy of the game's data (GAME_ROOT), so that its saves stay out of the checkout; opened from the
		// home screen's Create button (Edit view), on the inspector's debug start level if one is given.
		static void InEditorOnACopy(string startLevel, Action<TestGame, string> run)
		{
			string root = Path.Combine(Path.GetTempPath(), "game-root-" + Guid.NewGuid().ToString("N"));
			string data = Path.Combine(root, "Assets", "StreamingAssets", "Data");
			// The checkout's data, found without asking Application (it keeps the first root it finds).
			var checkout = new DirectoryInfo(AppContext.BaseDirectory);
			while(!Directory.Exists(Path.Combine(checkout.FullName, "Assets", "StreamingAssets"))) checkout = checkout.Parent;
			string source = Path.Combine(checkout.FullName, "Assets", "StreamingAssets", "Data");
			foreach(var dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(dir.Replace(source, data));
			foreach(var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) File.Copy(file, file.Replace(source, data));
			Environment.SetEnvironmentVariable("GAME_ROOT", root);
			Environment.SetEnvironmentVariable("GAME_IS_EDITOR", "1");
			Environment.SetEnvironmentVariable("GAME_START_LEVEL", startLevel);
			try
			{
				using(var game = new TestGame(Scenes.Home))
				{
					game.Type("click Home/Canvas/HomeView/Create\nwait 1");
					run(game, data);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_ROOT", null);
				Environment.SetEnvironmentVariable("GAME_IS_EDITOR", null);
				Environment.SetEnvironmentVariable("GAME_START_LEVEL", null);
				Directory.Delete(root, true);
			}
		}

		static Tile TileAt(int x, int y)
		{
			return Main.GetManager<TileManager>().FindTileByCellPos(new Vector3(x, 0, y));
		}

		[Fact]
		public void GraphExampleAnalysesTheBoardsCycleAndRunsInDepthOrder()
		{
			using(var game = new TestGame())
			{
				// Not a dev build: the trailer tool switches itself off.
				Assert.False(Camera.main.GetComponent<GameplayTrailerTool>().enabled);

				var nodes = Main.GetManager<NodeManager>();
				var edges = Main.GetManager<EdgeManager>();
				var a = nodes.AddNode(Node.Types.Relay, new Vector3(-8, 0, -8)).node;
				var b = nodes.AddNode(Node.Types.Relay, new Vector3(-6, 0, -8)).node;
				var c = nodes.AddNode(Node.Types.Relay, new Vector3(-4, 0, -8)).node;
				var d = nodes.AddNode(Node.Types.Relay, new Vector3(-2, 0, -8)).node;
				// d feeds a, and a -> b -> c -> a is a loop of instant links. EdgeManager turns a link that would close
				// such a loop into a forward one, so the closing link is made directly, as a level's data could hold it.
				edges.AddEdge(d.Hub, a.Hub, Edge.Types.Instant);
				edges.AddEdge(a.Hub, b.Hub, Edge.Types.Instant);
				edges.AddEdge(b.Hub, c.Hub, Edge.Types.Instant);
				new Edge(c.Hub, a.Hub, Edge.Types.Instant);

				var graph = Scenes.BoardGraph();
				var result = graph.InitializeDepthExecution();
				var loop = result.CyclicGroups.Single();
				Assert.Equal(new[] { a.Hub, b.Hub, c.Hub }.OrderBy(h => h.index), loop.OrderBy(h => h.index));
				var delayed = result.DelayedEdges.Values.Single();
				Assert.Equal(3, delayed.branchLength);
				Assert.True(delayed.isDelayed);

				// The search walks up from a (a waits on c, c on b, b on a), so b's wait on a is the link delayed: the loop
				// becomes the chain b, c, a, and a also comes after d, which feeds it.
				Assert.Same(a.Hub, delayed.edge.HubA);
				Assert.Same(b.Hub, delayed.edge.HubB);
				int Depth(Hub h) { return result.NodeDepths[h]; }
				Assert.Equal(new[] { 0, 0, 1, 2 }, new[] { Depth(d.Hub), Depth(b.Hub), Depth(c.Hub), Depth(a.Hub) });
				var order = result.ExecutionOrder;
				Assert.True(order.IndexOf(b.Hub) < order.IndexOf(c.Hub) && order.IndexOf(c.Hub) < order.IndexOf(a.Hub) && order.IndexOf(d.Hub) < order.IndexOf(a.Hub));

				GraphIntegrationGuide.PrintGraphAnalysis(graph);
				Assert.Contains("- Cycles detected: 1", game.Output);
				Assert.Contains($"Delayed edge: Hub {a.Hub.index} -> Hub {b.Hub.index} (branch length: 3)", game.Output);

				foreach(var hub in graph.hubs) hub.Visited = false;
				graph.ExecuteWithDepthOrder(GraphData.Create(new Tick(0, 0), false));
				Assert.All(graph.hubs, h => Assert.True(h.Visited));
				graph.CleanupDepthExecution();
			}
		}

		[Fact]
		public void TrailerToolKeysWorkInADevBuild()
		{
			WithFlag("GAME_DEV_MODE", game =>
			{
				var canvas = GameHost.Find("Main/Canvas");
				bool cursor = Cursor.visible;
				// W, R and S act only while the panel is shown (E).
				game.Type("key W");
				Assert.True(canvas.activeSelf);
				game.Type("key E\nkey W");
				Assert.False(canvas.activeSelf);
				game.Type("key W\nkey S");
				Assert.True(canvas.activeSelf);
				Assert.NotEqual(cursor, Cursor.visible);
				// Two stamps, then playback: one edge sound per stamped set.
				string played = game.Type("key R\nkey R\nkey Q\nwait 1");
				Assert.Equal(2, played.Split('\n').Count(l => l.Contains("TutorialLineDrawn")));
			});
		}

		[Fact]
		public void DebugOverlaysTweenDemosAndAudioToolsRunInADevBuild()
		{
			WithFlag("GAME_DEV_MODE", game =>
			{
				var cubeA = GameHost.Find("Main/DevTools/TweenBasics/CubeA").transform;
				var target = GameHost.Find("Main/DevTools/TweenSequences/Target").transform;
				game.Type("wait 0.5");
				Assert.InRange(cubeA.position.x, -1.9f, -0.1f);
				Assert.InRange(target.position.y, 0.1f, 1.9f);

				Assert.Contains("- Max depth:", game.Type("key F1"));
				Assert.Contains("Stress Test Completed:", game.Type("key F2"));
				Assert.Contains("Instrument panels drawn", game.Type("key F3"));
				Assert.Contains("63 0", game.Type("key F4"));
			});
		}

		[Fact]
		public void TheCanvasDebugPanelLeavesTheBoardToThePointerAndSetsTheScale()
		{
			WithFlag("GAME_DEV_MODE", game =>
			{
				// On a new level, a double click at 3,0 and a drag on to 6,0 draw four pieces beside the level's Sync.
				game.Type("click Home/Canvas/HomeView/Create\nwait 1");
				game.Type("cell 3 0\npress\nrelease\npress\nrelease\nframes 30\ncell 3 0\npress\ncell 4 0\ncell 5 0\ncell 6 0\nrelease\nframes 2");
				Assert.Contains("Total nodes: 5", game.Type("key F1"));

				// The panel's Scale3 button, pressed by pointer in the screen's top left corner.
				string pressed = game.Type("mouse 290 935\npress\nrelease");
				Assert.Contains("- Scale3", pressed);
				Assert.Equal(3f, Main.scaleFactor.Value);
				Assert.Equal(3f, Main.instance.GetComponentInChildren<UnityEngine.UI.CanvasScaler>().scaleFactor);
				Assert.Contains("ScaleFactor 3", game.Type("text Main/Canvas/CanvasDebugPanel/Scale"));
			}, Scenes.Home);
		}

		[Fact]
		public void EditorPathsGenerateALevelAndToggleShowInfo()
		{
			WithFlag("GAME_IS_EDITOR", game =>
			{
				var nodes = Main.GetManager<NodeManager>();
				int before = nodes.Nodes.Count;
				Assert.Contains("Generated", game.Type("key F5"));
				Assert.Equal(before + 6, nodes.Nodes.Count);

				Assert.True(GameHost.Find("Main/Canvas/ShowInfo").activeSelf);
				bool shown = nodes.showInfo.Value;
				game.Type("click Main/Canvas/ShowInfo/Button");
				Assert.NotEqual(shown, nodes.showInfo.Value);
				Assert.Equal(nodes.showInfo.Value, Main.GetView<ShowInfoPModel>().showInfo.Value);
			});
			// Outside the editor the toggle hides itself.
			using(var game = new TestGame())
			{
				Assert.False(GameHost.Find("Main/Canvas/ShowInfo").activeSelf);
			}
		}

		[Fact]
		public void MapListEditorEditsTheSelectedMapTileOfTheOverworld()
		{
			InEditorOnACopy("Overworld", (game, data) =>
			{
				var panel = GameHost.Find("Main/Canvas/LevelsMap");
				Assert.True(Main.GetManager<LevelManager>().IsCurrentLevelOverworld);
				Assert.False(panel.activeSelf);
				game.Type("cell 2 0\npress\nrelease\nframes 5");
				Assert.True(panel.activeSelf);
				var tile = (TileMapBehaviour)TileAt(2, 0).Behaviour;
				Assert.Same(tile, Main.GetView<InfoMapPModel>().selected.Value);

				string rows = game.Type("click Main/Canvas/LevelsMap/Header/Campaign\ntext Main/Canvas/LevelsMap");
				Assert.Contains("1. 01 First Light", rows);
				Assert.Contains("5. 05 Homecoming", rows);
				game.Type("click Main/Canvas/LevelsMap/List/Content/Row\nclick Main/Canvas/LevelsMap/Difficult\nclick Main/Canvas/LevelsMap/Special");
				game.Type("type Main/Canvas/LevelsMap/LocalisationId LevelTitles/Test\nclick Main/Canvas/Toolbar/Top/Save");
				Assert.Equal("01 First Light", tile.levelName.Value);
				Assert.True(tile.isDifficult.Value && tile.special.Value);
				string saved = File.ReadAllText(Path.Combine(data, "Internal", "Overworld.cdl"));
				Assert.Contains("LevelTitles/Test", saved);
				Assert.Equal("LevelTitles/Test", tile.localisationID.Value);

				// Another map tile: the toggles and the field show its own values.
				game.Type("wait 1\ncell 4 0\npress\nrelease\nframes 5");
				Assert.Same(TileAt(4, 0).Behaviour, Main.GetView<InfoMapPModel>().selected.Value);
				Assert.False(GameHost.Find("Main/Canvas/LevelsMap/Difficult").GetComponent<UnityEngine.UI.Toggle>().isOn);
				Assert.Equal("", GameHost.Find("Main/Canvas/LevelsMap/LocalisationId").GetComponent<UnityEngine.UI.InputField>().text);
			});
		}

		[Fact]
		public void MapDrawModeTogglesMapLinksBetweenMapTiles()
		{
			InEditorOnACopy("Overworld", (game, data) =>
			{
				// The palette's Map tile (editor only), placed with a double click.
				game.Type("click Main/Canvas/BottomToolbar/Tiles/Row/Map\ncell 2 2\npress\nrelease\npress\nrelease\nframes 30");
				Assert.Equal(Tile.Types.Map, TileAt(2, 2).TileType);

				game.Type("click Main/Canvas/Toolbar/Tools/Map\nclick Main/Canvas/Toolbar/Tools/LineMap");
				Assert.Equal(DrawManager.Modes.Map, Main.GetManager<DrawManager>().mode.Value);
				Assert.Contains("Map edge created", game.Type("cell 2 0\npress\ncell 2 1\ncell 2 2\nrelease\nframes 5"));
				var from = TileAt(2, 0).Hub;
				var to = TileAt(2, 2).Hub;
				Assert.Equal(Edge.Types.Map, Main.GetManager<EdgeManager>().Edges.Single(e => e.HubA == from && e.HubB == to).EdgeType);
				// Going over the link again removes it.
				Assert.Contains("Virtual edge deleted", game.Type("cell 2 0\npress\ncell 2 2\nrelease\nframes 5"));
				Assert.False(Main.GetManager<EdgeManager>().EdgeExists(from, to));
			});
		}

		[Fact]
		public void SavingACampaignLevelSplicesChangedHashesIntoTheOverworld()
		{
			InEditorOnACopy(null, (game, data) =>
			{
				// A new hash for 02 in the index, as the editor's hash calculation would write it.
				string index = Path.Combine(data, "Levels", "index.txt");
				File.WriteAllText(index, File.ReadAllText(index).Replace("332b51538d3af2ca284ad08082ab780d", "0123456789abcdef0123456789abcdef"));
				string saved = game.Type("click Main/Canvas/Toolbar/Top/Files\nclick Main/Canvas/Levels/Header/Campaign\nclick Main/Canvas/Levels/List/Content/Row\nwait 1\nclick Main/Canvas/Toolbar/Top/Save\nframes 2");
				Assert.Contains("Diff:\n02 Three Steps\t 332b51538d3af2ca284ad08082ab780d", saved);
				string overworld = File.ReadAllText(Path.Combine(data, "Internal", "Overworld.cdl"));
				Assert.Contains("0123456789abcdef0123456789abcdef", overworld);
				Assert.DoesNotContain("332b51538d3af2ca284ad08082ab780d", overworld);
			});
		}
	}
}
