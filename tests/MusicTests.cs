using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MusicTests
	{
		// Level 01 "First Light": Sync -> n1 (60) -> n2 (64) -> Out (n1 -> n2 is the line the player draws), 90 bpm, C major, one HELM track (slot 0).
		static TestGame PlayFirstLevel()
		{
			var game = new TestGame(Scenes.Home);
			game.Type("click Home/Canvas/HomeView/Play\nframes 10");
			return game;
		}

		// The editor on a new level (a Sync tile at 0,0), as the home screen's Create button opens it.
		static TestGame CreateLevel()
		{
			var game = new TestGame(Scenes.Home);
			game.Type("click Home/Canvas/HomeView/Create\nframes 10");
			return game;
		}

		// The mixer opened from the editor's top bar, with CX7 added on channel 2 (track 1).
		static string AddCX7OnChannel2(TestGame game)
		{
			game.Type("click Main/Canvas/Toolbar/Top/Mixer\nframes 2");
			return game.Type("click Main/Canvas/Mixer/Channels/Channel1/Select\nclick Main/Canvas/Mixer/AddNew/CX7");
		}

		// The pointer put on the middle of a UI element, as a player would.
		static string PointAt(string path)
		{
			var corners = new Vector3[4];
			((RectTransform)GameHost.Find(path).transform).GetWorldCorners(corners);
			var centre = (corners[0] + corners[2]) / 2f;
			return $"mouse {centre.x} {centre.y}";
		}

		static Node[] TrackNodes(int trackID)
		{
			var nodes = Main.GetManager<TrackManager>().FindTrackByID(trackID).nodes;
			return Enumerable.Range(0, nodes.Count).Select(i => nodes[i]).ToArray();
		}

		[Fact]
		public void APlayingWalkPlaysItsNotesOnTheBeatAndStopDropsPendingNoteOns()
		{
			using(var game = PlayFirstLevel())
			{
				Assert.True(90f == Main.GetManager<AudioManager>().BPM, game.Output);
				// Level 01 ships without the line n1 -> n2 (the tutorial's lesson): the player draws it first.
				game.Type(ScreensTests.CloseWelcome + "\n" + ScreensTests.DrawFirstLine);
				string first = game.Type("key Space\nwait 0.5");
				Assert.Contains("[helm] note on slot=0 pitch=60 vel=1", first);
				Assert.DoesNotContain("pitch=64", first);
				// One beat at 90 bpm is 0.667 s: the first note ends as the second starts.
				string second = game.Type("wait 0.5");
				int off60 = second.IndexOf("[helm] note off slot=0 pitch=60");
				int on64 = second.IndexOf("[helm] note on slot=0 pitch=64 vel=1");
				Assert.True(off60 >= 0 && on64 > off60, second);

				// Stopping flushes: the pending note-off still sounds, nothing new starts.
				string stopped = game.Type("key Space\nwait 2");
				Assert.False(Main.GetManager<Metronome>().playing);
				Assert.DoesNotContain("note on", stopped);
			}
		}

		[Fact]
		public void ANodeIsAuditionedAtOnceWhileStoppedAndTempoClampsForListeners()
		{
			using(var game = PlayFirstLevel())
			{
				var audio = Main.GetManager<AudioManager>();
				var node = TrackNodes(0).First(n => n.GetNote() == 64);
				audio.PlaySound(node);
				string heard = game.Type("frames 2");
				Assert.Contains("[helm] note on slot=0 pitch=64 vel=1", heard);
				Assert.DoesNotContain("note off", heard);
				Assert.Contains("[helm] note off slot=0 pitch=64", game.Type("wait 0.7"));

				// Out-of-range tempos are clamped for the metronome, Helm and the tempo view alike.
				audio.BPM = 300f;
				Assert.Equal(220f, Main.GetManager<Metronome>().bpm);
				Assert.Equal(220f, Main.GetView<TempoPModel>().bpm.Value);
				audio.BPM = 10f;
				Assert.Equal(40f, Main.GetView<TempoPModel>().bpm.Value);
			}
		}

		[Fact]
		public void TheTempoSliderRoundsSnapsWithShiftAndSetsTheDelay()
		{
			using(var game = CreateLevel())
			{
				// The tool palette's tempo slider, at the bottom-right while editing, spans 40..220 over 360 px
				// from x=1520: x=1700 is 130 bpm, x=1705 is 132.5. A new level's tempo is random: start from a known one.
				Main.GetManager<AudioManager>().BPM = 90f;
				string set = game.Type("mouse 1700 45\npress\nrelease");
				Assert.Contains("[helm] bpm = 130", set);
				Assert.Contains("[mixer] DelayTime = 461.539", set);
				Assert.Equal("130", game.Type("text Main/Canvas/Tempo").Split(": ").Last().Trim());
				game.Type("mouse 1706 45\npress\nrelease");
				Assert.Equal(133f, Main.GetManager<AudioManager>().BPM);
				game.Type("down LeftShift\nmouse 1705 45\npress\nrelease\nup LeftShift");
				Assert.Equal(130f, Main.GetManager<AudioManager>().BPM);
				game.Type("down LeftControl\nmouse 1705 45\npress\nrelease\nup LeftControl");
				Assert.Equal(132.5f, Main.GetManager<AudioManager>().BPM);
			}
		}

		[Fact]
		public void KeySignatureButtonsRepitchTheNodesAndNewNotesComeFromTheKey()
		{
			using(var game = CreateLevel())
			{
				var tone = Main.GetManager<ToneManager>();
				// The song settings panel (top bar) holds the key buttons. In C major, a relay node drawn by a double
				// click on an empty cell gets a note of the key.
				game.Type("click Main/Canvas/Toolbar/Top/SongSettings\nclick Main/Canvas/SongSettings/KeySig/C\nclick Main/Canvas/SongSettings/KeySig/Major");
				game.Type("cell 3 0\npress\nrelease\npress\nrelease\nframes 30");
				int[] before = TrackNodes(0).Where(n => n.NodeType == Node.Types.Relay).Select(n => n.GetNote()).ToArray();
				Assert.NotEmpty(before);
				Assert.All(before, n => Assert.Contains(n % 12, new[] { 0, 2, 4, 5, 7, 9, 11 }));

				// Hovering and pressing a key button sounds.
				string hover = game.Type(PointAt("Main/Canvas/SongSettings/KeySig/D") + "\nframes 2\npress\nrelease\nframes 2");
				Assert.Contains("[audio] play sfx_ItemOver", hover);
				Assert.Contains("[audio] play sfx_Acknowledgement1", hover);
				Assert.Equal("D", tone.key.Value);
				Assert.Equal(before.Select(n => n + 2), TrackNodes(0).Where(n => n.NodeType == Node.Types.Relay).Select(n => n.GetNote()));
				game.Type("click Main/Canvas/SongSettings/KeySig/Minor");
				Assert.Equal("Dm", tone.key.Value);

				// Notes, old and new, are in D minor and in the playable range.
				int[] dMinor = { 2, 4, 5, 7, 9, 10, 0 };
				Assert.All(TrackNodes(0).Where(n => n.NodeType == Node.Types.Relay), n => Assert.Contains(n.GetNote() % 12, dMinor));
				var track = Main.GetManager<TrackManager>().FindTrackByID(0);
				for(int i = 0; i < 20; i++)
				{
					int note = tone.GetRandomNote(track);
					Assert.InRange(note, ToneManager.RANGE_MIN, ToneManager.RANGE_MAX);
					Assert.Contains(note % 12, dMinor);
				}
				// Closed, the panel no longer takes the pointer.
				game.Type("click Main/Canvas/Toolbar/Top/SongSettings");
				Assert.False(GameHost.Find("Main/Canvas/SongSettings").activeSelf);
			}
		}

		[Fact]
		public void AMixerTrackWithAChosenPresetIsSavedWithTheLevelAndComesBack()
		{
			using(var game = CreateLevel())
			{
				string added = AddCX7OnChannel2(game);
				Assert.Contains("Adding new track in track 1 as CX7", added);
				Assert.Contains("-midich = 2", added);
				var tracks = Main.GetManager<TrackManager>();
				var cx7 = tracks.FindTrackByID(1);
				Assert.Equal(EnsembleManager.ModuleTypes.CX7, cx7.Instrument.ModuleType);
				Assert.Equal(1, tracks.GetMidiChannel(1));

				// Choose "Bright Pluck" from the preset list: its values go to the patch.
				var rows = GameHost.Find("Main/Canvas/Mixer/PresetList/Scroll/Content");
				Assert.Equal(2, rows.transform.childCount);
				// The rows are pooled copies with one name, so the row is pressed directly, as a click on it would.
				Transform pluck = null;
				foreach(Transform row in rows.transform)
				{
					if(row.GetComponent<PresetListItem>().Data.name == "Bright Pluck") pluck = row;
				}
				int before = game.Output.Length;
				pluck.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				string chosen = game.Output.Substring(before);
				Assert.Equal("Bright Pluck.txt", cx7.Instrument.SelectedItem.uid);
				Assert.Contains("-cutoff = ", chosen);

				// Save from the top bar, then load the level again: the CX7 track and its preset come back.
				game.Type("click Main/Canvas/Toolbar/Top/Save\nframes 2");
				var levels = Main.GetManager<LevelManager>();
				levels.Load(levels.CurrentLevel);
				game.Type("frames 2");
				var back = tracks.FindTrackByID(1);
				Assert.NotNull(back);
				Assert.Equal(EnsembleManager.ModuleTypes.CX7, back.Instrument.ModuleType);
				Assert.Equal("Bright Pluck.txt", back.Instrument.SelectedItem.uid);
				Assert.Equal(EnsembleManager.ModuleTypes.HELM, tracks.FindTrackByID(0).Instrument.ModuleType);
			}
		}

		[Fact]
		public void MixerSoloMuteAndDeleteAct()
		{
			using(var game = CreateLevel())
			{
				AddCX7OnChannel2(game);
				var tracks = Main.GetManager<TrackManager>();
				var cx7 = tracks.FindTrackByID(1);
				// Hover and press on an add-instrument button sound; the close button has its own clips.
				Assert.Contains("[audio] play sfx_ItemOver", game.Type("click Main/Canvas/Mixer/Channels/Channel2/Select\nframes 2\n" + PointAt("Main/Canvas/Mixer/AddNew/CX7") + "\nframes 2"));
				Assert.Contains("[audio] play ui_over", game.Type(PointAt("Main/Canvas/Mixer/Close") + "\nframes 2"));
				game.Type("click Main/Canvas/Mixer/Channels/Channel1/Select");
				// Another channel picked before the selection's tween ends: the first one's corners stay hidden.
				game.Type("click Main/Canvas/Mixer/Channels/Channel0/Select\nwait 0.5");
				Assert.False(GameHost.Find("Main/Canvas/Mixer/Channels/Channel1/Select/CornerTL").activeSelf);
				game.Type("click Main/Canvas/Mixer/Channels/Channel1/Select");

				// Solo mutes the others through the mixer; again, it lets them back.
				string solo = game.Type("click Main/Canvas/Mixer/Channels/Channel1/Active/Solo");
				Assert.True(cx7.soloed.Value);
				Assert.Contains("[mixer] Vol_0 = -80", solo);
				string unsolo = game.Type("click Main/Canvas/Mixer/Channels/Channel1/Active/Solo");
				Assert.False(cx7.soloed.Value);
				Assert.Contains("[mixer] Vol_0 = 0", unsolo);
				string mute = game.Type("click Main/Canvas/Mixer/Channels/Channel0/Active/Mute");
				Assert.Contains("[mixer] Vol_0 = -80", mute);
				Assert.DoesNotContain("Vol_1 = -80", mute);

				// Deleting the selected channel's track frees its channel: the row shows its add button again.
				game.Type("click Main/Canvas/Mixer/Channels/Channel1/Select\nclick Main/Canvas/Mixer/Delete\nframes 2");
				Assert.Null(tracks.FindTrackByID(1));
				Assert.True(GameHost.Find("Main/Canvas/Mixer/Channels/Channel1/Add").activeInHierarchy);
				Assert.Equal(EnsembleManager.ModuleTypes.HELM, tracks.FindTrackByID(0).Instrument.ModuleType);
			}
		}

		[Fact]
		public void TheXYPadDrivesTheSelectedCX7sFilter()
		{
			using(var game = CreateLevel())
			{
				AddCX7OnChannel2(game);
				// Nothing in the game's own code selects the XY state yet; the toolbar model is asked as a button would.
				string shown = game.Type("click Main/Canvas/Mixer/Channels/Channel1/Select\nframes 1");
				Main.GetView<ToolbarPModel>().SetSelection(ToolbarPModel.ToolbarStates.XY);
				shown = game.Type("frames 2");
				var panel = GameHost.Find("Main/Canvas/XYPanel").GetComponent<XYPanel>();
				Assert.True(panel.gameObject.activeInHierarchy);
				Assert.False(GameHost.Find("Main/Canvas/Mixer").activeSelf);
				Assert.Equal("cutoff", panel.Binding.xAxis.id);
				Assert.Equal("Gentle Giant.txt", Main.GetManager<TrackManager>().FindTrackByID(1).Instrument.SelectedItem.uid);

				// Drag the thumb past the pad's top-right corner.
				var pad = new Vector3[4];
				panel.pad.GetWorldCorners(pad);
				string dragged = game.Type(PointAt("Main/Canvas/XYPanel/Pad/Thumb") + $"\npress\nmouse {pad[2].x - 50} {pad[2].y - 50}\nmouse {pad[2].x + 10} {pad[2].y + 10}\nrelease");
				Assert.Contains("[pd] 1001-cutoff = 1", dragged);
				Assert.Contains("[pd] 1001-resonance = 1", dragged);
				Assert.Equal(new Vector2(1f, 1f), panel.Value);

				// Only the first visit loads the pad's preset: a sound chosen after it stays when the pad opens again.
				var ensemble = Main.GetManager<EnsembleManager>();
				ensemble.LoadPreset(ensemble.FindBank(EnsembleManager.ModuleTypes.CX7).presets.Find(p => p.name == "Bright Pluck"));
				Main.GetView<ToolbarPModel>().SetSelection(ToolbarPModel.ToolbarStates.Mixer);
				Main.GetView<ToolbarPModel>().SetSelection(ToolbarPModel.ToolbarStates.XY);
				game.Type("frames 2");
				Assert.Equal("Bright Pluck.txt", Main.GetManager<TrackManager>().FindTrackByID(1).Instrument.SelectedItem.uid);
			}
		}

		[Fact]
		public void SnapshotsFollowTheViewModeAndVolumesComeFromSettingsAndTheProfile()
		{
			string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "music-" + System.Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(data);
			try
			{
				ViewController.VIEW_MODE = ViewController.Modes.Overworld;
				using(var game = new TestGame(Scenes.Game, data))
				{
					game.Type("frames 10");
					Assert.Contains("[mixer] snapshot Intro", game.Output);
					Assert.Contains("[mixer] VolSFX = 0", game.Output);
					int before = game.Output.Length;
					Main.GetView<ViewController>().SetViewMode(ViewController.Modes.Edit, true);
					Assert.Contains("[mixer] snapshot Play", game.Output.Substring(before));

					// The settings' SFX slider sets the mixer at once and the profile on close.
					game.Type("key Escape\nclick Main/Canvas/Menu/menuBtns/settingsBtn");
					before = game.Output.Length;
					GameHost.Find("Main/Canvas/Settings/SectionAudio/sliderSfx").GetComponent<UnityEngine.UI.Slider>().value = 0.25f;
					Assert.Matches(@"\[mixer\] VolSFX = -\d", game.Output.Substring(before));
					game.Type("click Main/Canvas/Settings/closeButton\nframes 10");
				}
				// On the next start the profile's volume reaches the mixer.
				using(var game = new TestGame(Scenes.Game, data))
				{
					game.Type("frames 10");
					Assert.Matches(@"\[mixer\] VolSFX = -\d", game.Output);
				}
			}
			finally
			{
				System.IO.Directory.Delete(data, true);
			}
		}

		[Fact]
		public void TheMusicsVisualsFollowTheirNodesAndTracks()
		{
			using(var game = PlayFirstLevel())
			{
				var node = TrackNodes(0).First();
				// Standing waves anchored to a node grow in, turn and follow it.
				var waves = Object.Instantiate(Main.GetManager<NodeManager>().prefabStandingWaves).GetComponent<StandingWaves>();
				waves.Node = node;
				game.Type("wait 0.5");
				Assert.Equal(1f, waves.transform.localScale.x, 2);
				Assert.Equal(node.WorldPosition + new Vector3(0f, 0.2f, 0f), waves.transform.position);
				Assert.NotEqual(Quaternion.identity, waves.waveA.transform.localRotation);

				// A track's glyph shows its instrument; the backdrop bobs.
				var glyph = GameHost.Find("Main/Scene/TrackGlyphs/Glyph1").GetComponent<TrackInstanceGlyph>();
				var tracks = Main.GetManager<TrackManager>();
				tracks.AddTrack(EnsembleManager.ModuleTypes.BOB, 1);
				glyph.SetTrack(tracks.FindTrackByID(1));
				tracks.AddTrack(EnsembleManager.ModuleTypes.CX7, 1);
				game.Type("frames 2");
				Assert.Same(glyph.spriteSynth, glyph.GetComponent<SpriteRenderer>().sprite);
				var backdrop = GameHost.Find("Main/Scene/Backdrop").transform;
				float y = backdrop.position.y;
				game.Type("wait 1");
				Assert.NotEqual(y, backdrop.position.y);
				Assert.DoesNotContain("Exception", game.Output);
			}
		}
	}
}
