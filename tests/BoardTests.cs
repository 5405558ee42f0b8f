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

		/// <summary>A cleared board on the game scene in Play, built piece by piece through the managers, and what the walk fires.</summary>
		sealed class Board : System.IDisposable
		{
			public readonly TestGame game;
			public readonly TileManager tiles;
			public readonly NodeManager nodes;
			public readonly EdgeManager edges;
			public readonly GraphManager graph;
			public readonly List<string> fired;

			public Board()
			{
				game = PlayLevel(out fired);
				tiles = Main.GetManager<TileManager>();
				nodes = Main.GetManager<NodeManager>();
				edges = Main.GetManager<EdgeManager>();
				graph = Main.GetManager<GraphManager>();
				foreach(var node in nodes.Nodes.ToList()) nodes.DeleteNode(node);
				foreach(var tile in tiles.Tiles.ToList()) tile.Destroy();
				game.Type("frames 2");
			}

			static Vector3 World(int x, int z) { return CellEntity.TransformCellToWorldFloor(new Vector3(x, 0f, z)); }

			public Tile Tile(Tile.Types type, int x, int z) { return tiles.AddTile(type, World(x, z)); }
			public Node Node(Node.Types type, int x, int z) { return nodes.AddNode(type, World(x, z)).node; }
			public Edge Link(IActor a, IActor b, Edge.Types kind = Edge.Types.Forward) { return edges.AddEdge(a.Hub, b.Hub, kind); }

			/// <summary>Sends the sync message A (as the Sync tile's key does) and runs for the given beats; returns the fires by uid.</summary>
			public List<string> Play(float beats, string trigger = "A")
			{
				fired.Clear();
				graph.SendSyncMesssage(trigger);
				game.Type("wait " + (beats * 60f / Main.GetManager<Metronome>().bpm).ToString(System.Globalization.CultureInfo.InvariantCulture));
				var result = fired.ToList();
				graph.StopWalk();
				game.Type("frames 2");
				return result;
			}

			/// <summary>How many times a node fired in the last play.</summary>
			public static int Count(List<string> fires, Node node) { return fires.Count(f => f.StartsWith(node.Identity.UID + "@")); }

			public void Dispose() { game.Dispose(); }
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

				// Level 01 ships without its middle line (the tutorial's lesson): the player draws it first.
				game.Type(ScreensTests.CloseWelcome + "\n" + ScreensTests.DrawFirstLine);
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
				var goal = tiles.Tiles.Single(t => t.TileType == Tile.Types.Out);
				var n1 = nodes.FindNodeByUID("l01-node-1");
				var n2 = nodes.FindNodeByUID("l01-node-2");

				// A Sync hub forces Instant, whatever kind is asked for.
				var fromSync = edges.AddEdge(sync.Hub, n1.Hub, Edge.Types.Forward);
				Assert.Equal(Edge.Types.Instant, fromSync.EdgeType);
				// The level's edges are locked in Play: neither a replacing AddEdge nor DeleteEdge removes them.
				var levelEdge = n2.Hub.FindEdge(goal.Hub);
				Assert.True(levelEdge.Locked);
				edges.DeleteEdge((IActor)n2, goal);
				Assert.Contains(levelEdge, edges.Edges);
				// An Instant edge that would close a loop (sync -> n1 -> n2 -> sync) becomes Forward and reports the feedback.
				int fedback = 0;
				edges.EdgeFedback += (a, b) => fedback++;
				edges.AddEdge(n1.Hub, n2.Hub, Edge.Types.Instant);
				var back = edges.AddEdge(n2.Hub, sync.Hub, Edge.Types.Instant);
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

		/// <summary>The beats (of 960 ticks, counted from the first fire) at which a node fired in a play.</summary>
		static List<int> Beats(List<string> fires, Node node)
		{
			var ticks = fires.Select(f => int.Parse(f.Substring(f.IndexOf('@') + 1))).ToList();
			int first = ticks.Min();
			return fires.Where(f => f.StartsWith(node.Identity.UID + "@")).Select(f => (int.Parse(f.Substring(f.IndexOf('@') + 1)) - first + 480) / 960).ToList();
		}

		[Fact]
		public void CountCooldownAndTimerTilesMeterTheGeneratorsBeat()
		{
			using(var b = new Board())
			{
				// A Generator fires every beat into n1; n1 feeds a Count of 3, a Cooldown of 2 and a Timer of 2, each into its own node.
				var n1 = b.Node(Node.Types.Relay, 1, 0);
				b.Link(b.Tile(Tile.Types.Generator, 0, 0), n1);
				var count = b.Tile(Tile.Types.Count, 2, 0);
				var cooldown = b.Tile(Tile.Types.Cooldown, 2, 1);
				var timer = b.Tile(Tile.Types.Timer, 2, 2);
				((TileCountBehaviour)count.Behaviour).SetCount(3);
				((TileCooldownBehaviour)cooldown.Behaviour).SetCount(2);
				((TileTimerBehaviour)timer.Behaviour).SetCount(2);
				var afterCount = b.Node(Node.Types.Relay, 3, 0);
				var afterCooldown = b.Node(Node.Types.Relay, 3, 1);
				var afterTimer = b.Node(Node.Types.Relay, 3, 2);
				b.Link(n1, count); b.Link(count, afterCount);
				b.Link(n1, cooldown); b.Link(cooldown, afterCooldown);
				b.Link(n1, timer); b.Link(timer, afterTimer);

				var fires = b.Play(10);
				Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, Beats(fires, n1));
				// Count: every third pulse (pulses reach it on beats 1, 2, 3...; it fires on the 3rd and 6th, one beat on).
				Assert.Equal(new[] { 4, 7 }, Beats(fires, afterCount));
				// Cooldown: a pulse passes, then the tile is shut for 2 beats.
				Assert.Equal(new[] { 2, 4, 6, 8 }, Beats(fires, afterCooldown));
				// Timer: a pulse arms it, it fires 2 beats later (pulses while armed are dropped) and re-arms from the pulse of that beat.
				Assert.Equal(new[] { 4, 6, 8 }, Beats(fires, afterTimer));
				// Stop puts the tiles back to their start values.
				Assert.Equal(3, ((TileCountBehaviour)count.Behaviour).count.Value);
				Assert.False(((TileTimerBehaviour)timer.Behaviour).bitOn.Value);
			}
		}

		[Fact]
		public void AndGatesNeedTwoPulsesAtOnceXorExactlyOneAndNandRunsOnItsOwn()
		{
			using(var b = new Board())
			{
				// n1 splits into n2 and n3 (one beat each) and into n5 -> n6 (two beats): n2+n3 meet, n3+n6 miss by a beat.
				var sync = b.Tile(Tile.Types.Sync, 0, 0);
				var n1 = b.Node(Node.Types.Relay, 1, 0);
				var n2 = b.Node(Node.Types.Relay, 2, 0);
				var n3 = b.Node(Node.Types.Relay, 2, 1);
				var n5 = b.Node(Node.Types.Relay, 2, 3);
				var n6 = b.Node(Node.Types.Relay, 3, 3);
				b.Link(sync, n1); b.Link(n1, n2); b.Link(n1, n3); b.Link(n1, n5); b.Link(n5, n6);
				var andTile = b.Tile(Tile.Types.NodeAnd, 3, 0);
				var afterAndTile = b.Node(Node.Types.Relay, 4, 0);
				var andMissed = b.Tile(Tile.Types.NodeAnd, 4, 3);
				var afterAndMissed = b.Node(Node.Types.Relay, 5, 3);
				b.Link(n2, andTile); b.Link(n3, andTile); b.Link(andTile, afterAndTile);
				b.Link(n6, andMissed); b.Link(n3, andMissed); b.Link(andMissed, afterAndMissed);
				// The And and XOR nodes on the same inputs: And fires when both arrive, XOR only when one arrives alone.
				var andNode = b.Node(Node.Types.And, 3, 1);
				var xorBoth = b.Node(Node.Types.XOR, 3, 2);
				var xorAlone = b.Node(Node.Types.XOR, 4, 2);
				b.Link(n2, andNode); b.Link(n3, andNode);
				b.Link(n2, xorBoth); b.Link(n3, xorBoth);
				b.Link(n6, xorAlone); b.Link(n3, xorAlone);
				// NAND with no inputs fires every beat on its own; fed by two pulses at once it holds.
				var nand = b.Node(Node.Types.NAND, 6, 0);
				var afterNand = b.Node(Node.Types.Relay, 7, 0);
				b.Link(nand, afterNand);

				var fires = b.Play(5);
				Assert.Equal(new[] { 1 }, Beats(fires, n2));
				Assert.Equal(new[] { 3 }, Beats(fires, afterAndTile));
				Assert.Empty(Beats(fires, afterAndMissed));
				Assert.Equal(new[] { 2 }, Beats(fires, andNode));
				Assert.Empty(Beats(fires, xorBoth));
				Assert.Equal(new[] { 2, 3 }, Beats(fires, xorAlone));
				// NAND with no inputs: its first Mark (before a whole beat has passed) marks nothing, so its graph ends at once, as written.
				Assert.Empty(Beats(fires, afterNand));
			}
		}

		[Fact]
		public void SwitchProgramStateAndReverseNodesRouteAGeneratorsPulses()
		{
			using(var b = new Board())
			{
				var n1 = b.Node(Node.Types.Relay, 1, 0);
				b.Link(b.Tile(Tile.Types.Generator, 0, 0), n1);
				var sw = b.Node(Node.Types.Switch, 2, 0);
				var swA = b.Node(Node.Types.Relay, 3, 0);
				var swB = b.Node(Node.Types.Relay, 3, 1);
				var program = b.Node(Node.Types.Program, 2, 2);
				var progA = b.Node(Node.Types.Relay, 3, 2);
				var progB = b.Node(Node.Types.Relay, 3, 3);
				var state = b.Node(Node.Types.State, 2, 4);
				var afterState = b.Node(Node.Types.Relay, 3, 4);
				var reverse = b.Node(Node.Types.Reverse, 2, 5);
				var afterReverse = b.Node(Node.Types.Relay, 3, 5);
				b.Link(n1, sw); b.Link(sw, swA); b.Link(sw, swB);
				b.Link(n1, program); b.Link(program, progA); b.Link(program, progB);
				b.Link(n1, state); b.Link(state, afterState);
				b.Link(n1, reverse); b.Link(reverse, afterReverse);

				var fires = b.Play(9);
				// Switch: each pulse takes the next output in turn.
				Assert.Equal(new[] { 2, 4, 6 }, Beats(fires, swA));
				Assert.Equal(new[] { 3, 5, 7 }, Beats(fires, swB));
				// Program with its limit of 1: every pulse takes the second output.
				Assert.Empty(Beats(fires, progA));
				Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, Beats(fires, progB));
				// State: the first pulse arms it, the next fires it.
				Assert.Equal(new[] { 2, 4, 6 }, Beats(fires, state));
				Assert.Equal(new[] { 3, 5, 7 }, Beats(fires, afterState));
				// Reverse fed on a Forward edge (its reverse AntiForward) sends on through every output.
				Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, Beats(fires, afterReverse));
			}
		}

		[Fact]
		public void SendTriggerRelayAndKillTilesThroughTheBuses()
		{
			using(var b = new Board())
			{
				// Sync A -> n1 -> Send "B": the Sync tile keyed B starts its own walk when the pulse arrives.
				var n1 = b.Node(Node.Types.Relay, 1, 0);
				b.Link(b.Tile(Tile.Types.Sync, 0, 0), n1);
				var send = b.Tile(Tile.Types.Send, 2, 0);
				((TileSendBehaviour)send.Behaviour).Key = "B";
				b.Link(n1, send);
				var syncB = b.Tile(Tile.Types.Sync, 0, 3);
				((TileSyncBehaviour)syncB.Behaviour).Key = "B";
				var n2 = b.Node(Node.Types.Relay, 1, 3);
				b.Link(syncB, n2);
				// A Trigger tile fires with the sync message; a Relay tile passes the pulse on.
				var n3 = b.Node(Node.Types.Relay, 1, 5);
				var relay = b.Tile(Tile.Types.Relay, 2, 5);
				var n4 = b.Node(Node.Types.Relay, 3, 5);
				b.Link(b.Tile(Tile.Types.Trigger, 0, 5), n3); b.Link(n3, relay); b.Link(relay, n4);
				// A Generator keeps a node busy until the Kill tile, reached from n4, stops the whole walk.
				var busy = b.Node(Node.Types.Relay, 1, 8);
				b.Link(b.Tile(Tile.Types.Generator, 0, 8), busy);
				var kill = b.Tile(Tile.Types.Kill, 4, 5);
				b.Link(n4, kill);
				int stopped = 0;
				b.graph.Stopped += () => stopped++;

				var fires = b.Play(10);
				Assert.Equal(new[] { 0 }, Beats(fires, n1));
				Assert.Equal(new[] { 1 }, Beats(fires, n2));
				Assert.Equal(new[] { 1 }, Beats(fires, n3));
				Assert.Equal(new[] { 3 }, Beats(fires, n4));
				// The kill lands on beat 4: the stop is dispatched with the sounds scheduled ahead, so the generator's node fires up to beat 5 and no more.
				Assert.InRange(Beats(fires, busy).Max(), 4, 5);
				Assert.Equal(1, stopped);
			}
		}

		[Fact]
		public void InfoLabelsAndMovingAndDeletingPiecesThroughTheManagers()
		{
			using(var b = new Board())
			{
				var sync = b.Tile(Tile.Types.Sync, 0, 0);
				var n1 = b.Node(Node.Types.Relay, 1, 0);
				var n2 = b.Node(Node.Types.Relay, 2, 0);
				b.Link(sync, n1); b.Link(n1, n2);
				b.game.Type("frames 2");

				// Info labels: off by default, on for tiles and nodes through NodeManager.SetShowInfo.
				Assert.False(sync.instance.infoText.gameObject.activeSelf);
				b.nodes.SetShowInfo(true);
				b.game.Type("frames 1");
				Assert.True(sync.instance.infoText.gameObject.activeSelf);
				Assert.True(n1.instance.infoLabel.gameObject.activeSelf);
				Assert.StartsWith("Sync \nIs. " + sync.IslandID.Value + " \nTr. 0", sync.instance.infoText.text);
				Assert.Contains("\nIs. " + n1.IslandID.Value, n1.instance.infoLabel.text);
				b.nodes.SetShowInfo(false);
				Assert.False(sync.instance.infoText.gameObject.activeSelf);

				// Move: the node's tile goes to the free cell, carrying the node; an occupied cell is refused.
				var tile2 = n2.Tile;
				b.tiles.UpdateTilePos(tile2, CellEntity.TransformCellToWorldFloor(new Vector3(2f, 0f, 2f)));
				Assert.Same(tile2, b.tiles.FindTileByCellPos(new Vector3(2f, 0f, 2f)));
				Assert.Null(b.tiles.FindTileByCellPos(new Vector3(2f, 0f, 0f)));
				Assert.Same(n2, b.nodes.FindNodeByCellPos(new Vector3(2f, 0f, 2f)));
				b.tiles.UpdateTilePos(tile2, CellEntity.TransformCellToWorldFloor(new Vector3(1f, 0f, 0f)));
				Assert.Same(tile2, b.tiles.FindTileByCellPos(new Vector3(2f, 0f, 2f)));
				Assert.Equal(new[] { 1 }, Beats(b.Play(3), n2));

				// Delete: a node goes with its edges; a tile goes with its node.
				int edgeCount = b.edges.Edges.Count;
				b.nodes.DeleteNode(n2);
				b.game.Type("frames 2");
				Assert.DoesNotContain(b.nodes.Nodes, n => ReferenceEquals(n, n2));
				Assert.Equal(edgeCount - 1, b.edges.Edges.Count);
				n1.Tile.Destroy();
				b.game.Type("frames 2");
				Assert.DoesNotContain(b.nodes.Nodes, n => ReferenceEquals(n, n1));
				Assert.Null(b.tiles.FindTileByCellPos(new Vector3(1f, 0f, 0f)));
				Assert.Equal(new[] { sync }, b.tiles.Tiles.Where(t => t.TileType != Tile.Types.Blank));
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

		[Fact]
		public void TheKillSequenceTilePassesOnTheExpectedKeysAndKillsTheWalkOnAnyOther()
		{
			using(var b = new Board())
			{
				// Sync A -> n1 -> Kill-sequence -> n2; n1 also starts the loop n3 -> n4 -> n5 -> n3, which keeps this graph walking,
				// and a Generator keeps its own node busy until the walk is stopped.
				var n1 = b.Node(Node.Types.Relay, 1, 0);
				b.Link(b.Tile(Tile.Types.Sync, 0, 0), n1);
				var sequenceTile = b.Tile(Tile.Types.KillSequence, 2, 0);
				var sequence = (Cadence.Tiles.TileKillSequenceBehaviour)sequenceTile.Behaviour;
				var n2 = b.Node(Node.Types.Relay, 3, 0);
				b.Link(n1, sequenceTile); b.Link(sequenceTile, n2);
				var n3 = b.Node(Node.Types.Relay, 1, 1);
				var n4 = b.Node(Node.Types.Relay, 2, 1);
				var n5 = b.Node(Node.Types.Relay, 2, 2);
				b.Link(n1, n3); b.Link(n3, n4); b.Link(n4, n5); b.Link(n5, n3);
				var busy = b.Node(Node.Types.Relay, 1, 5);
				b.Link(b.Tile(Tile.Types.Generator, 0, 5), busy);
				// Its kill edge goes to the graph's kill bus, and a Virtual edge brings it the sync bus.
				Assert.Contains(sequenceTile.Hub.KillOut, e => e.HubB == b.graph.BusKill.Hub);
				Assert.Contains(sequenceTile.Hub.EdgesInput, e => e.HubA == b.graph.BusSync.Hub && e.EdgeType == Edge.Types.Virtual);

				// The default sequence "A": the pulse reaches the tile on beat 1, the key A is live, and the pulse goes on to n2.
				var fires = b.Play(7);
				Assert.Equal(new[] { 2 }, Beats(fires, n2));
				Assert.Contains(6, Beats(fires, busy));
				Assert.Equal(new[] { 1, 4 }, Beats(fires, n3));
				// "A","A": one beat per entry, so n2 fires a beat later.
				sequence.SetTriggers(new List<string> { "A", "A" });
				Assert.Equal(2, sequence.StartCount.Value);
				Assert.Equal(new[] { 3 }, Beats(b.Play(7), n2));
				// A sequence over the limit is refused and the last one is kept.
				sequence.SetTriggers(new List<string> { "A", "A", "A", "A", "A" });
				Assert.Equal(new List<string> { "A", "A" }, sequence.GetSequence());
				// A snapshot (as the undo of a replace keeps) holds its sequence through edits of the tile it restores.
				var snapshot = sequence.Serialize();
				sequence.SetCount(3);
				sequence.Deserialize(snapshot);
				sequence.SetCount(1);
				sequence.Deserialize(snapshot);
				Assert.Equal(new List<string> { "A", "A" }, sequence.GetSequence());

				// "B" while A is the key on the bus: the check fails on beat 1, the kill message lands a quarter beat later
				// and stops the whole walk on the next beat: n2 never fires, the loop and the generator's node stop.
				sequence.SetTriggers(new List<string> { "B" });
				int stopped = 0;
				b.graph.Stopped += () => stopped++;
				b.fired.Clear();
				b.graph.SendSyncMesssage("A");
				b.game.Type("wait 3.5");
				Assert.False(b.graph.Playing);
				Assert.Equal(1, stopped);
				fires = b.fired.ToList();
				Assert.Empty(Beats(fires, n2));
				Assert.InRange(Beats(fires, busy).Max(), 1, 3);
				Assert.InRange(Beats(fires, n3).Count + Beats(fires, n4).Count, 0, 2);
				Assert.Equal("A", sequence.CurrentGraphId());
			}
		}

		[Fact]
		public void IslandsHaveTheirOwnKillBusAndAnotherSyncKeyKillsTheLatchedIsland()
		{
			using(var b = new Board())
			{
				var islands = Main.GetManager<IslandManager>();
				// Island 1: Sync A and the loop n1 -> n2 -> n3 -> n1 on cells next to each other; island 2 the same with Sync B, two rows away.
				var syncA = b.Tile(Tile.Types.Sync, 0, 0);
				var n1 = b.Node(Node.Types.Relay, 1, 0);
				var n2 = b.Node(Node.Types.Relay, 2, 0);
				var n3 = b.Node(Node.Types.Relay, 2, 1);
				b.Link(syncA, n1); b.Link(n1, n2); b.Link(n2, n3); b.Link(n3, n1);
				var syncB = b.Tile(Tile.Types.Sync, 0, 4);
				((TileSyncBehaviour)syncB.Behaviour).Key = "B";
				var m1 = b.Node(Node.Types.Relay, 1, 4);
				var m2 = b.Node(Node.Types.Relay, 2, 4);
				var m3 = b.Node(Node.Types.Relay, 2, 5);
				b.Link(syncB, m1); b.Link(m1, m2); b.Link(m2, m3); b.Link(m3, m1);

				// Neighbouring tiles share an island; each island is joined to the graph's kill bus, and each Sync tile to its island's bus.
				Island islandA = syncA.Island, islandB = syncB.Island;
				Assert.NotSame(islandA, islandB);
				Assert.Equal(new[] { islandA.islandID.Value }, new[] { n1, n2, n3 }.Select(n => n.IslandID.Value).Distinct());
				Assert.Equal(new[] { islandB.islandID.Value }, new[] { m1, m2, m3 }.Select(n => n.IslandID.Value).Distinct());
				Assert.Equal(2, islands.Islands.Count);
				Assert.Equal(4, islandA.tiles.Count);
				Assert.Contains(b.graph.BusKill.Hub.KillOut, e => e.HubB == islandA.killBus.Hub);
				Assert.Contains(b.graph.BusKill.Hub.KillOut, e => e.HubB == islandB.killBus.Hub);
				Assert.Equal(new[] { islandA.killBus.Hub }, syncA.Hub.KillOut.Select(e => e.HubB));
				Assert.Equal(new[] { islandB.killBus.Hub }, syncB.Hub.KillOut.Select(e => e.HubB));

				// A plays island 1, one node a beat. B, sent 1.25 s later, is stamped with the walk's tick (ahead of the fires by the
				// lookahead) and starts island 2 on beat 2; Sync A, latched, sees another key and kills its own island on that beat, so
				// n3 stays silent. A again, 2 s later, restarts island 1 on beat 5 and Sync B kills island 2 (m1 is silent on beat 5).
				b.fired.Clear();
				b.graph.SendSyncMesssage("A");
				b.game.Type("wait 1.25");
				b.graph.SendSyncMesssage("B");
				b.game.Type("wait 2");
				b.graph.SendSyncMesssage("A");
				b.game.Type("wait 1.5");
				var fires = b.fired.ToList();
				Assert.True(b.graph.Playing);
				b.graph.StopWalk();
				var islandOne = Beats(fires, n1).Concat(Beats(fires, n2)).Concat(Beats(fires, n3)).OrderBy(x => x);
				var islandTwo = Beats(fires, m1).Concat(Beats(fires, m2)).Concat(Beats(fires, m3)).OrderBy(x => x);
				Assert.Equal(new[] { 0, 1, 5, 6, 7 }, islandOne);
				Assert.Equal(new[] { 2, 3, 4 }, islandTwo);
				Assert.Equal(new[] { 0, 5 }, Beats(fires, n1));
				Assert.Equal(new[] { 2 }, Beats(fires, m1));

				// Tiles laid between them merge the islands: the emptied island is disposed with its kill edge, and Sync B's kill edge
				// follows its tile to the merged island.
				var busA = islandA.killBus.Hub;
				var busB = islandB.killBus.Hub;
				for(int z = 1; z < 4; z++) b.Tile(Tile.Types.Blank, 0, z);
				Assert.Same(syncA.Island, syncB.Island);
				Assert.Single(islands.Islands);
				var merged = syncA.Island.killBus.Hub;
				var gone = merged == busA ? busB : busA;
				Assert.DoesNotContain(b.graph.BusKill.Hub.KillOut, e => e.HubB == gone);
				Assert.Contains(b.graph.BusKill.Hub.KillOut, e => e.HubB == merged);
				Assert.Equal(new[] { merged }, syncB.Hub.KillOut.Select(e => e.HubB));
				Assert.Equal(new[] { merged }, syncA.Hub.KillOut.Select(e => e.HubB));
			}
		}

		[Fact]
		public void HoveringAPressablePieceAsksForTheHandCursor()
		{
			using(var game = new TestGame(Host.Scenes.Home))
			{
				// The editor's new level, in Create mode: a Sync tile and a node are added next to each other, right of the screen's centre.
				game.Type("click Home/Canvas/HomeView/Create\nwait 1");
				var draw = Main.GetManager<DrawManager>();
				var tiles = Main.GetManager<TileManager>();
				var sync = tiles.AddTile(Tile.Types.Sync, CellEntity.TransformCellToWorldFloor(new Vector3(3f, 0f, 0f)));
				Main.GetManager<NodeManager>().AddNode(Node.Types.Relay, CellEntity.TransformCellToWorldFloor(new Vector3(4f, 0f, 0f)));
				var cat = (TileOutGraphic)tiles.AddTile(Tile.Types.Out, CellEntity.TransformCellToWorldFloor(new Vector3(5f, 0f, 0f))).instance.GetComponentInChildren(typeof(TileOutGraphic));
				game.Type("frames 2");

				// The Sync tile's button gives the hand cursor; a node, the sleeping cat and the empty floor give the default.
				game.Type("cell 3 0\nframes 2");
				Assert.Equal(CursorIcons.Move, draw.cursor.Value);
				game.Type("cell 4 0\nframes 2");
				Assert.Equal(CursorIcons.Select, draw.cursor.Value);
				game.Type("cell 3 0\nframes 2\ncell 5 0\nframes 2");
				Assert.False(cat.actorLocator.hasCustomCursor);
				Assert.Equal(CursorIcons.Select, draw.cursor.Value);
				game.Type("cell 3 0\nframes 2\ncell 7 0\nframes 2");
				Assert.Equal(CursorIcons.Select, draw.cursor.Value);
				// The button's hit area belongs to the tile: it is what a click there selects.
				game.Type("cell 3 0\npress\nrelease\nwait 0.5");
				Assert.Same(sync, draw.activeSelection.Value);
			}
		}
	}
}
