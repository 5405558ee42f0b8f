using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DevToolsTests
	{
		// A game started with an environment flag set (dev build, editor), the flag cleared afterwards.
		static void WithFlag(string flag, Action<TestGame> run)
		{
			Environment.SetEnvironmentVariable(flag, "1");
			try
			{
				using(var game = new TestGame()) run(game);
			}
			finally
			{
				Environment.SetEnvironmentVariable(flag, null);
			}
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
				game.Type("click Main/Canvas/CanvasDebugPanel/Scale3");
				Assert.Equal(3f, Main.scaleFactor.Value);
				Assert.Equal(3f, Main.instance.GetComponentInChildren<UnityEngine.UI.CanvasScaler>().scaleFactor);
				Assert.Contains("ScaleFactor 3", game.Type("text Main/Canvas/CanvasDebugPanel"));

				string clicked = game.Type("mouse 960 540\npress\nrelease");
				Assert.Contains("Raycast hit", clicked);
				Assert.Contains("- CanvasDebugPanel", clicked);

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
	}
}
