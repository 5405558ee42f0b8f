/*
 * Builds the community part of a scene: the Persistent root with its two services, a camera
 * capture, the gallery manager, the presentation models under p.controllers, and the views under
 * p.canvas that point at them. The models are added first so that view fields such as the share
 * menu button's viewModel can be set to them. Small builders make a named child for each control,
 * add the components its view expects and return the one the caller stores in a view field. The
 * names given to children become the path segments that a click or type command finds, so renaming
 * one changes the paths a player script uses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Views;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The community part: the Persistent root (SteamService, WebSerivce), the gallery manager and the
		/// gallery, browse, upload, share and demo models and views. Paths a player can click (under Main/Canvas):
		///   Gallery/Filter, Gallery/Filter/Panel/All|User|Subscribed|Favourites|New|Friends|Following
		///   Gallery/DateContainer/Date, Gallery/DateContainer/Date/Panel/Week|Month|Year|AllTime|Day
		///   Gallery/Close, Gallery/Overlay, Gallery/Pane/Content/Item0/Image (plays the item; Item1, ...)
		///   BrowserTop/Menu|Browser|Reset|Next|Prev|VoteUp|VoteDown|OpenInSteam|Import|Flag, BrowserBottom/Report
		///   UploadForm/Title, UploadForm/Description (type), UploadForm/Capture/Submit|Close, UploadForm/Result/Accept
		///   ShareMenuButton, ShareTo/Steam|Vote
		///   DemoCommunity/Wishlist|Discord|Exit|Overlay, DemoThanks/Wishlist|Discord|Exit|Overlay
		/// </summary>
		static partial void BuildCommunity(Parts p)
		{
			// Persistent is made as a new root object, not under p.managers, so it sits apart from
			// the parts that p groups.
			BuildPersistent();

			p.camera.gameObject.AddComponent<CameraCapture>();

			Add<SteamGalleryManager>(p.managers, "SteamGalleryManager");
			var gallery = Add<GalleryPModel>(p.controllers, "GalleryPModel");
			var browse = Add<BrowsePModel>(p.controllers, "BrowsePModel");
			// The browse model keeps the gallery model; its report dialog is given by text IDs,
			// not by literal text.
			browse.galleryPModel = gallery;
			browse.reportDialog = new DialogConfirmRequest { textID = "DialogReport", confirmLabelID = "DialogOk", cancelLabelID = "DialogCancel" };
			Add<GalleryLoadingDialogPModel>(p.controllers, "GalleryLoadingDialogPModel");
			Add<UploadFormPModel>(p.controllers, "UploadFormPModel");
			var share = Add<ShareToPModel>(p.controllers, "ShareToPModel");
			Add<DemoCommunityPModel>(p.controllers, "DemoCommunityPModel");
			Add<EditController>(p.controllers, "EditController").steamNotAvailAlert = new DialogRequest { textID = "Sharing/ShareResultSteamNotAvailable" };

			var canvas = p.canvas.gameObject;
			BuildGalleryView(p, canvas);
			AddUi<GalleryLoadingDialogView>(canvas, "GalleryLoading");
			BuildBrowserToolbars(canvas);
			BuildUploadForm(canvas);

			// The share menu button gets a Button but no Image, unlike the buttons GButton makes.
			var menuButton = UiChild(canvas, "ShareMenuButton");
			menuButton.AddComponent<Button>();
			menuButton.AddComponent<ShareToMenuButton>().viewModel = share;
			var shareTo = UiChild(canvas, "ShareTo");
			// Each share button carries the target it stands for through ShareToBtn.
			ShareButton(shareTo, "Steam", ShareToPModel.Targets.Steam);
			ShareButton(shareTo, "Vote", ShareToPModel.Targets.Vote);
			shareTo.AddComponent<ShareToView>();

			var demo = UiChild(canvas, "DemoCommunity");
			var demoView = demo.AddComponent<DemoCommunityView>();
			demoView.wishlistButton = GButton(demo, "Wishlist");
			demoView.discordButton = GButton(demo, "Discord");
			demoView.exitButton = GButton(demo, "Exit");
			demoView.overlay = AddUi<PointerTrigger>(demo, "Overlay");
			demoView.linkSteam = "https://store.example.com/app/1/";
			demoView.linkDiscord = "https://chat.example.com/invite";
			var thanks = UiChild(canvas, "DemoThanks");
			var thanksView = thanks.AddComponent<DemoThanksView>();
			thanksView.wishlistButton = GButton(thanks, "Wishlist");
			thanksView.discordButton = GButton(thanks, "Discord");
			thanksView.exitButton = GButton(thanks, "Exit");
			thanksView.overlay = AddUi<PointerTrigger>(thanks, "Overlay");
			// The thanks screen copies the demo screen's two link fields, so both send the player
			// to the same places.
			thanksView.linkSteam = demoView.linkSteam;
			thanksView.linkDiscord = demoView.linkDiscord;
		}

		/// <summary>
		/// The Persistent root as the scenes hold it: Persistent with SteamService and WebSerivce below it, kept across
		/// scene loads. Each scene that holds one wakes it before its own objects; the first one made survives and later
		/// copies destroy themselves (Persistent.Awake). SteamManager makes itself on first use and stays on its own.
		/// </summary>
		static void BuildPersistent()
		{
			var persistent = new GameObject("Persistent");
			// Kept inactive while built, so no Awake on Persistent or its services runs before
			// placeholders are filled; activating it at the end wakes them all at once.
			persistent.SetActive(false);
			persistent.AddComponent<Persistent>();
			Add<SteamService>(persistent, "SteamService");
			Add<WebSerivce>(persistent, "WebSerivce");
			SerializedFields.FillPlaceholders(persistent);
			persistent.SetActive(true);
		}

		static void BuildGalleryView(Parts p, GameObject canvas)
		{
			var go = UiChild(canvas, "Gallery");
			var view = go.AddComponent<GalleryView>();
			view.sourceDropdown = Dropdown(go, "Source");
			view.filterDropdown = Dropdown(go, "Filter");
			foreach (var option in new[] { GalleryFilterOptions.All, GalleryFilterOptions.User, GalleryFilterOptions.Subscribed, GalleryFilterOptions.Favourites, GalleryFilterOptions.New, GalleryFilterOptions.Friends, GalleryFilterOptions.Following })
				DropdownItem(view.filterDropdown, option.ToString()).gameObject.AddComponent<GalleryFilterItemData>().data = option;
			view.dateContainer = UiChild(go, "DateContainer");
			view.dateDropdown = Dropdown(view.dateContainer, "Date");
			// The first item is chosen when the dropdown starts: the week, the model's default.
			foreach (var option in new[] { GalleryDateOptions.Week, GalleryDateOptions.Month, GalleryDateOptions.Year, GalleryDateOptions.AllTime, GalleryDateOptions.Day })
				DropdownItem(view.dateDropdown, option.ToString()).gameObject.AddComponent<GalleryDateItemData>().data = option;
			// Close is a GButton with a ButtonTrigger added, the same shape GTrigger builds
			// everywhere.
			view.closeButton = GTrigger(go, "Close");
			view.overlay = AddUi<PointerTrigger>(go, "Overlay");

			var pane = UiChild(go, "Pane");
			var paneModel = pane.AddComponent<GalleryPanePModel>();
			var paneView = pane.AddComponent<GalleryPaneView>();
			paneView.viewModel = paneModel;
			paneView.content = UiChild(pane, "Content").transform;
			paneView.distractor = UiChild(pane, "Loading");
			paneView.errorText = Label(pane, "Error");
			// The item prefab's model and view are wired to each other inside the prefab, so every
			// copy carries its own pair; returning the card makes the stored prefab its
			// GalleryItemView.
			paneView.itemPrefab = Engine.CreateAsset(() =>
			{
				var item = UiChild(p.prefabs, "GalleryItem");
				var model = item.AddComponent<GalleryItemPModel>();
				var card = item.AddComponent<GalleryItemView>();
				card.viewModel = model;
				var image = UiChild(item, "Image");
				card.rawImage = image.AddComponent<RawImage>();
				card.imgBtn = image.AddComponent<Button>();
				// The Image child holds the RawImage, the Button and the play icon, so a click on
				// .../Image reaches the item's button.
				image.AddComponent<GalleryItemButton>().playIcon = AddUi<Image>(image, "PlayIcon");
				card.title = FallbackText(item, "Title");
				card.subtitle = FallbackText(item, "User");
				card.votes = Label(item, "Votes");
				// Placeholders are filled after every field above is set, so only references still
				// unset get blanks.
				SerializedFields.FillPlaceholders(item);
				return card;
			});
		}

		static void BuildBrowserToolbars(GameObject canvas)
		{
			var top = UiChild(canvas, "BrowserTop");
			var view = top.AddComponent<BrowserTopToolbarView>();
			view.menuBtn = GButton(top, "Menu");
			view.browserBtn = GButton(top, "Browser");
			view.resetBtn = GButton(top, "Reset");
			view.nextBtn = GButton(top, "Next");
			view.prevBtn = GButton(top, "Prev");
			view.importBtn = GButton(top, "Import");
			view.openInSteamBtn = GButton(top, "OpenInSteam");
			view.title = FallbackText(top, "Title");
			view.userName = FallbackText(top, "User");
			view.voteUpBtn = VoteButton(top, "VoteUp");
			view.voteLabel = Label(top, "Votes");
			view.voteDownBtn = VoteButton(top, "VoteDown");
			view.flagButton = GTrigger(top, "Flag");

			var bottom = UiChild(canvas, "BrowserBottom");
			var bottomView = bottom.AddComponent<BrowserBottomToolbarView>();
			bottomView.usernameField = Label(bottom, "User");
			bottomView.dateField = Label(bottom, "Date");
			bottomView.reportButton = GButton(bottom, "Report");
		}

		static void BuildUploadForm(GameObject canvas)
		{
			var go = UiChild(canvas, "UploadForm");
			var view = go.AddComponent<UploadFormView>();
			view.preview = AddUi<RawImage>(go, "Preview");
			view.titleField = AddUi<InputField>(go, "Title");
			view.descriptionField = AddUi<InputField>(go, "Description");
			var capture = AddUi<UploadFormPage>(go, "Capture");
			// Each page names the upload state it stands for: Capture, Send and Result match
			// UploadFormPModel.States.
			capture.targetState = UploadFormPModel.States.Capture;
			view.submitButton = GButton(capture.gameObject, "Submit");
			// The submit label is a child of the submit button, so its path is
			// UploadForm/Capture/Submit/Label.
			view.submitLabel = Label(view.submitButton.gameObject, "Label");
			view.closeButton = GButton(capture.gameObject, "Close");
			var send = AddUi<UploadFormPage>(go, "Send");
			send.targetState = UploadFormPModel.States.Send;
			Label(send.gameObject, "Sending").text = "Uploading...";
			var result = AddUi<UploadFormPage>(go, "Result");
			result.targetState = UploadFormPModel.States.Result;
			view.resultText = Label(result.gameObject, "Text");
			view.acceptButton = GButton(result.gameObject, "Accept");
		}

		/// <summary>A vote button: its image swaps between the plain and the selected sprite.</summary>
		static SelectableButton VoteButton(GameObject parent, string name)
		{
			var button = GButton(parent, name);
			// The plain sprite goes on the Image GButton added and the selected one on
			// SelectableButton; as two separate Sprite objects they show which state is set.
			button.GetComponent<Image>().sprite = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
			var selectable = button.gameObject.AddComponent<SelectableButton>();
			selectable.selectedSprite = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
			return selectable;
		}

		static void ShareButton(GameObject parent, string name, ShareToPModel.Targets target)
		{
			GButton(parent, name).gameObject.AddComponent<ShareToBtn>().target = target;
		}

		static CadenceDropdown Dropdown(GameObject parent, string name)
		{
			var go = UiChild(parent, name);
			// The dropdown's own object carries a Button, so its path can be clicked; its items
			// are built under Panel by DropdownItem.
			go.AddComponent<Button>();
			var dropdown = go.AddComponent<CadenceDropdown>();
			dropdown.text = Label(go, "Label");
			dropdown.icon = AddUi<Image>(go, "Icon");
			dropdown.panel = UiChild(go, "Panel");
			return dropdown;
		}

		static CadenceDropdownItem DropdownItem(CadenceDropdown dropdown, string name)
		{
			var go = UiChild(dropdown.panel, name);
			go.AddComponent<Button>();
			var item = go.AddComponent<CadenceDropdownItem>();
			item.text = Label(go, "Label");
			// The item's label shows its name, the same string its path uses.
			item.text.text = name;
			item.icon = AddUi<Image>(go, "Icon");
			return item;
		}

		static Button GButton(GameObject parent, string name)
		{
			var go = UiChild(parent, name);
			// The Image is added before the Button; VoteButton reads it back with
			// GetComponent<Image>.
			go.AddComponent<Image>();
			return go.AddComponent<Button>();
		}

		static ButtonTrigger GTrigger(GameObject parent, string name)
		{
			// A trigger is a full GButton with ButtonTrigger on the same object, so the object
			// carries a Button as well.
			return GButton(parent, name).gameObject.AddComponent<ButtonTrigger>();
		}
	}
}
