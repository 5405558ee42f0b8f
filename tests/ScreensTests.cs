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
