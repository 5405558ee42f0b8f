using Host;
using UnityEngine;
using Views.Credits;
using Xunit;

namespace Tests
{
	public class ScreensTests
	{
		const string Menu = "Main/Canvas/Menu";
		const string Settings = "Main/Canvas/Settings";

		[Fact]
		public void TheMenuOpensWithEscapeFollowsTheModeAndLeadsToSettings()
		{
			using(var game = new TestGame(Scenes.Game))
			{
				game.Type("frames 10");
				var menu = Main.GetView<MenuPModel>();
				string shown = game.Type("key Escape\ntext " + Menu);
				Assert.True(menu.visible.Value);
				Assert.Contains(Menu + "/title: Menu", shown);
				// The main menu (Intro) offers no restart, no jump and no editor.
				Assert.False(menu.restartEnabled.Value);
				Assert.DoesNotContain("restartBtn", shown);
				Assert.Contains("settingsBtn/Label: Settings", shown);

				game.Type("click " + Menu + "/menuBtns/settingsBtn");
				Assert.False(menu.visible.Value);
				Assert.True(Main.GetView<SettingsPModel>().visible.Value);
				game.Type("click " + Settings + "/closeButton");
				Assert.False(Main.GetView<SettingsPModel>().visible.Value);

				// The close button and the overlay close the menu.
				game.Type("key Escape\nclick " + Menu + "/overlay");
				Assert.False(menu.visible.Value);
			}
		}

		[Fact]
		public void SettingsSwitchTheLanguageAndSaveTheVolumeOnClose()
		{
			using(var game = new TestGame(Scenes.Game))
			{
				var settings = Main.GetView<SettingsPModel>();
				var user = Main.GetManager<UserManager>();
				game.Type("frames 10\nkey Escape\nclick " + Menu + "/menuBtns/settingsBtn");
				Assert.Contains("TabAudio/Label: Audio", game.Type("text " + Settings));

				string french = game.Type("click " + Settings + "/SectionLanguage/fr\ntext " + Settings);
				Assert.Contains("TabAudio/Label: Audio", french);
				Assert.Contains("sliderMusic/Label: Musique", french);
				Assert.Equal("fr", settings.lang.Value);

				// The slider moves the model at once; the user's settings change only on close.
				GameHost.Find(Settings + "/SectionAudio/sliderSfx").GetComponent<UnityEngine.UI.Slider>().value = 0.25f;
				Assert.Equal(0.25f, settings.volumeSfx.Value);
				Assert.NotEqual(0.25f, (float)user.CurrentUser.settings.volSFX);
				game.Type("click " + Settings + "/closeButton");
				Assert.Equal(0.25f, (float)user.CurrentUser.settings.volSFX);
				Assert.Equal("fr", user.CurrentUser.settings.lang.Value);

				// Tabs filter the sections; the same tab again shows them all.
				game.Type("key Escape\nclick " + Menu + "/menuBtns/settingsBtn\nclick " + Settings + "/TabProgress");
				Assert.False(GameHost.Find(Settings + "/SectionAudio").activeSelf);
				game.Type("click " + Settings + "/TabProgress");
				Assert.True(GameHost.Find(Settings + "/SectionAudio").activeSelf);
				I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
			}
		}

		[Fact]
		public void SettingsControlsTakeThePointerAndTheUiScaleMovesThePlayButton()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				game.Type(Play + "\n" + CloseWelcome + "\nkey Escape\nclick " + Menu + "/menuBtns/settingsBtn\nframes 2");
				// The panel (1200 x 800) sits in the middle of the screen: tabs on top, then a row per section, graphics last.
				game.Type("mouse 485 790\npress\nrelease");
				Assert.Equal(0.25f, Main.GetView<SettingsPModel>().volumeSfx.Value, 2);
				// The resolution list drops under its dropdown, newest first; its items are named after their resolutions.
				Assert.Contains("Setting Resolution to 1280 x 720", game.Type("mouse 735 490\npress\nrelease\nmouse 735 190\npress\nrelease"));
				const string Dropdown = "click " + Settings + "/SectionGraphics/resolutionDropdown\nclick " + Settings + "/SectionGraphics/resolutionDropdown/panel/";
				Assert.Contains("Setting Resolution to 1600 x 900", game.Type(Dropdown + "Resolution1600x900"));
				Assert.Contains("Setting Resolution to 1920 x 1080", game.Type(Dropdown + "Resolution1920x1080"));

