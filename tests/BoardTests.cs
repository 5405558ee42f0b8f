using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The board: campaign levels played through the graph walk, the managers' edit calls, and the in-engine suite.</summary>
	public class BoardTests
	{
		/// <summary>Home, Play, then the campaign's start level is on the board; returns the game and what it printed.</summary>
		static TestGame PlayLevel(out List<string> fired)
		{
			var game = new TestGame(Host.Scenes.Home);
			game.Type("wait 3\nclick Home/Canvas/HomeView/Play\nframes 30");
			var played = new List<string>();
			Main.GetManager<GraphManager>().NodePlayed += node => played.Add(node.Identity.UID + "@" + Metronome.CurrentTick.tickTime);
			fired = played;
			return game;
		}

		[Fact]
		public void TheStartLevelPlaysToSolvedFromTheSyncKey()
		{
			List<string> fired;
			using(var game = PlayLevel(out fired))
			{
				var levels = Main.GetManager<LevelManager>();
				var graph = Main.GetManager<GraphManager>();
				Assert.Equal("01 First Light", levels.CurrentLevel.name);
				Assert.False(levels.CurrentLevel.Solved);
				int stopped = 0;
				graph.Stopped += () => stopped++;

				string output = game.Type("key A\nwait 4");

				// The Sync tile's Instant edge fires n1 at once; the Forward edge to n2 takes one beat of 960 ticks.
				Assert.Equal(2, fired.Count);
				var ticks = fired.Select(f => int.Parse(f.Substring(f.IndexOf('@') + 1))).ToList();
				Assert.StartsWith("l01-node-1@", fired[0]);
				Assert.StartsWith("l01-node-2@", fired[1]);
				Assert.InRange(ticks[1] - ticks[0], 960, 960 + 40);
				Assert.Contains("note on slot=0 pitch=60", output);
				Assert.Contains("note on slot=0 pitch=64", output);
				Assert.Contains("Level completed", output);
				Assert.True(levels.CurrentLevel.Solved);
				// With nothing left to walk, the idle period stops the walk.
				Assert.False(graph.Playing);
				Assert.True(stopped > 0);
			}
		}

		[Fact]
		public void RelayAndRPlusNodesFeedEveryOutputWhereASwitchFeedsOne()
		{
			List<string> fired;
			using(var game = PlayLevel(out fired))
			{
				var levels = Main.GetManager<LevelManager>();
				Assert.True(levels.Load(levels.LevelsCampaign.GetHeader("03 The Fork")));
				game.Type("frames 5");
				var nodes = Main.GetManager<NodeManager>();
				var fork = nodes.Nodes.Single(n => n.EdgesOutput.Count == 2);

				// Relay: the fork, then both branches one beat later; the level is solved.
				game.Type("key A\nwait 3");
				Assert.Equal(3, fired.Count);
				Assert.True(levels.CurrentLevel.Solved);

				// RPlus: all outputs too.
				fired.Clear();
				fork.SetType(Node.Types.RPlus);
				game.Type("frames 1");
				Assert.IsType<NodeRPlusBehaviour>(fork.Behaviour);
				game.Type("key A\nwait 3");
				Assert.Equal(3, fired.Count);

				// Switch: the same fork sends the pulse down one branch only.
				fired.Clear();
				fork.SetType(Node.Types.Switch);
				game.Type("frames 1");
				Assert.IsType<NodeSwitchBehvaiour>(fork.Behaviour);
				game.Type("key A\nwait 3");
				Assert.Equal(2, fired.Count);
			}
		}

		[Fact]
		public void EdgeRulesAndASerializeRoundTripThroughTheManagers()
		{
			List<string> fired;
			using(var game = PlayLevel(out fired))
			{
				var tiles = Main.GetManager<TileManager>();
				var nodes = Main.GetManager<NodeManager>();
				var edges = Main.GetManager<EdgeManager>();
				var sync = tiles.Tiles.Single(t => t.TileType == Tile.Types.Sync);
				var n1 = nodes.FindNodeByUID("l01-node-1");
				var n2 = nodes.FindNodeByUID("l01-node-2");

				// A Sync hub forces Instant, whatever kind is asked for.
				var fromSync = edges.AddEdge(sync.Hub, n1.Hub, Edge.Types.Forward);
				Assert.Equal(Edge.Types.Instant, fromSync.EdgeType);
				// The level's edges are locked in Play: neither a replacing AddEdge nor DeleteEdge removes them.
				var levelEdge = n1.Hub.FindEdge(n2.Hub);
				Assert.True(levelEdge.Locked);
				edges.DeleteEdge((IActor)n1, n2);
				Assert.Contains(levelEdge, edges.Edges);
				// An Instant edge that would close a loop becomes Forward and reports the feedback.
				int fedback = 0;
				edges.EdgeFedback += (a, b) => fedback++;
				edges.AddEdge(n1.Hub, n2.Hub, Edge.Types.Instant);
				var back = edges.AddEdge(n2.Hub, n1.Hub, Edge.Types.Instant);
				Assert.Equal(Edge.Types.Forward, back.EdgeType);
				Assert.Equal(1, fedback);
				// Add, then serialize and load back: the new node, its tile and the edges come back.
				var added = nodes.AddNode(Node.Types.RPlus, CellEntity.TransformCellToWorldFloor(new Vector3(1f, 0f, 1f))).node;
				edges.AddEdge(n2.Hub, added.Hub, Edge.Types.Forward);
				var tileData = tiles.Serialize();
				var nodeData = nodes.Serialize();
				var edgeData = edges.Serialize();
				int tileCount = tiles.Tiles.Count, nodeCount = nodes.Nodes.Count, edgeCount = edges.Edges.Count;
				Main.instance.SendMessageToChildren("OnLevelPreload", LevelManager.LevelLoadKind.LoadLevel);
				Assert.Empty(tiles.Tiles);
				Assert.Empty(nodes.Nodes);
				tiles.Deserialize(tileData);
				nodes.Deserialize(nodeData);
				edges.Deserialize(edgeData);
				Assert.Equal(tileCount, tiles.Tiles.Count);
				Assert.Equal(nodeCount, nodes.Nodes.Count);
				Assert.Equal(edgeCount, edges.Edges.Count);
				var again = nodes.FindNodeByUID(added.Identity.UID);
				Assert.Equal(Node.Types.RPlus, again.NodeType);
				Assert.IsType<NodeRPlusBehaviour>(again.Behaviour);
				Assert.Equal(Edge.Types.Forward, nodes.FindNodeByUID("l01-node-2").Hub.FindEdge(again.Hub).EdgeType);

				// Delete: the node and the edge to it go.
				nodes.DeleteNode(again);
				Assert.Null(nodes.Nodes.Find(n => n.Identity.UID == added.Identity.UID));
				Assert.Equal(edgeCount - 1, edges.Edges.Count);
			}
		}

		[Fact]
		public void TheInEngineSuiteRunsInTheGameScene()
		{
			using(var game = new TestGame(Host.Scenes.Game))
			{
				new GameObject("TestRunner").AddComponent<Unity3D_TestRunner>();
				string output = game.Type("frames 2");
				Assert.Contains("Tests run: 87, passed: 87, failed: 0", output);
			}
		}
	}
}
