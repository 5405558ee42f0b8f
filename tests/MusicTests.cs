using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MusicTests
	{
		// Level 01 "First Light": Sync -> n1 (60) -> n2 (64) -> Out, 90 bpm, C major, one HELM track (slot 0).
		static TestGame PlayFirstLevel()
		{
			// Identity's uid lookup is static and outlives Engine.Reset; a level loaded by an earlier game in this
			// process would clash with itself (the lead is asked to clear it in TestGame).
			var lookup = typeof(Identity).GetField("lookup", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			((System.Collections.IDictionary)lookup.GetValue(null)).Clear();
			var game = new TestGame(Scenes.Home);
			game.Type("click Home/Canvas/HomeView/Play\nframes 10");
			return game;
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
			using(var game = new TestGame(Scenes.Home))
			{
				// The tool palette with the tempo slider shows while editing.
				game.Type("click Home/Canvas/HomeView/Create\nframes 10");
				// The slider spans 40..220 over 360 px from x=60: x=240 is 130 bpm, x=245 is 132.5.
				string set = game.Type("mouse 240 55\npress\nrelease");
				Assert.Contains("[helm] bpm = 130", set);
				Assert.Contains("[mixer] DelayTime = 461.539", set);
				Assert.Equal("130", game.Type("text Main/Canvas/Tempo").Split(": ").Last().Trim());
				game.Type("mouse 246 55\npress\nrelease");
				Assert.Equal(133f, Main.GetManager<AudioManager>().BPM);
				game.Type("down LeftShift\nmouse 245 55\npress\nrelease\nup LeftShift");
				Assert.Equal(130f, Main.GetManager<AudioManager>().BPM);
				game.Type("down LeftControl\nmouse 245 55\npress\nrelease\nup LeftControl");
				Assert.Equal(132.5f, Main.GetManager<AudioManager>().BPM);
			}
		}

		[Fact]
		public void KeySignatureButtonsRepitchTheNodesAndNewNotesComeFromTheKey()
		{
			using(var game = PlayFirstLevel())
			{
				var tone = Main.GetManager<ToneManager>();
				Assert.Equal(new[] { 60, 64 }, TrackNodes(0).Select(n => n.GetNote()).OrderBy(x => x));
				game.Type("click Main/Canvas/KeySig/D");
				Assert.Equal("D", tone.key.Value);
				Assert.Equal(new[] { 62, 66 }, TrackNodes(0).Select(n => n.GetNote()).OrderBy(x => x));
				game.Type("click Main/Canvas/KeySig/Minor");
				Assert.Equal("Dm", tone.key.Value);
				Assert.Equal(new[] { 62, 65 }, TrackNodes(0).Select(n => n.GetNote()).OrderBy(x => x));

				// A new note is in D minor and in the playable range.
				var track = Main.GetManager<TrackManager>().FindTrackByID(0);
				int[] dMinor = { 2, 4, 5, 7, 9, 10, 0 };
				for(int i = 0; i < 20; i++)
				{
					int note = tone.GetRandomNote(track);
					Assert.InRange(note, ToneManager.RANGE_MIN, ToneManager.RANGE_MAX);
					Assert.Contains(note % 12, dMinor);
				}
			}
		}

		[Fact]
		public void AMixerTrackWithAChosenPresetIsSavedWithTheLevelAndComesBack()
		{
			using(var game = PlayFirstLevel())
			{
				Main.GetView<MixerPModel>().SetVisible(true);
				game.Type("frames 2");
				string added = game.Type("click Main/Canvas/Mixer/Channels/Channel1/Select\nclick Main/Canvas/Mixer/AddNew/CX7");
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

				// Solo mutes the others through the mixer.
				string solo = game.Type("click Main/Canvas/Mixer/Channels/Channel1/Active/Solo");
				Assert.True(cx7.soloed.Value);
				Assert.Contains("[mixer] Vol_0 = -80", solo);

				// Save, then load the level again: the CX7 track and its preset come back.
				var levels = Main.GetManager<LevelManager>();
				var level = levels.CurrentLevel;
				levels.Save(level);
				levels.Load(level);
				game.Type("frames 2");
				var back = tracks.FindTrackByID(1);
				Assert.NotNull(back);
				Assert.Equal(EnsembleManager.ModuleTypes.CX7, back.Instrument.ModuleType);
				Assert.Equal("Bright Pluck.txt", back.Instrument.SelectedItem.uid);
				Assert.Equal(EnsembleManager.ModuleTypes.HELM, tracks.FindTrackByID(0).Instrument.ModuleType);
			}
		}
	}
}