				// At 2x the play button, 100 px from the bottom at 1x, takes a press 150 px up.
				game.Type("mouse 1235 490\npress\nrelease\nclick " + Settings + "/closeButton\nmouse 960 150\npress\nrelease\nframes 5");
				Assert.Equal(2f, Main.scaleFactor.Value);
				Assert.True(Main.GetManager<GraphManager>().Playing);
			}
		}

		[Fact]
		public void UnlockAllAsksFirstAndIsAnsweredBothWays()
		{
			using(var game = new TestGame(Scenes.Game))
			{
				var progress = Main.GetManager<ProgressManager>();
				var dialog = Main.GetView<DialogPModel>();
				game.Type("frames 10\nkey Escape\nclick " + Menu + "/menuBtns/settingsBtn");

				string asked = game.Type("click " + Settings + "/SectionProgress/unlockAll\nframes 2\ntext Main/Canvas/Dialog");
				Assert.True(dialog.visible.Value);
				Assert.Contains("textArea: This unlocks every level. Continue?", asked);
				game.Type("click Main/Canvas/Dialog/cancelButton\nframes 2");
				Assert.False(dialog.visible.Value);
				Assert.False(progress.GetUnlockAllLevels());
				Assert.False(GameHost.Find(Settings + "/SectionProgress/unlockAll").GetComponent<UnityEngine.UI.Toggle>().isOn);

				game.Type("click " + Settings + "/SectionProgress/unlockAll\nframes 2\nclick Main/Canvas/Dialog/confirmButton\nframes 2");
				Assert.False(dialog.visible.Value);
				Assert.True(progress.GetUnlockAllLevels());
			}
		}

		[Fact]
		public void CreditsFadeInScrollAndClose()
		{
			using(var game = new TestGame(Scenes.Game))
			{
				game.Type("frames 10\nkey Escape\nclick " + Menu + "/menuBtns/settingsBtn");
				string run = game.Type("click " + Settings + "/creditsBtn\nwait 3\ntext Main/Canvas/Credits");
				Assert.Contains("Credits State WarmUp", run);
				Assert.Contains("Credits State Scrolling", run);
				Assert.Contains("textContainer/Label: Made by a small team", run);
				Assert.True(Main.GetView<CreditsPModel>().visible.Value);
				game.Type("click Main/Canvas/Credits/closeButton\nframes 2");
				Assert.False(Main.GetView<CreditsPModel>().visible.Value);
			}
		}

		const string Play = "click Home/Canvas/HomeView/Play\nframes 30";

		/// <summary>Closes level 01's welcome dialog (drawing is blocked while it is up).</summary>
		public const string CloseWelcome = "click Main/Canvas/Dialog/confirmButton\nwait 1";

		/// <summary>
		/// Level 01 ships without the line between its two nodes (the tutorial's drag lesson): the player presses on the first node's
		/// cell, moves to the second's and lets go. Needed before a play can solve it; the welcome dialog must be closed first.
		/// </summary>
		public const string DrawFirstLine = "cell 1 0\npress\ncell 2 0\nrelease\nframes 2";

		static TutorialController.States TutorialState()
		{
			var fsm = typeof(TutorialController).GetField("fsm", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.GetValue(Main.GetView<TutorialController>());
			return (TutorialController.States)fsm.GetType().GetProperty("State").GetValue(fsm);
		}

		[Fact]
		public void TheNextLevelButtonLeadsOnAfterASolvedLevel()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				game.Type(Play + "\n" + CloseWelcome + "\n" + DrawFirstLine);
				var next = Main.GetView<NextButtonPModel>();
				var button = GameHost.Find("Main/Canvas/NextButton").GetComponent<UnityEngine.UI.Button>();
				Assert.True(next.disabled.Value);
				Assert.False(button.interactable);

				game.Type("key A\nwait 4");
				Assert.False(next.disabled.Value);
				Assert.True(button.interactable);
				// The tutorial points at the button a moment after the solve.
				game.Type("wait 4");
				Assert.True(Main.GetView<TooltipContainer>().oneNextLevel.visible.Value);

				game.Type("click Main/Canvas/NextButton\nframes 10");
				Assert.Equal("02 Three Steps", Main.GetManager<LevelManager>().CurrentLevel.name);
				Assert.True(next.disabled.Value);
				Assert.False(Main.GetView<TooltipContainer>().oneNextLevel.visible.Value);
			}
		}

		[Fact]
		public void MenuTilesSwitchTheModeOrOpenTheCommunityBrowser()
		{
			using(var game = new TestGame(Scenes.Game))
			{
				string shown = game.Type("frames 10\ntext");
				Assert.Contains("Tile/TileMenu/Canvas/Button/Label: Play", shown);
				Assert.Contains("Tile/TileMenu/Canvas/Button/Label: Community", shown);

				game.Type("cell -2 0\npress\nrelease\nframes 10");
				Assert.Equal(ViewController.Modes.Overworld, ViewController.VIEW_MODE);

				game.Type("key Escape\nclick " + Menu + "/menuBtns/exitBtn\nframes 10");
				Assert.Equal(ViewController.Modes.Intro, ViewController.VIEW_MODE);
				Assert.False(Main.GetView<GalleryPModel>().visible.Value);
				game.Type("cell 2 0\npress\nrelease\nframes 10");
				Assert.True(Main.GetView<GalleryPModel>().visible.Value);
			}
		}

		[Fact]
		public void TheTutorialRunsOnTheFirstCampaignLevel()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				var dialog = Main.GetView<DialogPModel>();
				string shown = game.Type(Play + "\ntext Main/Canvas/Dialog");
				Assert.Equal(LevelManager.LEVEL_01_MD5, Main.GetManager<LevelManager>().CurrentLevel.md5);
				Assert.Contains("title: Welcome!", shown);
				Assert.False(Main.GetManager<DrawManager>().InputActive);

				var tooltips = Main.GetView<TooltipContainer>();
				game.Type("click Main/Canvas/Dialog/confirmButton\nwait 1");
				Assert.True(Main.GetManager<DrawManager>().InputActive);
				Assert.Contains("TooltipOneTapNode/textArea: Tap a node to start.", game.Type("text Main/Canvas/TooltipOneTapNode"));

				// The first play stops by itself, short of the goal: with no line drawn, the mask shows the drag lesson between two nodes.
				game.Type("key A\nframes 10");
				Assert.Equal(TutorialController.States.OnePlaying, TutorialState());
				Assert.False(tooltips.oneTapNode.visible.Value);
				var mask = Main.GetView<MaskController>();
				Assert.False(mask.maskVisible.Value);
				string lesson = game.Type("wait 3\ntext Main/Main Camera");
				Assert.False(Main.GetManager<GraphManager>().Playing);
				Assert.False(Main.GetManager<LevelManager>().CurrentLevel.Solved);
				Assert.Equal(TutorialController.States.OneDragNode, TutorialState());
				Assert.True(mask.maskVisible.Value);
				Assert.Equal(MaskController.MaskState.Attract, mask.state.Value);
				Assert.Contains("TooltipInGame/textArea: Drag from a node to draw a line.", lesson);
				// The holes sit on the two nodes' cells (first and second node), the arrows run between them.
				var items = Object.FindObjectOfType<MaskItemsView>();
				Assert.Equal(1f, items.punchoutA.position.x, 2);
				Assert.Equal(2f, items.punchoutB.position.x, 2);
				var arrows = items.arrowController.GetComponentsInChildren<TutorialArrow>();
				Assert.Equal(4, arrows.Length);
				Assert.All(arrows, a => Assert.InRange(a.transform.position.x, 1f, 2f));
				Assert.Contains(arrows, a => a.sprite.color.a > 0f);

				// The player draws the line: the lesson ends, and a new play solves the level.
				string drawn = game.Type(DrawFirstLine + "\ntext Main/Main Camera");
				Assert.Contains("sfx_TutorialLineDrawn", drawn);
				Assert.DoesNotContain("textArea", drawn);
				Assert.Equal(MaskController.MaskState.Fade, mask.state.Value);
				Assert.Equal(TutorialController.States.OneIdle, TutorialState());
				Assert.Contains("Level completed", game.Type("key A\nwait 4"));
				Assert.True(Main.GetManager<LevelManager>().CurrentLevel.Solved);
				Assert.False(mask.maskVisible.Value);
				Assert.Equal(TutorialController.States.OneComplete, TutorialState());
			}
		}

		[Fact]
		public void InPlayTheButtonAndSpaceStartAndStopTheWalkAndTheHudLeadsOn()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				game.Type(Play + "\nclick Main/Canvas/Dialog/confirmButton\nwait 1");
				var graph = Main.GetManager<GraphManager>();
				var play = Main.GetView<PlayButtonPModel>();
				game.Type("click Main/Canvas/PlayButton\nframes 10");
				Assert.True(graph.Playing);
				Assert.Equal(PlayButtonPModel.Modes.Pause, play.mode.Value);
				game.Type("click Main/Canvas/PlayButton\nframes 2");
				Assert.False(graph.Playing);
				Assert.Equal(PlayButtonPModel.Modes.Play, play.mode.Value);
				game.Type("key Space\nframes 10");
				Assert.True(graph.Playing);
				game.Type("key Space\nframes 2");
				Assert.False(graph.Playing);

				// Hovering the HUD's eject button shows its tooltip; leaving it hides it.
				Assert.Contains("TooltipHud/textArea: Back to the map", game.Type("mouse 150 1030\ntext Main/Canvas/TooltipHud"));
				Assert.DoesNotContain("textArea", game.Type("mouse 960 540\ntext Main/Canvas/TooltipHud"));

				// The HUD: its menu button toggles the menu, reset reloads the level, eject goes back to the map.
				game.Type("click Main/Canvas/Hud/toolbarButton\nframes 2");
				Assert.True(Main.GetView<MenuPModel>().visible.Value);
				Assert.Contains("restartBtn/Label: Restart", game.Type("text " + Menu));
				game.Type("click " + Menu + "/overlay\nframes 2");
				Assert.False(Main.GetView<MenuPModel>().visible.Value);
				Assert.Contains("View Mode Play", game.Type("click Main/Canvas/Hud/resetButton\nframes 5"));
				Assert.Equal("01 First Light", Main.GetManager<LevelManager>().CurrentLevel.name);
				game.Type("click Main/Canvas/Hud/ejectButton\nframes 10");
				Assert.Equal(ViewController.Modes.Overworld, ViewController.VIEW_MODE);
				Assert.False(GameHost.Find("Main/Canvas/Hud").activeSelf);
			}
		}

		[Fact]
		public void PreviewPlayFromTheEditorShowsHintsAndEjectRestoresTheEditedLevel()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				game.Type("click Home/Canvas/HomeView/Create\nwait 1\nclick Main/Canvas/BottomToolbar/Nodes/Switch\n"
					+ "cell 3 0\npress\nrelease\npress\nrelease\nframes 30");
				var nodes = Main.GetManager<NodeManager>();
				int count = nodes.Nodes.Count;
				game.Type("click Main/Canvas/Toolbar/Top/Preview\nframes 10");
				Assert.Equal(ViewController.Modes.Play, ViewController.VIEW_MODE);
				Assert.True(Main.GetView<HudPModel>().previewActive.Value);

				// Help shows one hint per kind on the board (relays and the start are never hinted); again hides them.
				string hints = game.Type("click Main/Canvas/Hud/helpButton\nframes 5\ntext Main/Dynamic");
				Assert.Contains("TooltipInGame/textArea: A switch sends the pulse down one line then the next.", hints);
				// A solve (GraphManager's call) records the hinted kinds as seen in the profile.
				Main.GetManager<LevelManager>().CompleteLevel(true);
				Assert.True(Main.GetManager<UserManager>().CurrentUser.progress.seenHints[(Kind)Node.Types.Switch]);
				Assert.DoesNotContain("textArea", game.Type("click Main/Canvas/Hud/helpButton\nframes 5\ntext Main/Dynamic"));

				game.Type("click Main/Canvas/Hud/ejectButton\nframes 10");
				Assert.Equal(ViewController.Modes.Edit, ViewController.VIEW_MODE);
				Assert.False(Main.GetView<HudPModel>().previewActive.Value);
				Assert.Equal(count, nodes.Nodes.Count);
				Assert.Contains(nodes.Nodes, n => n.NodeType == Node.Types.Switch);
				// The edits made before the preview are still undone.
				game.Type("down LeftControl\nkey Z\nup LeftControl");
				Assert.DoesNotContain(nodes.Nodes, n => n.NodeType == Node.Types.Switch);
			}
		}

		// The typed letter, shield and count are in EditorTests.TheInfoPanelCommandsAreUndoneOneByOne.
		[Fact]
		public void TheInfoPanelPicksALetterFromThePadAndOpensTheMixerForANewTrack()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				const string Info = "Main/Canvas/InfoPanel/";
				game.Type("click Home/Canvas/HomeView/Create\nwait 1\nclick Main/Canvas/BottomToolbar/Tiles/Row/Trigger\ncell 3 1\npress\nrelease\npress\nrelease\nframes 30");
				var trigger = (INodeBehaviourTrigger)Main.GetManager<DrawManager>().activeSelection.Value.Hub.Behaviour;
				Assert.Contains(Info + "TriggerSelect/InfoTriggerButton/label: C", game.Type("text " + Info + "TriggerSelect"));

				// Letters already in use are shown off on the pad.
				game.Type("click " + Info + "TriggerSelect/addTriggerButton\nframes 2");
				Assert.False(GameHost.Find(Info + "TriggerInput/B").GetComponent<Views.Common.ButtonSelectable>().selected);
				Assert.True(GameHost.Find(Info + "TriggerInput/F").GetComponent<Views.Common.ButtonSelectable>().selected);
				game.Type("click " + Info + "TriggerInput/F\nframes 2");
				Assert.Equal("F", trigger.TriggerID.Value);
				Assert.False(GameHost.Find(Info + "TriggerInput").activeSelf);
				Assert.Contains("label: F", game.Type("text " + Info + "TriggerSelect"));

				// Track 0 is made; track 1 is not yet, and its button opens the mixer.
				Assert.True(GameHost.Find(Info + "Tracks/Track0/selectTrackButton").activeSelf);
				Assert.False(GameHost.Find(Info + "Tracks/Track1/selectTrackButton").activeSelf);
				game.Type("click " + Info + "Tracks/Track1/addTrackButton\nframes 2");
				Assert.Equal(ToolbarPModel.ToolbarStates.Mixer, Main.GetView<ToolbarPModel>().selectedState.Value);
			}
		}

		[Fact]
		public void TheTrackBarShowsWithASecondTrackAndSelectsIt()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				game.Type("click Home/Canvas/HomeView/Create\nwait 1");
				var tracks = Main.GetManager<TrackManager>();
				Assert.False(GameHost.Find("Main/Canvas/TrackSelect").activeSelf);
				tracks.AddTrack(EnsembleManager.ModuleTypes.CX7, 1);
				game.Type("frames 2");
				Assert.Equal(2, GameHost.Find("Main/Canvas/TrackSelect").GetComponentsInChildren<CadenceTrackButton>().Length);
				Assert.Equal(1, tracks.GetSelectedTrack().trackID);
				game.Type("click Main/Canvas/TrackSelect/CadenceTrackButton\nframes 2");
				Assert.Equal(0, tracks.GetSelectedTrack().trackID);
			}
		}

		[Fact]
		public void KindsFollowTheLevelInPlayAndAreToggledInTheEditor()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				game.Type(Play);
				var kinds = Main.GetView<KindsPModel>();
				// 01 First Light lets the player draw forward lines and nothing else.
				Assert.True(kinds.GetKindEnabledProp((Kind)Edge.Types.Forward).Value);
				Assert.False(kinds.GetKindEnabledProp((Kind)Node.Types.Switch).Value);
				// The level is loaded while the view is already in Play, so its kinds are the ones shown.
				Assert.True(kinds.GetKindVisibleProp((Kind)Edge.Types.Forward).Value);
				Assert.False(kinds.GetKindVisibleProp((Kind)Node.Types.Switch).Value);

				UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Home);
				game.Type("frames 3\nclick Home/Canvas/HomeView/Create\nwait 1");
				kinds = Main.GetView<KindsPModel>();
				Assert.False(kinds.hasAnyKinds.Value);
				Assert.True(kinds.GetKindVisibleProp((Kind)Node.Types.Switch).Value);
				kinds.ToggleKindEnabled((Kind)Node.Types.Switch);
				Assert.True(kinds.GetKindEnabledProp((Kind)Node.Types.Switch).Value);
				Assert.True(kinds.hasAnyKinds.Value);
				kinds.ToggleKindEnabled((Kind)Node.Types.Switch);
				Assert.False(kinds.GetKindEnabledProp((Kind)Node.Types.Switch).Value);
				Assert.False(kinds.hasAnyKinds.Value);
			}
		}

		[Fact]
		public void TheOutTilesBubbleOpensTheStoryWhosePagesTypeAndLeadOn()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				string solved = game.Type(Play + "\n" + CloseWelcome + "\n" + DrawFirstLine + "\nkey A\nwait 4");
				// The cat's head-look rig has its sources: no weight index error on the solve.
				Assert.DoesNotContain("out of range of weigths", solved);
				var story = Main.GetView<GospelPModel>();
				var bubble = Object.FindObjectOfType<Cadence.Tiles.TileGraphicOut.CatSpeechBubble>();
				Assert.True(story.renWantsToTalk.Value);
				Assert.True(bubble.Visible);
				Assert.True(bubble.visual.activeInHierarchy);

				// The bubble lies on the Out tile's cell (3,0), over the cat's head end.
				string typing = game.Type("cell 3 0.25\npress\nrelease\ntext Main/Canvas/Gospel");
				Assert.True(story.visible.Value);
				Assert.False(story.renWantsToTalk.Value);
				Assert.False(bubble.visual.activeInHierarchy);
				Assert.Contains("textFieldChapter: 1-1", typing);
				Assert.DoesNotContain("carries a sound.", typing);
				string first = game.Type("wait 3\ntext Main/Canvas/Gospel");
				Assert.Contains("textField: Hello. I am Ren. Every line you draw carries a sound.", first);
				Assert.DoesNotContain("btnNextLvl", first);

				// The last page offers the next level, labelled.
				string last = game.Type("key Return\nwait 3\ntext Main/Canvas/Gospel");
				Assert.Contains("textField: Listen to where the pulse goes next.", last);
				Assert.Contains("btnNextLvl/label: Next level", last);
				game.Type("click Main/Canvas/Gospel/btnNextLvl\nframes 10");
				Assert.Equal("02 Three Steps", Main.GetManager<LevelManager>().CurrentLevel.name);
				Assert.False(story.visible.Value);
			}
		}

		[Fact]
		public void TheScreenFadesInAtStartUp()
		{
			using(var game = new TestGame(Scenes.Game))
			{
				var overlay = GameHost.Find("Main/Canvas/Overlay");
				var image = overlay.GetComponent<OverlayView>().image;
				Assert.True(overlay.activeSelf);
				Assert.Equal(Color.black, image.color);
				game.Type("wait 0.2");
				float alpha = image.color.a;
				Assert.InRange(alpha, 0.01f, 0.99f);
				game.Type("wait 0.5");
				Assert.False(overlay.activeSelf);
			}
		}

		[Fact]
		public void DialogsShowAlertsAndPromptsAndCancelOnlyOnce()
		{
			using(var game = new TestGame(Scenes.Game))
			{
				var dialog = Main.GetView<DialogPModel>();
				game.Type("frames 10");
				string typed = null;
				int completions = 0;
				var prompt = new DialogPromptRequest { titleID = "Levels/Rename", confirmLabelID = "DialogOk", cancelLabelID = "DialogCancel", fieldText = "Old" };
				prompt.onPromptCompleted = t => typed = t;
				dialog.ShowPrompt(prompt);
				string shown = game.Type("frames 2\ntext Main/Canvas/Dialog");
				Assert.Contains("cancelLabel: Cancel", shown);
				game.Type("type Main/Canvas/Dialog/inputField New name\nclick Main/Canvas/Dialog/confirmButton\nframes 2");
				Assert.Equal("New name", typed);
				Assert.False(dialog.visible.Value);

				// An alert has no cancel; a cancel after the answer does not complete it again.
				var alert = new DialogRequest { titleID = "Warning/InfoTilte", textID = "Tutorial/TutOneIntroBody", confirmLabelID = "DialogOk" };
				alert.onCompleted = b => completions++;
				dialog.ShowAlert(alert);
				Assert.False(dialog.cancelEnabled.Value);
				game.Type("frames 2\nclick Main/Canvas/Dialog/confirmButton");
				dialog.Cancel();
				Assert.Equal(1, completions);
			}
		}
	}
}
