using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.UI;
using Views.Credits;
using Views.Gospel;
using Views.Menu;
using Views.Settings;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildScreens(Parts p)
		{
			var c = p.controllers;
			var dialogPModel = Add<DialogPModel>(c, "DialogPModel");
			Add<MenuPModel>(c, "MenuPModel");
			var settingsPModel = Add<SettingsPModel>(c, "SettingsPModel");
			Add<CreditsPModel>(c, "CreditsPModel");
			var gospelPModel = Add<GospelPModel>(c, "GospelPModel");
			Add<HudPModel>(c, "HudPModel");
			Add<PlayButtonPModel>(c, "PlayButtonPModel");
			Add<NextButtonPModel>(c, "NextButtonPModel");
			Add<KindsPModel>(c, "KindsPModel");
			var tutorial = Add<TutorialController>(c, "TutorialController");
			var hints = Add<NodeHintController>(c, "NodeHintController");
			var tooltips = Add<TooltipContainer>(c, "TooltipContainer");
			var infoModel = Add<InfoPanelPModel>(c, "InfoPanelPModel");
			var tracksModel = Add<InfoTracksPModel>(c, "InfoTracksPModel");
			Add<InfoTriggerPModel>(c, "InfoTriggerPModel");
			Add<InfoCountPModel>(c, "InfoCountPModel");
			Add<InfoShieldPModel>(c, "InfoShieldPModel");
			Add<InfoNotePModel>(c, "InfoNotePModel");
			Add<TrackSelectPModel>(c, "TrackSelectPModel");
			// The editor's toolbar model, which the HUD, chrome and info panel read (the editor part may have made it).
			if(p.root.GetComponentInChildren<ToolbarPModel>(true) == null) Add<ToolbarPModel>(c, "ToolbarPModel");
			p.links.Add(() => infoModel.toolbarPModel = tracksModel.toolbarPModel = p.root.GetComponentInChildren<ToolbarPModel>(true));

			// The main-menu level's Menu tiles: the graphic with a world-space canvas over the cell (a hit image and the label).
			var tileManager = p.root.GetComponentInChildren<TileManager>(true);
			if(tileManager != null && tileManager.tileDefs != null)
			{
				foreach(var def in tileManager.tileDefs.definitions)
				{
					if(def.type == Tile.Types.Menu) def.prefab = MenuTilePrefab(p);
				}
			}

			// Config assets.
			dialogPModel.infoIcon = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			dialogPModel.warningIcon = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			settingsPModel.resetRequest = Confirm("Warning/WarningTitle", "Settings/WarningResetProgress", "DialogReset", true);
			settingsPModel.unlockAllRequest = Confirm("Warning/WarningTitle", "Settings/WarningUnlockAll", "DialogOk", false);
			gospelPModel.database = StoryDatabase();

			var canvas = p.canvas.gameObject;
			// The start-up fade.
			var fade = View<OverlayView>(canvas, "Overlay");
			Stretch(fade);
			Stretch(fade.image);
			// Only a veil: clicks in the first moments reach what is under it.
			fade.image.raycastTarget = false;

			// Play mode: the HUD, the play button and the next-level button.
			// Widgets sit at the screen's edges, as a HUD and toolbars do, leaving the board free for the pointer.
			var hud = Dock(View<HudView>(canvas, "Hud"), new Vector2(0f, 1f), new Vector2(400f, 100f));
			// Its buttons in a row; hovering the eject and menu buttons shows their tooltip (eject's text follows the preview mode).
			hud.gameObject.AddComponent<HorizontalLayoutGroup>();
			var hover = Tooltip(canvas, "TooltipHud", null);
			hud.ejectTooltipPlayMode = "Tooltip/HudEject";
			hud.ejectTooltipPreviewMode = "Tooltip/ToolbarPreviewExit";
			hud.ejectButton.gameObject.AddComponent<TooltipTrigger>().tooltip = hover;
			var menuTip = hud.toolbarButton.gameObject.AddComponent<TooltipTrigger>();
			menuTip.tooltip = hover;
			menuTip.textID = "Tooltip/ToolbarMenu";
			Dock(View<PlayButtonView>(canvas, "PlayButton"), new Vector2(0.5f, 0f), new Vector2(100f, 100f)).gameObject.AddComponent<Button>();
			var next = Dock(View<NextButtonView>(canvas, "NextButton"), new Vector2(1f, 0f), new Vector2(100f, 100f));
			// The pulse hint hides its own object in Awake: it sits on a child with its image.
			var attractor = AddUi<Image>(next.gameObject, "Attractor").gameObject.AddComponent<NextButtonAttractor>();
			attractor.duration = 1f;
			attractor.ease = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

			// The editor's info panel and track select bar.
			var info = Dock(View<InfoPanelView>(canvas, "InfoPanel"), new Vector2(1f, 0.5f), new Vector2(300f, 600f));
			var infoTracks = View<InfoTracksView>(info.gameObject, "Tracks");
			// One button per track: select (assign the selection's island to it) or, for a track not made yet, add it.
			p.links.Add(() =>
			{
				var trackManager = p.root.GetComponentInChildren<TrackManager>(true);
				for(int i = 0; i < TrackManager.MAX_TRACKS; i++)
				{
					var go = UiChild(infoTracks.gameObject, "Track" + i);
					var model = go.AddComponent<InfoTrackPModel>();
					model.trackID = i;
					var view = go.AddComponent<InfoTrackView>();
					view.viewModel = model;
					view.trackDefs = trackManager.trackDefs;
					Widgets(view);
				}
			});
			var triggerSelect = View<InfoTriggerSelectView>(info.gameObject, "TriggerSelect");
			triggerSelect.prefab = Prefab<InfoTriggerButton>(p, "InfoTriggerButton", true);
			Engine.CreateAsset(() => triggerSelect.prefab.gameObject.AddComponent<Views.Common.ButtonSelectable>());
			triggerSelect.gameObject.AddComponent<GridLayoutGroup>();
			triggerSelect.gameObject.AddComponent<ContentSizeFitter>();
			// The letter pad: one button per letter, A to Z in order (a typed key picks too).
			var triggerInput = View<InfoTriggerInputView>(info.gameObject, "TriggerInput");
			for(char letter = 'A'; letter <= 'Z'; letter++)
			{
				var key = UiChild(triggerInput.gameObject, letter.ToString());
				key.AddComponent<Image>();
				key.AddComponent<Button>();
				key.AddComponent<Views.Common.ButtonSelectable>();
				Widgets(key.AddComponent<InfoTriggerButton>());
			}
			View<InfoCountSelectView>(info.gameObject, "CountSelect").prefab = Prefab<InfoCountButton>(p, "InfoCountButton", true);
			View<InfoShieldView>(info.gameObject, "Shield");
			var note = View<InfoNoteView>(info.gameObject, "Note");
			// The note shortcut: one column of the editor's note grid for the selected node. It sits before the note view
			// so that it is awake (its grid model found) when the note view first hands it a node.
			p.links.Add(() =>
			{
				var grid = p.root.GetComponentInChildren<GridPModel>(true);
				if(grid == null || grid.gridNodePrefab == null) return;
				var element = UnityEngine.Object.Instantiate(grid.gridNodePrefab, info.transform, false);
				element.name = "NoteGrid";
				element.transform.SetSiblingIndex(note.transform.GetSiblingIndex());
				note.gridPModel = element.GetComponent<GridElementPModel>();
			});
			var trackSelect = Dock(View<TrackSelectView>(canvas, "TrackSelect", false), new Vector2(0f, 0f), new Vector2(600f, 100f));
			trackSelect.prefabTrackButton = Prefab<CadenceTrackButton>(p, "CadenceTrackButton", true).gameObject;
			Widgets(trackSelect);

			Dock(View<ChromeView>(canvas, "Chrome"), new Vector2(0.5f, 1f), new Vector2(600f, 80f));
			// The song settings panel at the top-right (the music part fills it with the key signature).
			Dock(View<SongSettingsView>(canvas, "SongSettings"), new Vector2(1f, 1f), new Vector2(300f, 400f));
			Dock(View<MenuSettings>(canvas, "MenuSettings"), new Vector2(1f, 1f), new Vector2(100f, 100f));

			// Menu, settings, dialogs.
			var menu = View<MenuView>(canvas, "Menu");
			Under(menu.menuBtns, menu.editBtn, menu.settingsBtn, menu.jumpLevelBtn, menu.communityBtn, menu.restartBtn, menu.exitBtn, menu.quitBtn);
			Label(menu.editBtn, "TopLevel/SendToEditor");
			Label(menu.settingsBtn, "TopLevel/MenuSettings");
			Label(menu.jumpLevelBtn, "TopLevel/JumpToLevel");
			Label(menu.communityBtn, "TopLevel/Community");
			Label(menu.restartBtn, "TopLevel/Restart");
			Label(menu.exitBtn, "TopLevel/MainMenu");
			Label(menu.quitBtn, "TopLevel/QuitToDesktop");

			// Settings: a row of tabs over one row per section, the chrome on the right, room under the graphics row for the resolution list.
			var settings = Dock(View<SettingsView>(canvas, "Settings", false), new Vector2(0.5f, 0.5f), new Vector2(1200f, 800f));
			settings.linkDiscord = "https://discord.gg/";
			settings.resolutionDropdownTemplate = Engine.CreateAsset(() =>
			{
				var item = Widget<CadenceDropdownItem>(p.prefabs, "ResolutionItem");
				item.gameObject.AddComponent<Button>();
				var data = item.gameObject.AddComponent<SettingsResolutionData>();
				data.dropdown = item;
				return data;
			});
			foreach(SettingsPModel.SettingsFilter f in Enum.GetValues(typeof(SettingsPModel.SettingsFilter)))
			{
				if(f == SettingsPModel.SettingsFilter.Nil) continue;
				var tab = Widget<SettingsMenuBtn>(settings.gameObject, "Tab" + f);
				tab.data = f;
				Place(tab, 200f * ((int)f - 1), 0f, 200f, 100f);
				Label(tab, "Settings/SettingsHeader" + (f == SettingsPModel.SettingsFilter.Graphics ? "Visuals" : f.ToString()));
				var section = UiChild(settings.gameObject, "Section" + f).AddComponent<SettingsSection>();
				section.data = f;
				// Graphics (desktop) and Purchases (mobile) never show together: they share the last row.
				Place(section, 0f, 100f * new[] { 0, 1, 2, 4, 3, 4 }[(int)f], 1000f, 100f);
				section.gameObject.AddComponent<HorizontalLayoutGroup>();
			}
			Widgets(settings);
			Place(settings.backButton, 1000f, 0f, 100f, 100f);
			Place(settings.closeButton, 1100f, 0f, 100f, 100f);
			Place(settings.creditsBtn, 1000f, 100f, 200f, 100f);
			Place(settings.discordButton, 1000f, 200f, 200f, 100f);
			Place(settings.rateGameButton, 1000f, 300f, 200f, 100f);
			// The resolution list drops below its dropdown, one item a row. Its items are clones of one template: once the list
			// is filled (the dropdown then selects its first item), each is named after its resolution, so that click tells them apart.
			var list = (RectTransform)settings.resolutionDropdown.panel.transform;
			list.anchorMin = Vector2.zero;
			list.anchorMax = new Vector2(1f, 0f);
			list.pivot = new Vector2(0.5f, 1f);
			list.sizeDelta = new Vector2(0f, 300f);
			list.gameObject.AddComponent<VerticalLayoutGroup>();
			settings.resolutionDropdown.Triggered += item =>
			{
				foreach(var r in list.GetComponentsInChildren<SettingsResolutionData>(true)) r.name = "Resolution" + r.resolution.width + "x" + r.resolution.height;
			};
			var audio = settings.transform.Find("SectionAudio").gameObject;
			Under(audio, settings.sliderSfx, settings.sliderMusic);
			var progress = settings.transform.Find("SectionProgress").gameObject;
			Under(progress, settings.resetProgress, settings.unlockAll);
			Label(settings.resetProgress, "Settings/SettingsResetProgress");
			Label(settings.unlockAll, "Settings/SettingsUnlockLevels");
			Label(settings.sliderSfx, "Settings/SettingsVolSFX");
			Label(settings.sliderMusic, "Settings/SettingsVolMusic");
			var graphics = settings.transform.Find("SectionGraphics").gameObject;
			Under(graphics, settings.toggleFullscreen, settings.resolutionDropdown);
			foreach(int scale in new[] { 1, 2 })
			{
				var t = Widget<Toggle>(graphics, "Scale" + scale);
				var st = t.gameObject.AddComponent<SettingsScaleToggle>();
				st.scale = scale;
				st.toggle = t;
			}
			var language = settings.transform.Find("SectionLanguage").gameObject;
			foreach(var code in I2.Loc.LocalizationManager.Sources[0].mLanguages)
			{
				var t = Widget<Toggle>(language, code.Code);
				var lt = t.gameObject.AddComponent<SettingsLangToggle>();
				lt.langCode = code.Code;
				lt.toggle = t;
				lt.label = Widget<TextMeshProUGUI>(t.gameObject, "label").gameObject.AddComponent<I2.Loc.Localize>();
			}
			var purchases = settings.transform.Find("SectionPurchases").gameObject;
			Under(purchases, settings.upgradeGameButtonContainer.transform, settings.restorePurchasesButton);
			Under(settings.upgradeGameButtonContainer, settings.upgradeGameButton);

			View<DialogView>(canvas, "Dialog");

			// Story panel, credits, tutorial and tooltips.
			var gospel = View<GospelView>(canvas, "Gospel", false);
			gospel.gospelPModel = gospelPModel;
			gospel.settingsPModel = settingsPModel;
			gospel.config = ScriptableObject.CreateInstance<GospelConfig>();
			gospel.fontSizeDB = FontSizes();
			Widgets(gospel);
			Typewriter(gospel.textField.textField);
			gospel.textField.textField.gameObject.AddComponent<I2.Loc.Localize>();
			gospel.btnNextLvl.gameObject.AddComponent<CadenceButton>();
			Typewriter(gospel.btnNextLvl.label);
			// The last page's button reads "Next level" (the level browser's term for it).
			gospel.btnNextLvl.label.gameObject.AddComponent<I2.Loc.Localize>().mTerm = "Tooltip/BrowserNext";
			var credits = View<CreditsView>(canvas, "Credits");
			credits.crawlSpeed = 0.05f;
			credits.delay = 1f;
			credits.scrollRect.content = UiChild(credits.scrollRect.gameObject, "Content").GetComponent<RectTransform>();
			credits.textContainer.transform.SetParent(credits.scrollRect.content, false);
			Label(credits.textContainer, "TopLevel/MainCreditsBody");

			var tutorialView = View<TutorialView>(canvas, "Tutorial");
			tutorial.tutorialView = tutorialView;
			tutorialView.maskRoot = Add<OrthographicRoot>(tutorialView.gameObject, "MaskRoot");
			Add<PunchoutMask>(tutorialView.maskRoot.gameObject, "Punchout");
			// The mask lesson: its controller, the punch-outs and arrows, and the overlay under the main camera.
			var mask = Add<MaskController>(c, "MaskController");
			tutorial.maskController = mask;
			mask.maskCamera = p.camera;
			mask.focusEase = mask.dragEase = mask.fadeEase = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			mask.focusDuration = 0.5f;
			mask.dragDuration = 1f;
			mask.fadeDuration = 0.5f;
			var overlay = Add<MaskOverlayView>(p.camera.gameObject, "MaskOverlay");
			overlay.maskController = mask;
			overlay.cam = p.camera;
			overlay.mat = new Material(Shader.Find("Unlit/Color"));
			var items = Add<MaskItemsView>(overlay.gameObject, "MaskItems");
			items.maskController = mask;
			items.punchoutA = Child(items.gameObject, "PunchoutA").transform;
			items.punchoutB = Child(items.gameObject, "PunchoutB").transform;
			// The controller moves the two holes onto the lesson's cells; the items view scales them.
			mask.targetA = items.punchoutA;
			mask.targetB = items.punchoutB;
			items.punchoutTrunk = Add<PunchoutTrunk>(items.punchoutB.gameObject, "Trunk");
			items.arrowController = Add<TutorialArrowLine>(items.gameObject, "Arrows");
			items.arrowController.anchorA = items.punchoutA;
			items.arrowController.anchorB = items.punchoutB;
			// Four arrows along the line, each pulsing its sprite in turn.
			for(int i = 0; i < 4; i++)
			{
				var arrow = Add<TutorialArrow>(items.arrowController.gameObject, "Arrow" + i);
				arrow.sprite = Add<SpriteRenderer>(arrow.gameObject, "Sprite");
				arrow.trans = arrow.sprite.transform;
				arrow.duration = 0.5f;
				arrow.loopDelay = 1f;
				arrow.startColor = new Color(1f, 1f, 1f, 0.5f);
				arrow.attractColor = Color.white;
				arrow.attractScale = 1.5f;
				arrow.attractEase = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			}
			tutorial.tooltipInGamePrefab = Engine.CreateAsset(() =>
			{
				var tip = UiChild(p.prefabs, "TooltipInGame");
				tip.AddComponent<VerticalLayoutGroup>();
				tip.AddComponent<CanvasGroup>();
				var view = tip.AddComponent<TooltipView>();
				view.viewModel = tip.AddComponent<TooltipPModel>();
				Widgets(view);
				tip.AddComponent<TooltipActorAnchor>();
				Add<TooltipRecycler>(tip, "Recycler");
				return tip;
			});
			// The node hints (the HUD's help button): the board's definitions give each kind's hint term.
			hints.tooltipInGamePrefab = tutorial.tooltipInGamePrefab;
			hints.textMinCharsForMultiLine = 40f;
			hints.tileDatabase = tileManager != null ? tileManager.tileDefs : null;
			var nodeManager = p.root.GetComponentInChildren<NodeManager>(true);
			hints.nodeDatabase = nodeManager != null ? nodeManager.nodeDefs : null;
			tooltips.oneTapNode = Tooltip(canvas, "TooltipOneTapNode", "Tutorial/TutOneTapNode");
			tooltips.oneNextLevel = Tooltip(canvas, "TooltipNextLevel", "Tutorial/TutOneNextLevel");
			tooltips.nextSection = Tooltip(canvas, "TooltipNextSection", "Tutorial/TutNextSection");
			// The drag lesson of the first campaign level (01 First Light): from its first node to its second.
			tutorial.nodeIDs = new NodeIDProps { oneDragID_A = "l01-node-1", oneDragID_B = "l01-node-2" };
			tutorial.tooltipTwoDraw = new TooltipTutConfig { textID = "Tutorial/TutTwoDragBody" };
			tutorial.dialogOneStart = new DialogRequest { titleID = "DialogWelcome", textID = "Tutorial/TutOneIntroBody", confirmLabelID = "DialogBegin" };
			tutorial.dialogDifficultLevels = new DialogRequest { titleID = "Warning/InfoTilte", textID = "Tutorial/TutDifficultLevels", confirmLabelID = "DialogOk" };
		}

		// ---- helpers ----

		static DialogConfirmRequest Confirm(string title, string text, string confirm, bool destructive)
		{
			return new DialogConfirmRequest { titleID = title, textID = text, confirmLabelID = confirm, cancelLabelID = "DialogCancel", confirmIsDestructive = destructive };
		}

		/// <summary>A view on the canvas with its widgets made for its serialized widget fields.</summary>
		static T View<T>(GameObject parent, string name, bool widgets = true) where T : Component
		{
			var view = AddUi<T>(parent, name);
			if(widgets) Widgets(view);
			return view;
		}

		/// <summary>Anchors a view at a point of the screen's edge (its pivot there too), with a size.</summary>
		static T Dock<T>(T view, Vector2 anchor, Vector2 size) where T : Component
		{
			var rect = (RectTransform)view.transform;
			rect.anchorMin = rect.anchorMax = rect.pivot = anchor;
			rect.anchoredPosition = Vector2.zero;
			rect.sizeDelta = size;
			return view;
		}

		/// <summary>Places a widget in its parent's rect: its top-left corner x, y in from the parent's, with a size.</summary>
		static void Place(Component widget, float x, float y, float width, float height)
		{
			((RectTransform)Dock(widget, new Vector2(0f, 1f), new Vector2(width, height)).transform).anchoredPosition = new Vector2(x, -y);
		}

		static void Stretch(Component view)
		{
			var rect = (RectTransform)view.transform;
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.sizeDelta = Vector2.zero;
		}

		static readonly HashSet<Type> gameWidgets = new HashSet<Type>
		{
			typeof(PointerTrigger), typeof(GospelTextField), typeof(GospelBg), typeof(MixerInstrumentSelectList), typeof(CanvasGroup),
		};

		// Types that need a Button (and an Image) on their own object.
		static readonly HashSet<Type> buttonLike = new HashSet<Type>
		{
			typeof(CadenceButton), typeof(ButtonTrigger), typeof(SelectableButton), typeof(CadenceDropdown), typeof(SettingsMenuBtnSimple),
			typeof(GospelNextButton), typeof(SettingsMenuBtn),
		};

		static bool IsButtonLike(Type t) { return buttonLike.Contains(t); }

		/// <summary>Makes a child widget, named after the field, for each unset serialized field of a widget type.</summary>
		static void Widgets(Component view, int depth = 0)
		{
			if(depth > 3) return;
			foreach(var f in SerializedFields.Serialized(view.GetType()))
			{
				var t = f.FieldType;
				if(f.GetValue(view) as UnityEngine.Object != null) continue;
				if(t == typeof(GameObject))
				{
					f.SetValue(view, UiChild(view.gameObject, f.Name));
				}
				else if(t == typeof(Transform) || t == typeof(RectTransform))
				{
					f.SetValue(view, UiChild(view.gameObject, f.Name).transform);
				}
				else if(typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
					&& (gameWidgets.Contains(t) || buttonLike.Contains(t) || t.Namespace == "UnityEngine.UI" || t.Namespace == "TMPro"))
				{
					f.SetValue(view, Widget(view.gameObject, f.Name, t, depth));
				}
			}
		}

		static T Widget<T>(GameObject parent, string name) where T : Component
		{
			return (T)Widget(parent, name, typeof(T), 0);
		}

		static Component Widget(GameObject parent, string name, Type t, int depth)
		{
			var go = UiChild(parent, name);
			if(IsButtonLike(t) || t == typeof(Button) || t == typeof(Toggle) || t == typeof(Slider)) go.AddComponent<Image>();
			if(IsButtonLike(t)) go.AddComponent<Button>();
			var widget = go.GetComponent(t) ?? go.AddComponent(t);
			if(go.GetComponent<Image>() is Image image) image.sprite = Sprite.Create(null, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
			Widgets(widget, depth + 1);
			return widget;
		}

		/// <summary>Moves widgets under a parent object (a panel, a section).</summary>
		static void Under(GameObject parent, params Component[] widgets)
		{
			foreach(var w in widgets) w.transform.SetParent(parent.transform, false);
		}

		/// <summary>A prefab: an asset object with the component (and a Button) and its widgets.</summary>
		static T Prefab<T>(Parts p, string name, bool button) where T : Component
		{
			return Engine.CreateAsset(() =>
			{
				var go = UiChild(p.prefabs, name);
				go.AddComponent<Image>();
				if(button) go.AddComponent<Button>();
				var c = go.AddComponent<T>();
				Widgets(c);
				return c;
			});
		}

		static TooltipPModel Tooltip(GameObject canvas, string name, string textID)
		{
			// At the top of the screen, under the toolbar, clear of the board.
			var view = Dock(AddUi<TooltipView>(canvas, name), new Vector2(0.5f, 1f), new Vector2(400f, 80f));
			((RectTransform)view.transform).anchoredPosition = new Vector2(0f, -100f);
			view.gameObject.AddComponent<VerticalLayoutGroup>();
			view.gameObject.AddComponent<CanvasGroup>();
			var model = view.gameObject.AddComponent<TooltipPModel>();
			model.textID = textID;
			view.viewModel = model;
			Widgets(view);
			return model;
		}

		/// <summary>A child text showing the translation of a term (I2's Localize), as the buttons' labels.</summary>
		static void Label(Component widget, string term)
		{
			var text = AddUi<TextMeshProUGUI>(widget.gameObject, "Label");
			text.gameObject.AddComponent<I2.Loc.Localize>().mTerm = term;
		}

		static void Typewriter(TextMeshProUGUI text)
		{
			text.gameObject.AddComponent<Febucci.UI.TextAnimator_TMP>();
			text.gameObject.AddComponent<Febucci.UI.TypewriterByCharacter>();
		}

		static GameObject MenuTilePrefab(Parts p)
		{
			return Prefab(p, "TileMenu", go =>
			{
				go.AddComponent<MeshRenderer>();
				go.AddComponent<ActorMaterialSwitcher>();
				var graphic = go.AddComponent<TileMenuGraphic>();
				graphic.overOffset = new Vector3(0f, 0.1f, 0f);
				// Lying flat under the top-down camera: 100 canvas units make one cell.
				var canvas = AddUi<Canvas>(go, "Canvas");
				canvas.renderMode = RenderMode.WorldSpace;
				var rect = (RectTransform)canvas.transform;
				rect.sizeDelta = new Vector2(100f, 100f);
				rect.localScale = Vector3.one * 0.01f;
				rect.localRotation = Quaternion.Euler(90f, 0f, 0f);
				var button = AddUi<Image>(canvas.gameObject, "Button");
				((RectTransform)button.transform).sizeDelta = new Vector2(100f, 100f);
				button.gameObject.AddComponent<TileMenuGraphicHelper>().tileMenuGraphic = graphic;
				graphic.text = AddUi<TextMeshProUGUI>(button.gameObject, "Label");
				graphic.text.raycastTarget = false;
				graphic.text.gameObject.AddComponent<I2.Loc.Localize>();
			});
		}

		static GospelDB StoryDatabase()
		{
			// Story pages per campaign section and level (the shipped levels: section 1 has three, section 2 one), and the game end (6-1).
			var db = ScriptableObject.CreateInstance<GospelDB>();
			db.table1 = new List<GospelEntry> { Story("Gospel/W1L1a", "Gospel/W1L1b"), Story("Gospel/W1L2"), Story("Gospel/W1L3") };
			db.table2 = new List<GospelEntry> { Story("Gospel/W2L1") };
			db.table3 = new List<GospelEntry>();
			db.table4 = new List<GospelEntry>();
			db.table5 = new List<GospelEntry>();
			db.table6 = new List<GospelEntry> { Story("Gospel/End1", "Gospel/End2") };
			return db;
		}

		static GospelEntry Story(params string[] locIDs)
		{
			var items = new GospelItem[locIDs.Length];
			for(int i = 0; i < locIDs.Length; i++) items[i] = new GospelItem { locID = locIDs[i], text = I2.Loc.LocalizationManager.GetTermTranslation(locIDs[i]) };
			return new GospelEntry { items = items };
		}

		static FontSizeConfigDB FontSizes()
		{
			var db = ScriptableObject.CreateInstance<FontSizeConfigDB>();
			var item = ScriptableObject.CreateInstance<FontSizeConfig>();
			item.name = "Default";
			db.items = new List<FontSizeConfig> { item };
			return db;
		}
	}
}
