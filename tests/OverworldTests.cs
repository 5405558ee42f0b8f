using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;

namespace Tests
{
	public class OverworldTests
	{
		readonly ITestOutputHelper log;
		public OverworldTests(ITestOutputHelper log) { this.log = log; }

		// Starts the game scene in the given view mode, as a mobile or exhibit build when asked (the start's settings).
		static void WithGame(ViewController.Modes mode, Action<TestGame> body, bool mobile = false, bool exhibit = false)
		{
			ViewController.VIEW_MODE = mode;
			Environment.SetEnvironmentVariable("GAME_MOBILE", mobile ? "1" : null);
			Environment.SetEnvironmentVariable("GAME_EXHIBIT_MODE", exhibit ? "1" : null);
			try
			{
				using(var game = new TestGame(Scenes.Game))
				{
					body(game);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_MOBILE", null);
				Environment.SetEnvironmentVariable("GAME_EXHIBIT_MODE", null);
			}
		}

		static List<TileMapBehaviour> MapTiles()
		{
			return Main.GetManager<TileManager>().Tiles.Where(t => t.Kind == Tile.Types.Map)
				.Select(t => (TileMapBehaviour)t.Behaviour).OrderBy(b => b.levelName.Value).ToList();
		}

		static string States()
		{
			return string.Join(" ", MapTiles().Select(b => b.complete.Value ? "C" : b.paywalled.Value ? "P" : b.locked.Value ? "L" : "A"));
		}

		// Solves a campaign level the way the game does: load it, then complete it (GraphManager's call when the walk is done).
		static void Solve(string levelName)
		{
			var levels = Main.GetManager<LevelManager>();
			levels.Load(levels.LevelsCampaign.GetHeader(levelName));
			levels.CompleteLevel(true);
		}

		static Vector3 Pivot(Camera cam, Orbit orbit)
		{
			return cam.transform.position + cam.transform.forward * orbit.distance;
		}

		[Fact]
		public void HomeSplashFadesOnceAndItsButtonsLeadIntoEachMode()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				Assert.Contains("Splash [CanvasGroup, HomeSplashScreen]", game.Type("tree Home/Canvas"));
				game.Type("wait 2.5");
				Assert.DoesNotContain("Splash", game.Type("tree Home/Canvas"));
				Assert.True(HomeSplashScreen.seen);

				var output = game.Type("click Home/Canvas/HomeView/Play\nframes 5");
				Assert.Contains("Play Triggered", output);
				Assert.Equal(ViewController.Modes.Play, Main.GetView<ViewController>().mode.Value);
				Assert.Equal("01 First Light", Main.GetManager<LevelManager>().CurrentLevel.name);
				Assert.Null(Object.FindObjectOfType<HomeView>());
				Assert.Contains("SteamService [SteamService]", game.Type("tree Persistent"));
				Assert.NotNull(Persistent.GetPersistent<WebSerivce>());

				// On to the map: the Escape menu's jump to level, then its way to the main menu, whose Play tile opens the map again.
				output = game.Type("key Escape\nframes 5\nclick Main/Canvas/Menu/menuBtns/jumpLevelBtn\nframes 30");
				Assert.DoesNotContain("Exception", output);
				Assert.Equal(ViewController.Modes.Overworld, ViewController.VIEW_MODE);
				Assert.True(Main.GetManager<LevelManager>().IsCurrentLevelOverworld);
				game.Type("key Escape\nframes 5\nclick Main/Canvas/Menu/menuBtns/exitBtn\nframes 30");
				Assert.Equal(ViewController.Modes.Intro, ViewController.VIEW_MODE);
				game.Type("cell -2 0\npress\nrelease\nframes 30");
				Assert.Equal(ViewController.Modes.Overworld, ViewController.VIEW_MODE);
				Assert.True(Main.GetManager<LevelManager>().IsCurrentLevelOverworld);

				// Back home: the splash is already seen, so it is gone at once; each button sets its mode in the game scene.
				var modes = new[] { ("Create", ViewController.Modes.Edit), ("Community", ViewController.Modes.Browse) };
				foreach(var (button, mode) in modes)
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Home);
					Assert.DoesNotContain("Splash", game.Type("frames 2\ntree Home/Canvas"));
					game.Type("click Home/Canvas/HomeView/" + button + "\nframes 5");
					Assert.Equal(mode, ViewController.VIEW_MODE);
					Assert.Equal(mode, Main.GetView<ViewController>().mode.Value);
				}
				Assert.Single(Object.FindObjectsOfType<Persistent>());

				UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Home);
				Assert.Contains("[app] quit", game.Type("frames 2\nclick Home/Canvas/HomeView/Quit"));
				Assert.True(Application.QuitRequested);
			}
		}

		[Fact]
		public void OverworldShowsProgressFramesSectionsAndPlaysAPickedLevel()
		{
			WithGame(ViewController.Modes.Overworld, game =>
			{
				game.Type("frames 30");
				var overworld = Main.GetView<OverworldController>();
				Assert.True(overworld.IsReady);
				Assert.Equal("A L L L L", States());

				// Sections: [01 02 03] and [04, the special end tile 05]; the buttons step between them and the view keeps them in range.
				var model = Main.GetView<OverworldPModel>();
				var orbit = Camera.main.GetComponent<Orbit>();
				Assert.Equal(0, overworld.currentGraphIndex.Value);
				Assert.False(model.prevButtonEnabled.Value);
				Assert.True(model.forwardButtonEnabled.Value);
				var first = orbit.GetTargetPos();
				var output = game.Type("click Main/Canvas/OverworldView/Next\nframes 2");
				Assert.Contains("sfx_OverworldNextSection", output);
				Assert.Equal(1, overworld.currentGraphIndex.Value);
				Assert.True(model.prevButtonEnabled.Value);
				Assert.False(model.forwardButtonEnabled.Value);
				Assert.True(orbit.GetTargetPos().x > first.x + 3f);
				game.Type("click Main/Canvas/OverworldView/Prev\nwait 3");
				Assert.Equal(0, overworld.currentGraphIndex.Value);

				// Locked tiles ignore a click; the available one plays its level (clicked after the double-click window).
				game.Type("cell 2 0\npress\nrelease\nwait 1");
				Assert.Equal(ViewController.Modes.Overworld, ViewController.VIEW_MODE);
				game.Type("cell 0 0\npress\nrelease\nframes 5");
				Assert.Equal(ViewController.Modes.Play, ViewController.VIEW_MODE);
				var levels = Main.GetManager<LevelManager>();
				Assert.Equal("01 First Light", levels.CurrentLevel.name);

				// Solved (GraphManager's call when the walk is done), the next-level button plays the section's next level;
				// after the section's last level it leads back to the map, which telegraphs the new progress.
				levels.CompleteLevel(true);
				game.Type("click Main/Canvas/NextButton\nframes 5");
				Assert.Equal("02 Three Steps", levels.CurrentLevel.name);
				levels.CompleteLevel(true);
				game.Type("click Main/Canvas/NextButton\nframes 5");
				Assert.Equal("03 The Fork", levels.CurrentLevel.name);
				levels.CompleteLevel(true);
				output = game.Type("click Main/Canvas/NextButton\nframes 10");
				Assert.Equal(ViewController.Modes.Overworld, ViewController.VIEW_MODE);
				Assert.True(levels.IsCurrentLevelOverworld);
				Assert.Equal("C C C A L", States());
				output += game.Type("wait 6");
				Assert.Contains("sfx_OverworldCompleted", output);
				Assert.Contains("sfx_OverworldAvailable", output);

				// The end of the campaign, typed: the last level (played from the Sync key) leads back to the map, where
				// the special tile after it opens; its reveal brings the end story (6-1), whose next-level button opens the credits.
				game.Type("cell 8 0\npress\nrelease\nframes 5");
				Assert.Equal("04 Far Shore", levels.CurrentLevel.name);
				Assert.Contains("Level completed", game.Type("key A\nwait 5"));
				game.Type("click Main/Canvas/NextButton\nframes 10");
				Assert.True(levels.IsCurrentLevelOverworld);
				Assert.Equal("C C C C A", States());
				Assert.True(MapTiles()[4].special.Value);
				var credits = Main.GetView<Views.Credits.CreditsPModel>();
				Assert.False(credits.visible.Value);
				Assert.Contains("Gospel/textFieldChapter: 6-1", game.Type("wait 3\ntext Main/Canvas/Gospel"));
				Assert.True(Main.GetManager<ProgressManager>().GetHasSeenEndGame());
				game.Type("key Return\nwait 6\nclick Main/Canvas/Gospel/btnNextLvl\nframes 5");
				Assert.True(credits.visible.Value);
				Assert.Contains("Credits [CreditsView", game.Type("tree Main/Canvas/Credits"));
			});
		}

		[Fact]
		public void MobilePaywallStaysLockedUntilTheTestItselfMakesThePurchase()
		{
			WithGame(ViewController.Modes.Overworld, game =>
			{
				game.Type("frames 10");
				Solve("01 First Light");
				Solve("02 Three Steps");
				Solve("03 The Fork");
				Main.GetView<ViewController>().GoToOverworld();
				var output = game.Type("frames 10\nwait 6");
				Assert.Equal("C C C P P", States());
				Assert.Contains("sfx_Acknowledgement3", output);

				// The paywall ping opens the upsell; a purchase goes to RevenueCat, which answers unpaid.
				var upsell = Main.GetView<Views.IAP.AppStoreUpsellPModel>();
				Assert.True(upsell.visible.Value);
				output = game.Type("click Main/Canvas/AppStoreUpsellView/Purchase\nframes 2");
				Assert.Contains("[billing] purchase failed", output);
				Assert.False(upsell.visible.Value);
				Assert.False(RevenueCat.instance.hasTheThing.Value);
				game.Type("cell 8 0\npress\nrelease\nframes 10");
				Assert.Equal(ViewController.Modes.Overworld, ViewController.VIEW_MODE);
				Assert.True(upsell.visible.Value);
				game.Type("click Main/Canvas/AppStoreUpsellView/Exit\nframes 2");
				Assert.Equal("C C C P P", States());

				// Only this test's own call makes it paid: the overworld reloads with the tile open.
				RevenueCat.instance.hasTheThing.Value = true;
				game.Type("frames 10");
				Assert.Equal("C C C A L", States());
			}, mobile: true);

			// Desktop: the same progress leaves no paywall.
			WithGame(ViewController.Modes.Overworld, game =>
			{
				game.Type("frames 10");
				Solve("01 First Light");
				Solve("02 Three Steps");
				Solve("03 The Fork");
				Main.GetView<ViewController>().GoToOverworld();
				game.Type("frames 10");
				Assert.Equal("C C C A L", States());
				Assert.False(Main.GetView<Views.IAP.AppStoreUpsellPModel>().visible.Value);
			});
		}

		[Fact]
		public void CameraFramesEachLevelAndKeepsZoomAndPanWithinTheModeLimits()
		{
			WithGame(ViewController.Modes.Play, game =>
			{
				game.Type("frames 30");
				var cam = Camera.main;
				var orbit = cam.GetComponent<Orbit>();
				var tiles = Main.GetManager<TileManager>().Tiles;
				var centre = tiles.Aggregate(Vector3.zero, (sum, t) => sum + t.Instance.Transform.position) / tiles.Count;
				float framed = cam.orthographicSize;
				Assert.InRange(framed, orbit.orthoMinSize, orbit.orthoMaxSize);
				Assert.True(Mathf.Abs(Pivot(cam, orbit).x - centre.x) < 1.5f);

				// The wheel's zoom out stops where the pieces fill the minimum proportion; its zoom in stops at the minimum size.
				game.Type("scroll -30\nwait 3");
				float widest = cam.orthographicSize;
				Assert.InRange(widest, framed * 0.5f, framed * 2.5f);
				game.Type("scroll -5\nwait 1");
				Assert.Equal(widest, cam.orthographicSize, 2);
				game.Type("scroll 30\nwait 3");
				Assert.InRange(cam.orthographicSize, orbit.orthoMinSize - 0.01f, orbit.orthoMinSize + 0.3f);

				// A pan far away is pulled back until the pieces are within the view's safe area again.
				orbit.SetTargetPos(centre + new Vector3(500f, 0f, 500f));
				game.Type("wait 3");
				var seen = cam.WorldToViewportPoint(centre);
				Assert.InRange(seen.x, 0f, 1f);
				Assert.InRange(seen.y, 0f, 1f);

				// The overworld waits for its Ready, then locks the size to the section's frame.
				Main.GetView<ViewController>().GoToOverworld();
				game.Type("frames 30");
				Assert.True(Main.GetView<OverworldController>().IsReady);
				float overworldSize = cam.orthographicSize;
				Assert.True(overworldSize >= orbit.orthoMinStartSizeOverworld - 0.01f);
				game.Type("scroll 10\nwait 2");
				Assert.Equal(overworldSize, cam.orthographicSize, 1);
			});

			// A new editor level is framed at the editor's start size, above the zoom limit: it stands until the player zooms.
			using(var game = new TestGame(Scenes.Home))
			{
				game.Type("click Home/Canvas/HomeView/Create\nwait 3");
				Assert.Equal(Camera.main.GetComponent<Orbit>().orthoMinStartSizeEditor, Camera.main.orthographicSize, 2);
			}

			// The home camera's helpers: the rig tilts with the pointer, a held left button turns the camera.
			using(var game = new TestGame(Scenes.Home))
			{
				var rig = Object.FindObjectOfType<MenuOrbit>().transform;
				var cam = Camera.main.transform;
				float yaw = cam.rotation.eulerAngles.y;
				game.Type("mouse 960 540\nframes 30\nmouse 1900 100\nframes 30");
				Assert.True(Quaternion.Angle(rig.localRotation, Quaternion.identity) > 1f);
				Assert.Equal(yaw, cam.rotation.eulerAngles.y, 1);
				game.Type("mouse 960 100\nframes 2\npress\nmouse 1100 100\nframes 2\nrelease\nmouse 1300 100\nframes 2");
				Assert.InRange(Mathf.Repeat(cam.rotation.eulerAngles.y - yaw, 360f), 30f, 40f);
			}
		}

		[Fact]
		public void ExhibitModeAsksToRestartOnceAfterTheIdleTimeout()
		{
			WithGame(ViewController.Modes.Overworld, game =>
			{
				game.Type("frames 10");
				var dialog = Main.GetView<DialogPModel>();
				var expo = Main.GetView<ExpoBtnPModel>();
				Assert.True(expo.visible.Value);
				// The serialized timeout (60 s in the scene) is shortened to 5 s for the test.
				expo.timeout = 5f;
				game.Type("wait 3\nmouse 100 100\nwait 4");
				Assert.False(dialog.visible.Value);
				game.Type("wait 2");
				Assert.True(dialog.visible.Value);

				// Cancelled, it stays closed until the next timeout.
				dialog.Cancel();
				game.Type("wait 3");
				Assert.False(dialog.visible.Value);
				game.Type("wait 3");
				Assert.True(dialog.visible.Value);

				// Confirmed, the hints are reset and the game returns to the main menu.
				dialog.Confirm();
				game.Type("frames 10");
				Assert.Equal(ViewController.Modes.Intro, ViewController.VIEW_MODE);
				Assert.False(expo.visible.Value);
			}, exhibit: true);
		}
	}
}
