/*
 * Builds the level part of the scene: it adds the user, level, progress and version managers, sets
 * up the level browser's presentation model with its dialog requests, and builds three UI pieces
 * under the canvas: the browser panel, the toolbar's level label and the menu's campaign list. One
 * row prefab is made once and handed to both lists. Fields that point at objects from other parts
 * are filled in a callback queued on p.links, which also captures the menu panel returned by
 * BuildMenuLevels. The helpers name each child so the hierarchy matches the click paths listed on
 * BuildLevels.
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
		/// Levels, profiles and progress: the managers, the level browser (LevelSelectPModel with its
		/// LevelsList panel), the toolbar's level label and the main menu's campaign list.
		/// Paths a player can click (under Canvas):
		///   LevelLabel                                     opens the browser
		///   Levels/Header/Campaign, Levels/Header/User     data-source tabs (editor builds)
		///   Levels/Buttons/New|Reset|Save|SaveAs|Edit|Delete|Workshop|Close, Levels/Overlay
		///   Levels/List/Content/&lt;row&gt;, its Transfer child  load or transfer a level
		///   MenuLevels/List/Content/&lt;row&gt;                  load a campaign level
		/// </summary>
		static partial void BuildLevels(Parts p)
		{
			Add<UserManager>(p.managers, "UserManager");
			var levels = Add<LevelManager>(p.managers, "LevelManager");
			levels.startLevel = 0;
			// The load-failure alert sets only a text and a confirm label, while the browser's
			// requests below also set a cancel label.
			levels.alertLoadFailed = new DialogRequest { textID = "DialogLoadFailed", confirmLabelID = "DialogOk" };
			Add<ProgressManager>(p.managers, "ProgressManager");
			var version = Add<VersionManager>(p.managers, "VersionManager");
			version.major = 1;
			version.minor = 0;

			var select = Add<LevelSelectPModel>(p.controllers, "LevelSelectPModel");
			// The rename prompt uses one ID for both its text and its confirm button.
			select.editNameRequest = new DialogPromptRequest { textID = "Levels/Rename", confirmLabelID = "Levels/Rename", cancelLabelID = "DialogCancel" };
			select.confirmNewLevel = new DialogConfirmRequest { textID = "DialogNewLevel", confirmLabelID = "Levels/New", cancelLabelID = "DialogCancel" };
			// Of the four browser dialogs, only the delete confirmation is flagged as destructive.
			select.confirmDelete = new DialogConfirmRequest { textID = "DialogDelete", confirmLabelID = "Levels/Delete", cancelLabelID = "DialogCancel", confirmIsDestructive = true };
			select.confirmReload = new DialogConfirmRequest { textID = "DialogReload", confirmLabelID = "DialogReload", cancelLabelID = "DialogCancel" };
			var menuLevels = Add<MenuLevelListPModel>(p.controllers, "MenuLevelListPModel");

			// The row prefab is built once and shared by the browser list and the menu list, so
			// any change to LevelRowPrefab shows in both.
			var row = Engine.CreateAsset(() => LevelRowPrefab());
			BuildLevelsList(p, row);
			BuildLevelLabel(p);
			// The returned panel is kept so the link callback below can hand it to MenuView.
			var menuPanel = BuildMenuLevels(p, row, menuLevels);

			// The toolbar and share models and the in-game menu come from later parts.
			p.links.Add(() =>
			{
				// Passing true makes the search include inactive objects. These two assignments
				// have no null check, so a missing model leaves the field null.
				select.toolbarPModel = p.root.GetComponentInChildren<ToolbarPModel>(true);
				select.shareToPModel = p.root.GetComponentInChildren<ShareToPModel>(true);
				// The in-game menu's "jump to level" panel is the campaign list.
				var menu = p.root.GetComponentInChildren<MenuView>(true);
				if(menu != null) menu.levelsList = menuPanel;
			});
		}

		static void BuildLevelsList(Parts p, GameObject row)
		{
			// The child names here ("Levels", "Header", "Buttons", "List") form the click paths
			// listed on BuildLevels.
			var panel = UiChild(p.canvas.gameObject, "Levels");
			var list = panel.AddComponent<LevelsList>();
			list.listItemPrefab = row;
			list.header = Label(panel, "Title");
			list.overlay = AddUi<PointerTrigger>(panel, "Overlay");

			list.headerContainer = UiChild(panel, "Header");
			DataSourceTab(list.headerContainer, "Campaign", LevelSelectPModel.DataSources.Campaign);
			DataSourceTab(list.headerContainer, "User", LevelSelectPModel.DataSources.Users);

			var buttons = UiChild(panel, "Buttons");
			// New, Reset, Delete, Workshop and Close get a ButtonTrigger on top of their Button,
			// while Save, SaveAs and Edit stay plain Buttons.
			list.newButton = TriggerButton(buttons, "New");
			list.resetButton = TriggerButton(buttons, "Reset");
			list.saveButton = AddUi<Button>(buttons, "Save");
			list.saveAsButton = AddUi<Button>(buttons, "SaveAs");
			list.editButton = AddUi<Button>(buttons, "Edit");
			list.deleteButton = TriggerButton(buttons, "Delete");
			list.workshopButton = TriggerButton(buttons, "Workshop");
			list.closeButton = TriggerButton(buttons, "Close");
			list.firstTimeMessage = Label(panel, "FirstTimeMessage");
			list.firstTimeMessage.text = "No levels yet";

			// listTransform gets the ScrollRect's own transform ("List"), not its "Content" child.
			list.listTransform = ScrollList(panel);
		}

		static void BuildLevelLabel(Parts p)
		{
			// At the top of the screen, in the middle of the toolbar's row (its parts fill it).
			var go = UiChild(p.canvas.gameObject, "LevelLabel");
			var rect = (RectTransform)go.transform;
			// Anchors and pivot all at (0.5, 1) pin the label's top-centre to the canvas's
			// top-centre, so the 400 x 40 rect hangs down from the top edge.
			rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0.5f, 1f);
			rect.sizeDelta = new Vector2(400f, 40f);
			go.AddComponent<Button>();
			var view = go.AddComponent<LevelLabelView>();
			view.label = Label(go, "Caption");
			view.textField = FallbackText(go, "Name");
			view.campaingIcon = AddUi<Image>(go, "CampaignIcon");
			view.fileBrowserIcon = AddUi<Image>(go, "FileIcon");
			// GetComponentsInChildren also returns the root's own RectTransform, which the check
			// below skips. It also reaches grandchildren such as the Text and Fallback labels
			// inside Name, so those are stretched too.
			foreach(var part in go.GetComponentsInChildren<RectTransform>(true))
			{
				if(part == rect) continue;
				// Full-range anchors with a zero sizeDelta make each part cover its parent
				// exactly.
				part.anchorMin = Vector2.zero;
				part.anchorMax = Vector2.one;
				part.sizeDelta = Vector2.zero;
			}
		}

		static GameObject BuildMenuLevels(Parts p, GameObject row, MenuLevelListPModel model)
		{
			var panel = UiChild(p.canvas.gameObject, "MenuLevels");
			panel.AddComponent<LayoutElement>();
			var fitter = panel.AddComponent<MenuLevelsFitter>();
			// The menu list gets a fitter with screenFill 0.5, which the browser panel does not
			// get.
			fitter.screenFill = 0.5f;
			var list = panel.AddComponent<MenuLevelsList>();
			list.viewModel = model;
			list.listItemPrefab = row;
			list.header = Label(panel, "Title");
			// Unlike the browser, the menu list is not handed its scroll transform, so the return
			// value is dropped here.
			ScrollList(panel);
			return panel;
		}

		/// <summary>A list row: Button on the row, the "1. name" label, the selection cursor and the transfer button.</summary>
		static GameObject LevelRowPrefab()
		{
			// The RectTransform is given at creation, so the UI children added below can be placed
			// in it.
			var go = new GameObject("Row", typeof(RectTransform));
			go.AddComponent<Button>();
			var item = go.AddComponent<LevelsListItem>();
			item.label = FallbackText(go, "Label");
			item.cursor = AddUi<Image>(go, "Cursor");
			item.transferButton = AddUi<Button>(go, "Transfer");
			return go;
		}

		static RectTransform ScrollList(GameObject panel)
		{
			var scroll = AddUi<ScrollRect>(panel, "List");
			// The scroll view's content is its "Content" child, which is where list rows are
			// expected to go.
			scroll.content = (RectTransform)UiChild(scroll.gameObject, "Content").transform;
			return (RectTransform)scroll.transform;
		}

		static ButtonTrigger TriggerButton(GameObject parent, string name)
		{
			var go = UiChild(parent, name);
			go.AddComponent<Button>();
			// The Button stays on the same object, and the caller gets only the ButtonTrigger.
			return go.AddComponent<ButtonTrigger>();
		}

		static void DataSourceTab(GameObject parent, string name, LevelSelectPModel.DataSources source)
		{
			var go = UiChild(parent, name);
			go.AddComponent<Button>();
			var tab = go.AddComponent<ListDataSourceButton>();
			tab.data = source;
			// Each tab carries the data source it stands for, plus a "Selected" image child stored
			// as its background.
			tab.bg = AddUi<Image>(go, "Selected");
		}

		static TextMeshProUGUI Label(GameObject parent, string name)
		{
			return AddUi<TextMeshProUGUI>(parent, name);
		}

		static FallbackLabel FallbackText(GameObject parent, string name)
		{
			var label = AddUi<FallbackLabel>(parent, name);
			// A FallbackLabel holds two TextMeshPro children, "Text" as primary and "Fallback" as
			// fallback.
			label.primary = Label(label.gameObject, "Text");
			label.fallback = Label(label.gameObject, "Fallback");
			return label;
		}
	}
}
