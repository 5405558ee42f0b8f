/*
 * Drives the game through scripted input and checks its levels, profile and progress. Each test
 * builds a TestGame, feeds it newline-separated commands (frames, click, mouse, press, key, type,
 * text) through Type, and reads the returned text or the managers' state. Start sets the static
 * view mode before building the game. The Levels and User shortcuts re-read the managers on every
 * use. Tests that need a restart share one temp data folder between two games and delete it in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
	/// <summary>Levels, profiles and progress, driven from the home screen's buttons and the level browser.</summary>
	public class LevelsTests
	{
		/// <summary>
		/// Lets two frames run before the first assertion. Create and Play hold the same script and
		/// only name the mode the scene was started in.
		/// </summary>
		const string Create = "frames 2";
		const string Play = "frames 2";
		// The toolbar's level label, pressed where it sits at the top of the screen.
		const string OpenBrowser = "mouse 960 1060\npress\nrelease";
		/// <summary>
		/// Appended after any button that asks for confirmation (Delete, Reset, resetProgress,
		/// unlockAll). It gives the dialog two frames to show, presses its confirm button, then
		/// waits two frames for the action to finish.
		/// </summary>
		const string Confirm = "frames 2\nclick Main/Canvas/Dialog/confirmButton\nframes 2";
		/// <summary>
		/// Escape opens the menu, and its settings button then opens the settings screen.
		/// </summary>
		const string OpenSettings = "key Escape\nframes 2\nclick Main/Canvas/Menu/menuBtns/settingsBtn\nframes 2";

		/// <summary>
		/// Looked up on each access, so a test that runs two games in turn sees the second game's
		/// manager, not one left from the first.
		/// </summary>
		static LevelManager Levels { get { return Main.GetManager<LevelManager>(); } }
		static UserData User { get { return Main.GetManager<UserManager>().CurrentUser; } }

		/// <summary>The game scene in a view mode, as the home screen's buttons start it.</summary>
		static TestGame Start(ViewController.Modes mode, string dataFolder = null)
		{
			// VIEW_MODE is static, so it stays set for any later game in the same process until
			// another Start changes it.
			ViewController.VIEW_MODE = mode;
			return new TestGame(Host.Scenes.Game, dataFolder);
		}

		static string UserLevelsFolder()
		{
			// The current user's level folder under the users directory; the .cdl files the tests
			// check are looked for here.
			return SerializeService.GetFolderPath(SerializeLocations.UsersDir, User.levelsRoot.FolderName);
		}

		static string NewDataFolder()
		{
			// The "N" format gives 32 hex digits with no hyphens, so each call gets a folder of
			// its own and no saved user leaks between runs.
			var path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		[Fact]
		public void StartUpLoadsTheListsAndTheDefaultLevelOfEachMode()
		{
			using(var game = Start(ViewController.Modes.Play))
			{
				game.Type(Play);
				Assert.Equal("01 First Light", Levels.CurrentLevel.name);
				Assert.True(Levels.IsCurrentLevelCampaign);
				Assert.Equal(LevelMetaData.Types.Puzzle, Levels.CurrentLevel.levelType.Value);
			}
			// In Edit mode a new, unsaved level is made in the user root. Its name is two
			// capitalised words, for example "Blue Meadow", and it starts with one track and a
			// single Sync tile.
			using(var game = Start(ViewController.Modes.Edit))
			{
				game.Type(Create);
				var level = Levels.CurrentLevel;
				Assert.False(level.isOnDisk);
				Assert.Same(User.levelsRoot, level.Root);
				Assert.Matches("^[A-Z][a-z]+ [A-Z][a-z]+$", level.name);
				Assert.Single(Main.GetManager<TrackManager>().Tracks);
				Assert.Equal(new[] { Tile.Types.Sync }, Main.GetManager<TileManager>().Tiles.ConvertAll(t => t.TileType));
			}
			using(var game = Start(ViewController.Modes.Intro))
			{
				// No frames are typed here: the menu level and the progress manager are ready as
				// soon as the game is built.
				Assert.Equal("Main Menu", Levels.CurrentLevel.name);
				Assert.True(Main.GetManager<ProgressManager>().Initialized);
				Assert.Equal(new[] { "01 First Light", "02 Three Steps", "03 The Fork", "04 Far Shore", "05 Homecoming" },
					Levels.LevelsCampaign.levels.ConvertAll(h => h.name));
				// index.txt in streaming assets lists the campaign hashes in order, and the loaded
				// list's md5 values must match it item for item.
				var index = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LevelHash>>(
					File.ReadAllText(Path.Combine(UnityEngine.Application.streamingAssetsPath, "Data", "Levels", "index.txt")));
				Assert.Equal(index.ConvertAll(h => h.hash), Levels.LevelsCampaign.levels.ConvertAll(h => h.md5));
				Assert.Equal(2, Main.GetManager<ProgressManager>().GraphCount);
			}
		}

		[Fact]
		public void TheProfileItsSettingsAndItsLevelsSurviveARestart()
		{
			// Both games get this folder, so the second one reads what the first one saved.
			string data = NewDataFolder();
			try
			{
				string uid, levelName;
				using(var game = Start(ViewController.Modes.Edit, data))
				{
					game.Type(Create);
					Assert.True(File.Exists(Path.Combine(data, "Data", "Saves", "users.txt")));
					Assert.Equal("User 001", User.metaData.username);
					uid = User.metaData.uid;
					levelName = Levels.CurrentLevel.name;
					User.settings.SetVolumeSFX(0.25f);
					User.settings.SetLang("fr");
					// Saving from the browser writes the level as "<name>.cdl" in the user level
					// folder.
					game.Type(OpenBrowser + "\nclick Main/Canvas/Levels/Buttons/Save\nframes 2");
					Assert.True(File.Exists(Path.Combine(UserLevelsFolder(), levelName + ".cdl")));
				}
				using(var game = Start(ViewController.Modes.Edit, data))
				{
					game.Type(Create);
					Assert.Equal(uid, User.metaData.uid);
					Assert.Equal(0.25f, User.settings.volSFX.Value);
					Assert.Equal("fr", User.settings.lang.Value);
					// The list text numbers its rows as "1. name".
					string list = game.Type(OpenBrowser + "\ntext Main/Canvas/Levels/List");
					Assert.Contains("1. " + levelName, list);
					// Clicking the row loads the saved level back from disk, so isOnDisk is then
					// true.
					game.Type("click Main/Canvas/Levels/List/Content/Row\nframes 2");
					Assert.Equal(levelName, Levels.CurrentLevel.name);
					Assert.True(Levels.CurrentLevel.isOnDisk);
				}
			}
			finally
			{
				// Deleted recursively in finally, so a failed assertion still removes the folder.
				Directory.Delete(data, true);
			}
		}

		[Fact]
		public void TheBrowserSavesRenamesDuplicatesDeletesAndReloads()
		{
			using(var game = Start(ViewController.Modes.Edit))
			{
				// Saved first, so the rename and delete steps below act on a file that already
				// exists.
				game.Type(Create + "\n" + OpenBrowser + "\nclick Main/Canvas/Levels/Buttons/Save\nframes 2");
				string folder = UserLevelsFolder();
				string first = Levels.CurrentLevel.name;

				// Rename moves the file: the new name's .cdl exists and the old one is gone.
				game.Type(OpenBrowser + "\nclick Main/Canvas/Levels/Buttons/Edit\nframes 2\ntype Main/Canvas/Dialog/inputField Blue Meadow\nclick Main/Canvas/Dialog/confirmButton\nframes 2");
				Assert.Equal("Blue Meadow", Levels.CurrentLevel.name);
				Assert.True(File.Exists(Path.Combine(folder, "Blue Meadow.cdl")));
				Assert.False(File.Exists(Path.Combine(folder, first + ".cdl")));
				// The prompt comes filled with the name: confirming it unchanged keeps the file.
				game.Type(OpenBrowser + "\nclick Main/Canvas/Levels/Buttons/Edit\nframes 2\nclick Main/Canvas/Dialog/confirmButton\nframes 2");
				Assert.True(File.Exists(Path.Combine(folder, "Blue Meadow.cdl")));

				// SaveAs saves "<name> copy" and loads it. The list then shows the copy as 1 and
				// the original as 2.
				game.Type(OpenBrowser + "\nclick Main/Canvas/Levels/Buttons/SaveAs\nframes 2");
				string copy = Levels.CurrentLevel.name;
				Assert.Equal("Blue Meadow copy", copy);
				Assert.True(File.Exists(Path.Combine(folder, copy + ".cdl")));
				string list = game.Type(OpenBrowser + "\ntext Main/Canvas/Levels/List");
				Assert.Contains("1. " + copy, list);
				Assert.Contains("2. Blue Meadow", list);

				// The user levels wrap round: after the last comes the first.
				ProgressManager.NextLevelResult next;
				// From the copy (index 0), NextLevel goes to Blue Meadow (index 1). A second call
				// wraps round to index 0.
				Assert.True(Levels.NextLevel(out next));
				Assert.Equal("Blue Meadow", Levels.CurrentLevel.name);
				Assert.True(Levels.NextLevel(out next));
				Assert.Equal(copy, Levels.CurrentLevel.name);

				// Deleting the last entry loads the one before it (the first), not a new level.
				Levels.Load(Levels.LevelsUser.levels[1]);
				Assert.Equal("Blue Meadow", Levels.CurrentLevel.name);
				// Blue Meadow was at index 1, so deleting it loads the copy at index 0, which is
				// still on disk.
				game.Type(OpenBrowser + "\nclick Main/Canvas/Levels/Buttons/Delete\n" + Confirm);
				Assert.False(File.Exists(Path.Combine(folder, "Blue Meadow.cdl")));
				Assert.Equal(copy, Levels.CurrentLevel.name);
				Assert.True(Levels.CurrentLevel.isOnDisk);

				// Reload reads the level back from its file.
				int loads = 0;
				// Subscribed just before Reset, so the count is exactly one load. NotSame shows
				// that a new level object was read from the file.
				Levels.LevelLoaded += () => loads++;
				var before = Levels.CurrentLevel;
				game.Type(OpenBrowser + "\nclick Main/Canvas/Levels/Buttons/Reset\n" + Confirm);
				Assert.Equal(1, loads);
				Assert.NotSame(before, Levels.CurrentLevel);
				Assert.Equal(copy, Levels.CurrentLevel.name);

				// Deleting the only level left makes a new one.
				game.Type(OpenBrowser + "\nclick Main/Canvas/Levels/Buttons/Delete\n" + Confirm);
				// With no entries left, a new unsaved level is made and the folder holds no .cdl
				// files.
				Assert.False(Levels.CurrentLevel.isOnDisk);
				Assert.Empty(Directory.GetFiles(folder, "*.cdl"));
			}
		}

		[Fact]
		public void CompletingACampaignLevelRecordsItAndLeadsToTheNext()
		{
			using(var game = Start(ViewController.Modes.Play))
			{
				// text returns "path: value" lines for the element's children.
				Assert.Contains("LevelLabel/Name/Text: 01 First Light", game.Type(Play + "\ntext Main/Canvas/LevelLabel"));
				// Level 01 ships without its middle line (the tutorial's lesson): the player draws it first.
				game.Type(ScreensTests.CloseWelcome + "\n" + ScreensTests.DrawFirstLine + "\nkey Space\nwait 8");
				var progress = Main.GetManager<ProgressManager>();
				var first = Levels.LevelsCampaign.levels[0];
				var second = Levels.LevelsCampaign.levels[1];
				// Completing level 01 records it, unlocks 02, and queues a Complete entry for the
				// first level and an Available entry for the second.
				Assert.Contains("Level completed", game.Output);
				Assert.True(User.progress.HasCompletedLevel(first.md5));
				Assert.False(progress.IsLocked(second));
				Assert.Contains(progress.GetPendingProgress(), i => i.md5 == first.md5 && i.kind == PendingProgressTracker.PendingFeedbackType.Complete);
				Assert.Contains(progress.GetPendingProgress(), i => i.md5 == second.md5 && i.kind == PendingProgressTracker.PendingFeedbackType.Available);
				// Two more frames pass before the save file is read. With no data folder of its
				// own, that file is under GAME_DATA_PATH in Data/Saves/<uid>/<uid>.txt.
				game.Type("frames 2");
				string saved = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_PATH"), "Data", "Saves", User.metaData.uid, User.metaData.uid + ".txt"));
				// The JSON is matched as written: md5 directly followed by completed:true, with no
				// spaces.
				Assert.Contains("\"md5\":\"" + first.md5 + "\",\"completed\":true", saved);

				// The next-level button loads the next campaign level; the toolbar's level label follows.
				string label = game.Type("click Main/Canvas/NextButton\nframes 2\ntext Main/Canvas/LevelLabel");
				Assert.Equal("02 Three Steps", Levels.CurrentLevel.name);
				Assert.Contains("LevelLabel/Name/Text: 02 Three Steps", label);

				// The settings screen's reset and unlock all, each behind its confirm.
				game.Type(OpenSettings + "\nclick Main/Canvas/Settings/SectionProgress/resetProgress\n" + Confirm);
				Assert.False(User.progress.HasCompletedLevel(first.md5));
				Assert.True(progress.IsLocked(second));
				Assert.False(progress.DoesUserHaveProgress());
				// After unlock all, even campaign index 3 is open.
				game.Type(OpenSettings + "\nclick Main/Canvas/Settings/SectionProgress/unlockAll\n" + Confirm);
				Assert.False(progress.IsLocked(Levels.LevelsCampaign.levels[3]));
				progress.SetHasSeenEndGame();
				progress.SetHasUserSeenNextSection(true);
				Assert.True(progress.GetHasSeenEndGame() && progress.GetHasUserSeenNextSection());
				// These setters mark the profile dirty, and two frames later it is no longer
				// dirty.
				Assert.True(User.progress.IsDirty);
				game.Type("frames 2");
				Assert.False(User.progress.IsDirty);
			}
		}

		[Fact]
		public void CampaignOrderRulesOfTheNextLevel()
		{
			using(var game = Start(ViewController.Modes.Play))
			{
				game.Type(Play);
				var progress = Main.GetManager<ProgressManager>();
				var campaign = Levels.LevelsCampaign.levels;
				// A changed campaign folder is read again with its hashes (as after a save into it).
				string md5 = campaign[2].md5;
				// After Invalidate and one frame the folder is read again. The hash of 03 must be
				// the same as before and not empty.
				Levels.LevelsCampaign.Invalidate();
				game.Type("frames 1");
				Assert.Equal(md5, campaign[2].md5);
				Assert.NotEmpty(md5);
				// 03 ends the first section; 04 opens the next one through the MapMeta link once 03 is done
				// (as LevelManager.CompleteLevel records it).
				Levels.Load(campaign[2]);
				// 03 gives Empty until it is complete and recorded. After that it gives Meta,
				// pointing at 04.
				Assert.Equal(ProgressManager.NextLevelType.Empty, progress.GetNextLevel(Levels.CurrentLevel).type);
				Levels.CurrentLevel.SetComplete(true);
				progress.RecordLevel(Levels.CurrentLevel);
				var next = progress.GetNextLevel(Levels.CurrentLevel);
				Assert.Equal(ProgressManager.NextLevelType.Meta, next.type);
				Assert.Equal("04 Far Shore", next.nextLevelName);
				// A Meta result goes through the map: NextLevel does not load it.
				Assert.False(Levels.NextLevel(out next));
				Assert.Equal("03 The Fork", Levels.CurrentLevel.name);
				// After the last level nothing follows.
				Levels.Load(campaign[3]);
				// From campaign[3], NextLevel loads nothing and reports Empty.
				Assert.False(Levels.NextLevel(out next));
				Assert.Equal(ProgressManager.NextLevelType.Empty, next.type);
			}
		}

		[Fact]
		public void CopyToMyLevelsKeepsThePuzzleTypeOnDisk()
		{
			using(var game = Start(ViewController.Modes.Play))
			{
				game.Type(Play);
				// The copy belongs to the user root but keeps the Puzzle type. Two frames later it
				// is loaded again from its path to check what was written.
				Levels.CopyToUserRoot();
				var copy = Levels.CurrentLevel;
				Assert.Same(User.levelsRoot, copy.Root);
				Assert.Equal(LevelMetaData.Types.Puzzle, copy.levelType.Value);
				game.Type("frames 2");
				// Load by root and path returns whether it succeeded.
				Assert.True(Levels.Load(copy.Root, Levels.GetPath(copy)));
				Assert.Equal(LevelMetaData.Types.Puzzle, Levels.CurrentLevel.levelType.Value);
				Assert.False(Levels.CurrentLevel.IsCampaign);
			}
		}

		[Fact]
		public void ALevelFileBelowTheSupportedApiLevelIsRefused()
		{
			using(var game = Start(ViewController.Modes.Edit))
			{
				game.Type(Create);
				string path = Path.Combine(UserLevelsFolder(), "Old.cdl");
				// CreateDirectory does nothing if the folder exists, and a new user may not have
				// one yet.
				Directory.CreateDirectory(UserLevelsFolder());
				// A hand-written file declaring apiLevel 6. Load refuses it, keeps the same
				// current level object, logs a message, and shows an OK dialog two frames later.
				File.WriteAllText(path, "{\"apiMeta\":{\"apiLevel\":6},\"metaData\":{\"uid\":\"old-1\"},\"tracks\":[]}");
				var current = Levels.CurrentLevel;
				Assert.False(Levels.Load(User.levelsRoot, path));
				Assert.Same(current, Levels.CurrentLevel);
				Assert.Contains("Legacy file is incompatible", game.Output);
				string alert = game.Type("frames 2\ntext Main/Canvas/Dialog");
				Assert.True(Main.GetView<DialogPModel>().visible.Value);
				Assert.Contains("textArea: The level could not be loaded.", alert);
				Assert.Contains("confirmLabel: OK", alert);
			}
		}
	}
}
