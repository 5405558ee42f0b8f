using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The level editor: drawing on the board with the mouse, the draw modes and palette, undo and redo, the toolbars,
	/// the note grid, the rope wobble and the cursor, all typed on the console as a player would.
	/// </summary>
	public class EditorTests
	{
		const string Top = "Main/Canvas/Toolbar/Top/";
		const string Tools = "Main/Canvas/Toolbar/Tools/";

		// From the home screen's Create button: scene 1 opens in edit mode on a new level (a Sync tile at 0,0).
		static TestGame Editing()
		{
			var game = new TestGame(Scenes.Home);
			game.Type("click Home/Canvas/HomeView/Create\nwait 1");
			Assert.Equal(ViewController.Modes.Edit, Main.GetView<ViewController>().mode.Value);
			return game;
		}

		static NodeManager Nodes { get { return Main.GetManager<NodeManager>(); } }
		static TileManager Tiles { get { return Main.GetManager<TileManager>(); } }
		static EdgeManager Edges { get { return Main.GetManager<EdgeManager>(); } }
		static DrawManager Draw { get { return Main.GetManager<DrawManager>(); } }

		static IActor At(float x, float y) { return Tiles.FindActorByCellPos(new Vector3(x, 0, y)); }

		static Edge Link(float ax, float ay, float bx, float by)
		{
			return Edges.Edges.FirstOrDefault(e => e.HubA != null && e.HubB != null && e.HubA.Actor == At(ax, ay) && e.HubB.Actor == At(bx, by));
		}

		// The widgets of other parts sit at the screen's centre (cell 0,0), so the tests draw to the right of it:
		// a double click puts a relay node at 3,0, and the drag goes on from there over two empty cells.
		const string DoubleClickAt3 = "cell 3 0\npress\nrelease\npress\nrelease\nframes 30";
		const string DragRight = DoubleClickAt3 + "\ncell 3 0\npress\ncell 4 0\ncell 5 0\nrelease\nframes 2";
		const string CtrlZ = "down LeftControl\nkey Z\nup LeftControl";
		const string CtrlShiftZ = "down LeftControl\ndown LeftShift\nkey Z\nup LeftShift\nup LeftControl";

		[Fact]
		public void ADragDrawsPiecesAndLinksAndIsOneUndoStep()
		{
			using(var game = Editing())
			{
				var undo = Main.GetManager<UndoManager>();
				game.Type("key Period\n" + DragRight);
				Assert.Equal(Edge.Types.Default, Draw.lineMode.Value);
				Assert.Equal(3, Nodes.Nodes.Count);
				Assert.Equal(Edge.Types.Default, Link(3, 0, 4, 0).EdgeType);
				Assert.Equal(Edge.Types.Default, Link(4, 0, 5, 0).EdgeType);
				Assert.Same(At(5, 0), Draw.SelectedNode);
				Assert.True(undo.undoAvailable.Value);

				// The whole drag is one step; the double click before it is another.
				game.Type(CtrlZ);
				Assert.Single(Nodes.Nodes);
				Assert.Null(Link(3, 0, 4, 0));
				Assert.True(undo.redoAvailable.Value);

				game.Type(CtrlShiftZ);
				Assert.Equal(3, Nodes.Nodes.Count);
				Assert.NotNull(Link(4, 0, 5, 0));

				// The toolbar buttons do the same.
				game.Type("click " + Top + "Undo");
				Assert.Single(Nodes.Nodes);
				game.Type("click " + Top + "Redo");
				Assert.Equal(3, Nodes.Nodes.Count);
				game.Type("click " + Top + "Undo\nclick " + Top + "Undo");
				Assert.Empty(Nodes.Nodes);
				Assert.False(undo.undoAvailable.Value);
				Assert.False(GameHost.Find(Top + "Undo").GetComponent<UnityEngine.UI.Button>().interactable);
			}
		}

		[Fact]
		public void DrawingOverLinksReplacesErasesOrKeepsThem()
		{
			using(var game = Editing())
			{
				// The first link of a new level, from its Sync tile at the board's centre.
				game.Type("key Period\ncell 0 0\npress\ncell 1 0\ncell 1 0\nrelease\nwait 0.5");
				Assert.NotNull(Link(0, 0, 1, 0));
				Assert.Equal(ActorTypes.Node, At(1, 0).ActorType);
				game.Type(DragRight);

				// A step onto a link of another type replaces it: up, right, down, then across the 4,0-5,0 link.
				game.Type("key Slash\ncell 3 0\npress\ncell 3 1\ncell 3 1\ncell 4 1\ncell 4 0\ncell 5 0\nrelease\nframes 2");
				Assert.Equal(Edge.Types.Instant, Draw.lineMode.Value);
				Assert.NotNull(Link(4, 1, 4, 0));
				Assert.Equal(Edge.Types.Instant, Link(4, 0, 5, 0).EdgeType);

				// A first step across an existing link turns the drag into erasing, both ways.
				game.Type("cell 3 0\npress\ncell 4 0\ncell 4 0\nrelease\nframes 2");
				Assert.Null(Link(3, 0, 4, 0));
				Assert.Null(Link(4, 0, 3, 0));

				// A locked link is kept and shows a lock icon while the drag lasts.
				game.Type("key Period\ncell 3 0\npress\ncell 4 0\ncell 4 0\nrelease\nframes 2");
				var link = Link(3, 0, 4, 0);
				Assert.NotNull(link);
				link.Locked = true;
				game.Type("key Comma\ncell 3 0\npress\ncell 4 0\ncell 4 0");
				Assert.Single(Object.FindObjectsOfType<LockIcon>(), i => i.gameObject.activeInHierarchy);
				game.Type("release\nframes 2");
				Assert.Same(link, Link(3, 0, 4, 0));
				Assert.Equal(Edge.Types.Default, link.EdgeType);
				Assert.DoesNotContain(Object.FindObjectsOfType<LockIcon>(), i => i.gameObject.activeInHierarchy);

				// An erase that runs on into an empty cell ends there, and the next drag draws again.
				string erased = game.Type("cell 4 0\npress\ncell 5 0\ncell 5 0\ncell 6 0\ncell 6 0\nrelease\nframes 2");
				Assert.Null(Link(4, 0, 5, 0));
				Assert.DoesNotContain("Exception", erased);
			}
		}

		[Fact]
		public void DoubleClickAddsThePaletteKindOrReplacesAPiece()
		{
			using(var game = Editing())
			{
				game.Type("click Main/Canvas/BottomToolbar/Tiles/Row/Relay");
				Assert.Equal(ActorTypes.Tile, Draw.actorMode.Value);
				game.Type("cell 3 1\npress\nrelease\npress\nrelease\nframes 30");
				Assert.True(At(3, 1).Kind == Tile.Types.Relay);
				game.Type(CtrlZ);
				Assert.Null(At(3, 1));

				// On a piece, a double click replaces it with the palette's kind.
				game.Type("click Main/Canvas/BottomToolbar/Nodes/Relay\n" + DoubleClickAt3);
				Assert.True(At(3, 0).Kind == Node.Types.Relay);
				game.Type("click Main/Canvas/BottomToolbar/Nodes/Switch\n" + DoubleClickAt3);
				Assert.True(At(3, 0).Kind == Node.Types.Switch);
				game.Type(CtrlZ);
				Assert.True(At(3, 0).Kind == Node.Types.Relay);
				// The palette offers the tile kinds the game maps to a behaviour; each goes on a cell, replacing the one before.
				foreach(var kind in GameHost.Find("Main/Canvas/BottomToolbar/Tiles/Row").GetComponentsInChildren<TileTypeButton>().Where(b => b.data != Tile.Types.Map))
				{
					game.Type("click Main/Canvas/BottomToolbar/Tiles/Row/" + kind.name + "\ncell 3 1\npress\nrelease\npress\nrelease\nframes 30");
					Assert.True(At(3, 1).Kind == kind.data);
				}
				Assert.DoesNotContain("No Tile Behaviour mapped", game.Output);
				// The replaced node's instance, under the tile instance that the pool hands out again, gets no Update once reset.
				Assert.DoesNotContain("NullReferenceException", game.Output);
			}
		}

		[Fact]
		public void EraseMoveAltAndTheModeButtons()
		{
			using(var game = Editing())
			{
				game.Type(DragRight + "\nframes 30");
				game.Type("click " + Tools + "Erase\ncell 5 0\npress\nrelease\nframes 30");
				Assert.Equal(DrawManager.Modes.Erase, Draw.mode.Value);
				Assert.Equal(CursorIcons.Erase, Draw.cursor.Value);
				Assert.Null(At(5, 0));
				Assert.Equal(2, Nodes.Nodes.Count);

				game.Type("click Main/Canvas/Toolbar/DrawModes/Move\ncell 4 0\npress\ncell 4 1\ncell 4 2\nrelease\nframes 2");
				Assert.Equal(DrawManager.Modes.Move, Draw.mode.Value);
				Assert.Null(At(4, 0));
				Assert.True(At(4, 2).Kind == Node.Types.Relay);

				// Alt held in Create mode erases until it is released.
				game.Type("click " + Tools + "Create\ndown LeftAlt\nframes 2");
				Assert.Equal(DrawManager.Modes.Erase, Draw.mode.Value);
				game.Type("up LeftAlt\nframes 2");
				Assert.Equal(DrawManager.Modes.Create, Draw.mode.Value);

				// The line-mode buttons follow the keys, and the palette's line buttons set the line mode.
				game.Type("key Slash");
				Assert.True(GameHost.Find(Tools + "LineInstant/Bg").activeSelf);
				Assert.False(GameHost.Find(Tools + "LineForward/Bg").activeSelf);
				game.Type("click Main/Canvas/BottomToolbar/Lines/LineForward");
				Assert.Equal(Edge.Types.Forward, Draw.lineMode.Value);

				// A right click enables the kind on the level (its mark shows) without picking it; another disables it.
				var level = Main.GetManager<LevelManager>().CurrentLevel;
				game.Type("click Main/Canvas/BottomToolbar/Tiles/Row/Count right\nclick " + Tools + "LineInstant right");
				Assert.True(level.HasKind(Tile.Types.Count));
				Assert.True(level.HasKind(Edge.Types.Instant));
				Assert.True(GameHost.Find("Main/Canvas/BottomToolbar/Tiles/Row/Count/Enabled").activeSelf);
				Assert.True(GameHost.Find("Main/Canvas/BottomToolbar/Lines/LineInstant/Enabled").activeSelf);
				Assert.Equal(Edge.Types.Forward, Draw.lineMode.Value);
				Assert.NotEqual(Tile.Types.Count, Draw.tileMode.Value);
				game.Type("click Main/Canvas/BottomToolbar/Tiles/Row/Count right");
				Assert.False(level.HasKind(Tile.Types.Count));
				Assert.False(GameHost.Find("Main/Canvas/BottomToolbar/Tiles/Row/Count/Enabled").activeSelf);
			}
		}

		[Fact]
		public void TheInfoPanelCommandsAreUndoneOneByOne()
		{
			using(var game = Editing())
			{
				const string Info = "Main/Canvas/InfoPanel/";
				// A click on the new level's Sync tile selects it: the panel offers its trigger letter and shield.
				game.Type("cell 0 0\npress\nrelease\nwait 0.5");
				var sync = (INodeBehaviourTrigger)At(0, 0).Hub.Behaviour;
				Assert.Equal("A", sync.TriggerID.Value);
				game.Type("click " + Info + "Shield/toggle");
				Assert.True(sync.Shielded.Value);
				game.Type("click " + Info + "TriggerSelect/addTriggerButton\nframes 1\nkey D\nframes 1");
				Assert.Equal("D", sync.TriggerID.Value);
				Assert.True(GameHost.Find(Info + "TriggerSelect").activeSelf);

				// A Count tile from the palette: its count buttons (1 to 4; the first is 1).
				game.Type("click Main/Canvas/BottomToolbar/Tiles/Row/Count\ncell 3 1\npress\nrelease\npress\nrelease\nframes 30\ncell 3 1\npress\nrelease\nframes 2");
				var count = (INodeBehaviourNumeric)At(3, 1).Hub.Behaviour;
				int before = count.StartCount.Value;
				Assert.NotEqual(1, before);
				game.Type("click " + Info + "CountSelect/InfoCountButton");
				Assert.Equal(1, count.StartCount.Value);

				game.Type(CtrlZ);
				Assert.Equal(before, count.StartCount.Value);
				game.Type(CtrlZ);
				Assert.Null(At(3, 1));
				game.Type(CtrlZ);
				Assert.Equal("A", sync.TriggerID.Value);
				Assert.True(sync.Shielded.Value);
				game.Type(CtrlZ);
				Assert.False(sync.Shielded.Value);
				game.Type(CtrlShiftZ + "\n" + CtrlShiftZ);
				Assert.True(sync.Shielded.Value);
				Assert.Equal("D", sync.TriggerID.Value);

				// The track command: a second track added in the mixer, deleted with the mixer's delete button, and brought back.
				var tracks = Main.GetManager<TrackManager>();
				game.Type("click " + Top + "Mixer\nclick Main/Canvas/Mixer/Channels/Channel1/Select\nframes 1\nclick Main/Canvas/Mixer/AddNew/CX7\nframes 2");
				Assert.NotNull(tracks.FindTrackByID(1));
				game.Type("click Main/Canvas/Mixer/Delete");
				Assert.Null(tracks.FindTrackByID(1));
				game.Type(CtrlZ + "\nframes 2");
				Assert.NotNull(tracks.FindTrackByID(1));
			}
		}

		[Fact]
		public void TheViewModeLocksPiecesAndPicksTheDrawMode()
		{
			using(var game = Editing())
			{
				game.Type(DragRight);
				Assert.False(Link(4, 0, 5, 0).Locked);
				Main.GetView<ViewController>().SetViewMode(ViewController.Modes.Play);
				game.Type("frames 2");
				Assert.True(Link(4, 0, 5, 0).Locked);
				Assert.True(At(5, 0).Locked);
				Assert.Equal(DrawManager.Modes.Create, Draw.mode.Value);
				Assert.False(GameHost.Find("Main/Canvas/Toolbar").activeSelf);

				Main.GetView<ViewController>().SetViewMode(ViewController.Modes.Overworld);
				game.Type("frames 2");
				Assert.Equal(DrawManager.Modes.Select, Draw.mode.Value);
			}
		}

		[Fact]
		public void TheTopToolbarSavesResetsAndSwitchesPanels()
		{
			using(var game = Editing())
			{
				var toolbar = Main.GetView<ToolbarPModel>();
				var levels = Main.GetManager<LevelManager>();
				Assert.Equal(ToolbarPModel.ToolbarStates.Nil, toolbar.selectedState.Value);

				game.Type(DragRight);
				string saved = game.Type("click " + Top + "Save");
				string file = saved.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith(".cdl"));
				Assert.True(File.Exists(file));
				Assert.Contains(levels.CurrentLevel.name, file);

				game.Type("click " + Top + "Grid");
				Assert.Equal(ToolbarPModel.ToolbarStates.Editors, toolbar.selectedState.Value);
				Assert.True(GameHost.Find("Main/Canvas/Grid").activeSelf);
				game.Type("click Main/Canvas/Grid/Close");
				Assert.Equal(ToolbarPModel.ToolbarStates.Nil, toolbar.selectedState.Value);
				Assert.False(GameHost.Find("Main/Canvas/Grid").activeSelf);
				game.Type("click " + Top + "Mixer");
				Assert.Equal(ToolbarPModel.ToolbarStates.Mixer, toolbar.selectedState.Value);
				game.Type("click " + Top + "Files");
				Assert.Equal(ToolbarPModel.ToolbarStates.Levels, toolbar.selectedState.Value);
				game.Type("click " + Top + "SongSettings");
				Assert.True(toolbar.songSettingsVisible.Value);
				Assert.True(GameHost.Find(Top + "SongSettings/Bg").activeSelf);

				// Reset asks first: cancel keeps the drawing, confirm reloads the saved level.
				game.Type("cell 5 0\npress\ncell 5 1\ncell 5 1\nrelease\nframes 2");
				Assert.Equal(4, Nodes.Nodes.Count);
				game.Type("click " + Top + "Reset\nframes 2\nclick Main/Canvas/Dialog/cancelButton\nframes 2");
				Assert.Equal(4, Nodes.Nodes.Count);
				game.Type("click " + Top + "Reset\nframes 2\nclick Main/Canvas/Dialog/confirmButton\nframes 5");
				Assert.Equal(3, Nodes.Nodes.Count);

				game.Type("click " + Top + "Preview\nframes 5");
				Assert.Equal(ViewController.Modes.Play, Main.GetView<ViewController>().mode.Value);
				Assert.Equal(ToolbarPModel.ToolbarStates.Hidden, toolbar.selectedState.Value);
			}
		}

		[Fact]
		public void TheNoteGridAddsLengthensDeletesAndFollowsExpertMode()
		{
			using(var game = Editing())
			{
				// The grid shows one element per beat the track's nodes played on.
				// A Sync tile at 3,0 starts the walk through the nodes drawn from it.
				game.Type("click Main/Canvas/BottomToolbar/Tiles/Row/Sync\n" + DragRight.Replace(DoubleClickAt3, DoubleClickAt3 + "\nkey Comma") + "\nkey Space\nwait 4\nclick " + Top + "Grid\nframes 2");
				var grid = Main.GetView<GridPModel>();
				Assert.True(grid.gridElements.Count > 0);
				var element = grid.gridElements[0];
				var view = element.GetComponent<GridElementView>();
				var corners = new Vector3[4];
				view.grid.GetWorldCorners(corners);
				int rows = element.noteRange.Value.Count;
				Assert.True(rows >= 7);
				int top = element.noteRange.Value[rows - 1];

				// Press on the top row at the start of the measure, drag right: one note, lengthened to the grains it covers.
				float x = corners[0].x + 10, y = corners[1].y - 5;
				game.Type($"mouse {x} {y}\npress\nmouse {x + 20} {y}\nmouse {x + 60} {y}\nrelease\nframes 2");
				var note = element.noteList.Value.Single(n => n.midi == top);
				Assert.Equal(0, note.start);
				int grainTicks = Mathf.RoundToInt(Metronome.MeterToTicks(element.meter.Value) / element.grain.Value);
				Assert.Equal(0, note.length % grainTicks);
				Assert.True(note.length > grainTicks);

				// A tap on a note of the selected node deletes it.
				var noteButton = view.GetComponentsInChildren<GridNoteBtn>().Single(b => b.Data == note);
				var rect = (RectTransform)noteButton.transform;
				rect.GetWorldCorners(corners);
				game.Type($"mouse {corners[0].x + 2} {corners[1].y - 2}\npress\nrelease\nframes 2");
				Assert.DoesNotContain(note, element.noteList.Value);

				// Expert mode shows every note of the range (chromatic rows).
				game.Type("click Main/Canvas/Grid/Piano\nframes 2");
				Assert.True(grid.expertMode.Value);
				Assert.True(grid.noteRange.Value.Count > rows);
				Assert.Equal(Enumerable.Range(grid.noteRangeMin.Value, grid.noteRangeMax.Value - grid.noteRangeMin.Value + 1), grid.noteRange.Value);

				// Every free row takes a press across the column, its middle too: the node indicators sit above the rows.
				view.grid.GetWorldCorners(corners);
				var range = element.noteRange.Value;
				float rowHeight = (corners[1].y - corners[0].y) / range.Count;
				foreach(int midi in range.Where(m => element.noteList.Value.All(n => n.midi != m)).ToList())
				{
					game.Type($"mouse {(corners[0].x + corners[2].x) / 2} {corners[1].y - rowHeight * (range.Count - 0.5f - range.IndexOf(midi))}\npress\nrelease\nframes 2");
					Assert.Contains(element.noteList.Value, n => n.midi == midi);
				}

				// The meter button opens the meter picker; a pick sets the track's meter, the button's label and the lengths of
				// the notes that play (4 to 2 doubles them).
				var lengths = element.noteList.Value.Select(n => n.length).ToList();
				game.Type("click Main/Canvas/Grid/MeterButton");
				Assert.True(GameHost.Find("Main/Canvas/Grid/Meter").activeSelf);
				game.Type("click Main/Canvas/Grid/Meter/Meter2");
				Assert.Equal(2f, Main.GetManager<TrackManager>().GetSelectedTrack().meter.Value);
				Assert.False(GameHost.Find("Main/Canvas/Grid/Meter").activeSelf);
				Assert.Contains("MeterButton/Label: 1/2x", game.Type("text Main/Canvas/Grid"));
				Assert.Equal(lengths.Select(l => l * 2), element.noteList.Value.Select(n => n.length));
			}
		}

		[Fact]
		public void TheInfoPanelShowsTheSelectedNodesNotesAndEditsWhatPlays()
		{
			using(var game = Editing())
			{
				// A node linked from the new level's Sync tile, then selected: the info panel's note grid holds it, with the
				// rows of the note grid (which has been open once).
				game.Type("key Period\ncell 0 0\npress\ncell 1 0\ncell 1 0\nrelease\nwait 0.5\nclick " + Top + "Grid\nclick Main/Canvas/Grid/Close\ncell 1 0\npress\nrelease\nframes 2");
				var node = (Node)At(1, 0);
				var element = GameHost.Find("Main/Canvas/InfoPanel/NoteGrid").GetComponent<GridElementPModel>();
				Assert.Equal(new[] { node }, element.nodes.Value);
				Assert.Equal(node.notes.Count, element.noteList.Value.Count);

				// Play fires its note; a tap on the note in the panel deletes it, and the next walk fires nothing.
				int midi = node.notes[0].midi;
				Assert.Contains("[helm] note on slot=0 pitch=" + midi + " ", game.Type("key Space\nwait 2"));
				var corners = new Vector3[4];
				((RectTransform)GameHost.Find("Main/Canvas/InfoPanel/NoteGrid/Grid/GridNote").transform).GetWorldCorners(corners);
				game.Type($"mouse {corners[0].x + 2} {corners[1].y - 2}\npress\nrelease\nframes 2");
				Assert.Empty(element.noteList.Value);
				Assert.DoesNotContain("note on", game.Type("key Space\nwait 2"));
			}
		}

		[Fact]
		public void TheGridRangeKeepsAnOctaveAndIsCachedPerTrack()
		{
			using(var game = Editing())
			{
				game.Type(DragRight + "\nclick " + Top + "Grid\nframes 2");
				var grid = Main.GetView<GridPModel>();
				var all = grid.noteRangeAll.Value;
				Assert.NotEmpty(all);
				int mid = all[all.Count / 2];
				grid.SetRangeMin(mid);
				Assert.Equal(mid, grid.noteRangeMin.Value);
				Assert.True(grid.noteRangeMax.Value - grid.noteRangeMin.Value >= 12);

				// A drag of the min handle down the range strip takes in lower notes: more rows are shown.
				int rows = grid.noteRange.Value.Count;
				var corners = new Vector3[4];
				game.Type("frames 2");
				((RectTransform)GameHost.Find("Main/Canvas/Grid/Range/MinHandle").transform).GetWorldCorners(corners);
				float x = corners[0].x + 10, y = (corners[0].y + corners[1].y) / 2;
				game.Type($"mouse {x} {y}\npress\nmouse {x} {y - 20}\nmouse {x} {y - 40}\nrelease\nframes 2");
				Assert.True(grid.noteRangeMin.Value < mid);
				Assert.True(grid.noteRange.Value.Count > rows);

				grid.SetRangeMax(mid);
				Assert.True(grid.noteRangeMax.Value - grid.noteRangeMin.Value >= 12);
				Assert.Equal(grid.noteRangeMin.Value, Main.GetManager<TrackManager>().GetSelectedTrack().gridCache.rangeMin);
				Assert.True(Main.GetManager<TrackManager>().GetSelectedTrack().gridCache.initialized);
				Assert.True(grid.noteRange.Value.All(n => n >= grid.noteRangeMin.Value && n <= grid.noteRangeMax.Value));
			}
		}

		[Fact]
		public void NodesHangOnRopesFromAnchorsThatFollowThem()
		{
			using(var game = Editing())
			{
				game.Type(DragRight + "\nframes 10");
				var anchors = Object.FindObjectsOfType<VerletNodeAnchor>().Where(a => a.gameObject.activeInHierarchy && a.Node != null).ToList();
				Assert.Equal(3, anchors.Count);
				var node = Nodes.Nodes[0];
				var point = node.instance.VerletPoint;
				var anchor = anchors.Single(a => a.Node == node);
				Assert.True(anchor.Point.isFixed);
				Assert.Equal(0f, node.instance.GetVelocity(), 3);

				// A push (what TestVerlet does) sets the point moving on its rope.
				point.Trigger();
				game.Type("frames 1");
				Assert.True(node.instance.GetVelocity() > 0.01f);

				// A deleted node lets its anchor go.
				game.Type("click " + Tools + "Erase\ncell 3 0\npress\nrelease\nframes 2");
				Assert.Null(anchor.Node);
				Assert.Equal(2, Object.FindObjectsOfType<VerletNodeAnchor>().Count(a => a.gameObject.activeInHierarchy));
			}
		}
	}
}
