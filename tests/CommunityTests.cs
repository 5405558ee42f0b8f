/*
 * Drives the game through console scripts passed to TestGame.Type (clicks, typed text, key presses
 * and frame waits), then checks the printed output and the UI state found by scene path. The tests
 * cover publishing a level to the Steam Workshop, browsing, voting on, reporting and importing it,
 * refusing an upload while Steam is down, the share menu and demo prompts, and the gallery's vote
 * scores. Form is the shared root of every upload-form path. Two tests change global state (the
 * Steam client flag, demo mode): the flag is restored in a finally block, while demo mode is left
 * as it was set.
 */
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class CommunityTests
	{
		/// <summary>
		/// Scene path of the upload form; each form widget path is built by appending to it.
		/// </summary>
		const string Form = "Main/Canvas/UploadForm";

		// A new level in the editor, published from the level browser's workshop button with the typed title.
		static string UploadNewLevel(TestGame game, string title)
		{
			game.Type("click Home/Canvas/HomeView/Create\nframes 5\nclick Main/Canvas/LevelLabel\nclick Main/Canvas/Levels/Buttons/Workshop\nframes 2");
			// The value returned is the console output from Type, so callers can check the Steam
			// log lines that the submit prints.
			return game.Type("type " + Form + "/Title " + title + "\ntype " + Form + "/Description made in a test\nclick " + Form + "/Capture/Submit\nframes 5");
		}

		static string Text(string path)
		{
			// GetComponent returns null for a missing label, so a wrong path fails here with a
			// NullReferenceException rather than an assertion.
			return GameHost.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
		}

		[Fact]
		public void UploadFromTheLevelBrowserPublishesTheLevelAndAnUpdateReusesTheItem()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				// These are the same steps as UploadNewLevel's first script, written out so the
				// form can be checked before anything is typed.
				game.Type("click Home/Canvas/HomeView/Create\nframes 5\nclick Main/Canvas/LevelLabel\nclick Main/Canvas/Levels/Buttons/Workshop\nframes 2");
				var levels = Main.GetManager<LevelManager>();
				// The title field is prefilled with the current level's name.
				Assert.Equal(levels.CurrentLevel.name, GameHost.Find(Form + "/Title").GetComponent<InputField>().text);
				// The label reads Upload because this level has no workshop item yet; compare it
				// with Update after the upload.
				Assert.Equal("Upload", Text(Form + "/Capture/Submit/Label"));
				Assert.NotNull(GameHost.Find(Form + "/Preview").GetComponent<RawImage>().texture);

				var output = game.Type("type " + Form + "/Title Tea Time\ntype " + Form + "/Description a short tune\nclick " + Form + "/Capture/Submit\nframes 5");
				// The item id 2000000001 is the one that the update, the overlay page and later
				// votes all refer to.
				Assert.Contains("[steam] workshop item 2000000001 updated", output);
				Assert.Contains("[steam overlay] steam://url/CommunityFilePage/2000000001", output);
				Assert.Equal("Your level is on the Steam Workshop!", Text(Form + "/Result/Text"));
				// Submitting renames the level to the typed title and saves its file, which the
				// next line checks.
				Assert.Equal("Tea Time", levels.CurrentLevel.name);
				Assert.True(File.Exists(levels.GetPath(levels.CurrentLevel)));

				// Accepting goes back to the form; the level now belongs to this user, so it is updated in place.
				output = game.Type("click " + Form + "/Result/Accept\nclick " + Form + "/Capture/Submit\nframes 5");
				Assert.DoesNotContain("created", output);
				Assert.Contains("[steam] workshop item 2000000001 updated", output);
				// Accept and then Close dismiss the form, so reopening it from the level browser
				// shows the state of a level that has already been uploaded.
				game.Type("click " + Form + "/Result/Accept\nclick " + Form + "/Capture/Close");
				game.Type("click Main/Canvas/Levels/Buttons/Workshop\nframes 2");
				Assert.Equal("Update", Text(Form + "/Capture/Submit/Label"));
			}
		}

		[Fact]
		public void BrowseFindsTheUploadedLevelPlaysItVotesAndImportsIt()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				UploadNewLevel(game, "Night Bus");
				// The form must be closed before Escape brings up the menu.
				game.Type("click " + Form + "/Result/Accept\nclick " + Form + "/Capture/Close");

				// The menu's community entry opens the gallery: All, this week.
				game.Type("key Escape\nclick Main/Canvas/Menu/menuBtns/communityBtn\nframes 5");
				Assert.Equal("Night Bus", Text("Main/Canvas/Gallery/Pane/Content/Item0/Title/Text"));
				// Player is the owner name that these runs upload under.
				Assert.Equal("Player", Text("Main/Canvas/Gallery/Pane/Content/Item0/User/Text"));
				Assert.NotNull(GameHost.Find("Main/Canvas/Gallery/Pane/Content/Item0/Image").GetComponent<RawImage>().texture);

				// Friends: nobody here has any, and the date range is only offered for All.
				game.Type("click Main/Canvas/Gallery/Filter\nclick Main/Canvas/Gallery/Filter/Panel/Friends\nframes 5");
				// The date range is hidden for the Friends filter.
				Assert.False(GameHost.Find("Main/Canvas/Gallery/DateContainer").activeSelf);
				// With no friends the query is empty, so the first card is hidden and the empty
				// message shows.
				Assert.False(GameHost.Find("Main/Canvas/Gallery/Pane/Content/Item0").activeSelf);
				Assert.Equal("Nothing here yet", Text("Main/Canvas/Gallery/Pane/Error"));
				game.Type("click Main/Canvas/Gallery/Filter\nclick Main/Canvas/Gallery/Filter/Panel/User\nframes 5");
				Assert.True(GameHost.Find("Main/Canvas/Gallery/Pane/Content/Item0").activeSelf);

				// Clicking the card's image loads the level in Browse mode and closes the gallery.
				game.Type("click Main/Canvas/Gallery/Pane/Content/Item0/Image\nframes 5");
				Assert.Equal(ViewController.Modes.Browse, Main.GetView<ViewController>().mode.Value);
				Assert.False(GameHost.Find("Main/Canvas/Gallery").activeSelf);
				Assert.Equal("Night Bus", Main.GetManager<LevelManager>().CurrentLevel.name);
				Assert.Equal("Night Bus", Text("Main/Canvas/BrowserTop/Title/Text"));
				Assert.Equal("0", Text("Main/Canvas/BrowserTop/Votes"));

				var output = game.Type("click Main/Canvas/BrowserTop/VoteUp\nframes 3");
				// Votes are shown as up minus down: 1 up and 0 down displays as 1.
				Assert.Contains("[steam] vote up on workshop item 2000000001 (1 up, 0 down)", output);
				Assert.Equal("1", Text("Main/Canvas/BrowserTop/Votes"));
				Assert.True(GameHost.Find("Main/Canvas/BrowserTop/VoteUp").GetComponent<SelectableButton>().Selected);

				// Report asks first; only a confirm opens the item's page.
				Assert.Contains("textArea: Report this level?", game.Type("click Main/Canvas/BrowserTop/Flag\nframes 2\ntext Main/Canvas/Dialog"));
				// Cancelling the report dialog opens no overlay page.
				Assert.DoesNotContain("[steam overlay]", game.Type("click Main/Canvas/Dialog/cancelButton\nframes 2"));
				Assert.Contains("[steam overlay] steam://url/CommunityFilePage/2000000001", game.Type("click Main/Canvas/BrowserTop/Flag\nframes 2\nclick Main/Canvas/Dialog/confirmButton"));

				game.Type("click Main/Canvas/BrowserTop/Import\nframes 3");
				var levels = Main.GetManager<LevelManager>();
				Assert.Equal(ViewController.Modes.Edit, Main.GetView<ViewController>().mode.Value);
				var folder = Path.GetDirectoryName(levels.GetPath(levels.CurrentLevel));
				// Two matches: the file saved at upload and the imported copy next to it.
				Assert.Equal(2, Directory.GetFiles(folder, "Night Bus*.cdl").Length);
			}
		}

		[Fact]
		public void UploadIsRefusedWhenSteamIsNotInitialised()
		{
			// The flag is static and shared by every test, so the finally block below puts it
			// back.
			Steamworks.SteamAPI.ClientRunning = false;
			try
			{
				using(var game = new TestGame(Scenes.Home))
				{
					UploadNewLevel(game, "Offline");
					// The error stays: the success text no longer overwrites it.
					Assert.Equal("Steam is not available.", Text(Form + "/Result/Text"));
					// The form stays in the Result state, showing the error.
					Assert.Equal(UploadFormPModel.States.Result, Main.GetView<UploadFormPModel>().state.Value);
				}
			}
			finally
			{
				Steamworks.SteamAPI.ClientRunning = true;
			}
		}

		[Fact]
		public void ShareMenuDemoPromptsAndPreviewLoads()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				game.Type("click Home/Canvas/HomeView/Create\nframes 5");
				Assert.False(GameHost.Find("Main/Canvas/ShareTo").activeSelf);
				game.Type("click Main/Canvas/ShareMenuButton");
				// The Vote entry opens an external form in the browser and closes the share menu.
				Assert.Contains("[url] https://docs.google.com/forms/", game.Type("click Main/Canvas/ShareTo/Vote"));
				Assert.False(GameHost.Find("Main/Canvas/ShareTo").activeSelf);
				game.Type("click Main/Canvas/ShareMenuButton\nclick Main/Canvas/ShareTo/Steam\nframes 2");
				Assert.True(GameHost.Find(Form).activeSelf);
				game.Type("click " + Form + "/Capture/Close");

				// Demo builds show the community prompt instead of the form.
				Main.instance.demoMode = true;
				game.Type("click Main/Canvas/ShareMenuButton\nclick Main/Canvas/ShareTo/Steam");
				Assert.False(GameHost.Find(Form).activeSelf);
				Assert.Contains("[steam overlay] https://store.example.com/app/1/", game.Type("click Main/Canvas/DemoCommunity/Wishlist"));
				Assert.Contains("[url] https://chat.example.com/invite", game.Type("click Main/Canvas/DemoCommunity/Discord"));
				game.Type("click Main/Canvas/DemoCommunity/Exit");
				Assert.False(GameHost.Find("Main/Canvas/DemoCommunity").activeSelf);
				// The end-game panel is opened directly instead of by playing a level to its end.
				Main.GetView<ViewController>().OpenEndGame();
				game.Type("frames 1");
				Assert.Contains("[steam overlay] https://store.example.com/app/1/", game.Type("click Main/Canvas/DemoThanks/Wishlist"));
				game.Type("click Main/Canvas/DemoThanks/Overlay");
				Assert.False(GameHost.Find("Main/Canvas/DemoThanks").activeSelf);

				// A preview that can't be fetched is logged and leaves the card's image empty.
				var item = Object.Instantiate(GameHost.Find("Main/Canvas/Gallery/Pane").GetComponent<GalleryPaneView>().itemPrefab);
				// SetData starts the preview download; the .invalid host cannot resolve, so the
				// fetch fails.
				item.viewModel.SetData(new ShareQueryItemResultVO { title = "Lost", ownerName = "Someone", previewURL = "https://example.invalid/preview.jpg" });
				game.Type("frames 2");
				Assert.Contains("Error: Cannot connect to destination host https://example.invalid/preview.jpg", game.Output);
				// The failed fetch leaves no texture on the card.
				Assert.Null(item.viewModel.image.Value);
			}
		}

		[Fact]
		public void OpeningAnotherLevelShowsItsOwnScoreAndAFailedDownloadIsReported()
		{
			using(var game = new TestGame(Scenes.Home))
			{
				game.Type("click Home/Canvas/HomeView/Community\nframes 5");
				var gallery = Main.GetManager<SteamGalleryManager>();
				// The items are added straight to the gallery's list, so nothing is queried from
				// the workshop.
				var voted = new ShareQueryItemResultVO { title = "Voted", steamFileID = 1, votesUp = 5, votesDown = 1 };
				var other = new ShareQueryItemResultVO { title = "Other", steamFileID = 2, votesUp = 1 };
				voted.votesCached = new ShareVoteVO(1, 1);
				gallery.levels.Add(voted);
				gallery.levels.Add(other);

				gallery.LoadLevel(voted);
				// The score is 5 up minus 1 down, which is 4.
				Assert.Equal(4, gallery.voteScore.Value);
				// LoadNext moves to the next item in the list, Other, with 1 up and 0 down, giving
				// a score of 1 that the Votes label also shows.
				gallery.LoadNext();
				Assert.Equal(1, gallery.voteScore.Value);
				Assert.Equal("1", Text("Main/Canvas/BrowserTop/Votes"));

				// Neither item exists on the workshop: the download fails, the loading dialog closes and the error shows.
				game.Type("frames 3\nclick Main/Canvas/BrowserTop/Browser");
				// After the download fails, the loading flag is cleared, so another load can
				// start.
				Assert.False(gallery.loadingLevel.Value);
				Assert.False(GameHost.Find("Main/Canvas/GalleryLoading").activeSelf);
				Assert.Equal("The level file could not be written.", Text("Main/Canvas/Gallery/Pane/Error"));
			}
		}
	}
}
