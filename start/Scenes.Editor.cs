using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildEditor(Parts p)
		{
			// Drawing: DrawManager with its selection graphics, the drag line and the lock icon it hands out.
			var drawObject = Child(p.managers, "DrawManager");
			var draw = drawObject.AddComponent<DrawManager>();
			draw.collisionMask = -1;
			draw.detectThreshold = 10f;
			draw.doubleClickDistThres = 20f;
			draw.detectTimeThreshold = 0.4f;
			draw.detectTimeThresholdTouch = 0.4f;
			draw.selectionLineEase = 0.3f;
			draw.linePrefab = Engine.CreateAsset(() => SelectionLinePrefab());
			draw.lockedIconPrefab = Engine.CreateAsset(() => new GameObject("LockIcon").AddComponent<LockIcon>());
			Add<Selector>(drawObject, "Selector");
			Add<TileSelector>(drawObject, "TileSelector");

			// The floor: the ray from the pointer hits it where there is no piece (an empty cell).
			var floor = Child(p.scene, "Floor");
			floor.AddComponent<MeshRenderer>();
			var floorCollider = floor.AddComponent<BoxCollider>();
			floorCollider.size = new Vector3(200f, 0.02f, 200f);
			floorCollider.center = new Vector3(0f, -0.01f, 0f);
			var floorGrid = floor.AddComponent<FloorGrid>();
			floorGrid.matDefault = new Material((Shader)null) { name = "FloorDefault" };
			floorGrid.matEdit = new Material((Shader)null) { name = "FloorEdit" };
			floorGrid.matErase = new Material((Shader)null) { name = "FloorErase" };

			Add<UndoManager>(p.managers, "UndoManager");

			var verlet = Add<VerletManager>(p.managers, "VerletManager");
			verlet.verletAnchorPrefab = Engine.CreateAsset(() =>
			{
				var anchor = new GameObject("VerletNodeAnchor");
				anchor.AddComponent<VerletPoint>();
				anchor.AddComponent<VerletEdge>();
				anchor.AddComponent<VerletNodeAnchor>();
				return anchor;
			});

			Add<GhostManager>(p.managers, "GhostManager");

			// The OS cursor follows DrawManager.cursor.
			var cursor = Add<CadenceCursor>(p.managers, "CadenceCursor");
			cursor.cursors = new System.Collections.Generic.List<CadenceCusorBinding>();
			foreach(CursorIcons icon in Enum.GetValues(typeof(CursorIcons)))
			{
				cursor.cursors.Add(new CadenceCusorBinding { cursor = icon, texture = new Texture2D(32, 32) { name = "Cursor" + icon }, placement = new Vector2(0.5f, 0.5f) });
			}

			BuildEditorModels(p);
			BuildEditorToolbars(p);
			BuildEditorGrid(p);
		}

		/// <summary>The editor's view models: the toolbar (on the object holding the music part's mixer model), top bar, tools panel, draw modes, grid.</summary>
		static void BuildEditorModels(Parts p)
		{
			var toolbarTransform = p.controllers.transform.Find("Toolbar");
			var toolbarObject = toolbarTransform != null ? toolbarTransform.gameObject : Child(p.controllers, "Toolbar");
			var toolbar = toolbarObject.AddComponent<ToolbarPModel>();
			var top = Add<ToolbarTopPModel>(p.controllers, "ToolbarTopPModel");
			top.confirmReload = new DialogConfirmRequest { titleID = "Warning/WarningTitle", textID = "Toolbar/ConfirmReload", confirmLabelID = "DialogReset" };
			var tools = Add<ToolsPanelPModel>(p.controllers, "ToolsPanelPModel");
			tools.parentView = toolbar;
			Add<DrawModePModel>(p.controllers, "DrawModePModel");

			var grid = Add<GridPModel>(p.controllers, "GridPModel");
			grid.toolbarPModel = toolbar;
			grid.colorPalette = ScriptableObject.CreateInstance<ColorPalette>();
			grid.gridNodePrefab = Engine.CreateAsset(() => GridElementPrefab(p));
			Add<GridMeterPModel>(grid.gameObject, "GridMeterPModel").parent = grid;
			Add<GridGrainPModel>(grid.gameObject, "GridGrainPModel").parent = grid;
			Add<GridRangePModel>(grid.gameObject, "GridRangePModel");

			// The screens part's kinds model (the palette's enabled kinds) and info panel models come after this part.
			p.links.Add(() =>
			{
				tools.kindsPModel = p.root.GetComponentInChildren<KindsPModel>(true);
				var info = p.root.GetComponentInChildren<InfoPanelPModel>(true);
				if(info != null) info.toolbarPModel = toolbar;
				var tracks = p.root.GetComponentInChildren<InfoTracksPModel>(true);
				if(tracks != null) tracks.toolbarPModel = toolbar;
				// The trigger list lays its buttons out in a grid sized to its content.
				var triggers = p.root.GetComponentInChildren<InfoTriggerSelectView>(true);
				if(triggers != null && triggers.GetComponent<GridLayoutGroup>() == null) triggers.gameObject.AddComponent<GridLayoutGroup>();
				if(triggers != null && triggers.GetComponent<ContentSizeFitter>() == null) triggers.gameObject.AddComponent<ContentSizeFitter>();
			});
		}

		/// <summary>The top bar, the tools panel, the draw-mode buttons and the bottom palette, under the canvas.</summary>
		static void BuildEditorToolbars(Parts p)
		{
			var canvas = p.canvas.gameObject;
			var toolbar = EditorUi(canvas, "Toolbar", 0f, 0f, 1920f, 1080f);
			toolbar.AddComponent<ToolbarView>();

			var top = EditorUi(toolbar, "Top", 0f, 1040f, 1920f, 40f).AddComponent<ToolbarTopView>();
			float x = 0f;
			Func<string, GameObject> topButton = name =>
			{
				var go = EditorUi(top.gameObject, name, x, 0f, 40f, 40f);
				go.AddComponent<Button>();
				x += 50f;
				return go;
			};
			top.menuButton = topButton("Menu").GetComponent<Button>();
			top.filesButton = topButton("Files").GetComponent<Button>();
			top.saveButton = topButton("Save").AddComponent<ButtonTrigger>();
			top.newLvlButton = topButton("New").GetComponent<Button>();
			top.deleteButton = topButton("Delete").GetComponent<Button>();
			top.previewButton = topButton("Preview").GetComponent<Button>();
			top.camResetButton = topButton("CamReset").GetComponent<Button>();
			topButton("Undo").AddComponent<UndoButton>();
			topButton("Redo").AddComponent<RedoButton>();
			top.resetButton = topButton("Reset").AddComponent<CadenceButton>();
			var song = topButton("SongSettings");
			top.songSettingsButton = song.AddComponent<ButtonTrigger>();
			song.AddComponent<SimpleSelectableBtn>().bg = EditorUi(song, "Bg", 0f, 0f, 40f, 40f).AddComponent<Image>();
			top.mixerButton = topButton("Mixer").AddComponent<ButtonTrigger>();
			top.gridButton = topButton("Grid").AddComponent<ButtonTrigger>();
			EditorUi(top.gameObject, "LevelName", 1200f, 0f, 400f, 40f).AddComponent<TMPro.TextMeshProUGUI>();

			// The tools panel: draw modes and line modes, on the left edge.
			var tools = EditorUi(toolbar, "Tools", 0f, 500f, 50f, 400f);
			tools.AddComponent<ToolsPanelView>();
			float y = 350f;
			foreach(var mode in new[] { DrawManager.Modes.Select, DrawManager.Modes.Create, DrawManager.Modes.Erase, DrawManager.Modes.Move })
			{
				SelectableBg<ToolsDrawModeButton, DrawManager.Modes>(tools, mode.ToString(), 0f, y, mode);
				y -= 50f;
			}
			foreach(var line in new[] { Edge.Types.Forward, Edge.Types.Default, Edge.Types.Instant })
			{
				SelectableBg<ToolsLineModeButton, Edge.Types>(tools, "Line" + line, 0f, y, line);
				y -= 50f;
			}

			// The draw-mode buttons (the second view of the draw mode), on the right edge.
			var modes = EditorUi(toolbar, "DrawModes", 1870f, 600f, 50f, 200f);
			modes.AddComponent<DrawModesView>();
			y = 150f;
			foreach(var mode in new[] { DrawManager.Modes.Select, DrawManager.Modes.Create, DrawManager.Modes.Erase, DrawManager.Modes.Move })
			{
				var go = EditorUi(modes, mode.ToString(), 0f, y, 50f, 50f);
				go.AddComponent<Button>();
				var b = go.AddComponent<DrawModeButton>();
				b.mode = mode;
				b.bg = EditorUi(go, "Bg", 0f, 0f, 50f, 50f).AddComponent<Image>();
				y -= 50f;
			}

			// The bottom palette: node and tile kinds in rows, the line modes, the twirl.
			var bottom = EditorUi(canvas, "BottomToolbar", 60f, 0f, 1200f, 150f);
			var bottomView = bottom.AddComponent<BottomToolbarView>();
			bottomView.canvasGroup = bottom.AddComponent<CanvasGroup>();
			var nodeRow = EditorUi(bottom, "Nodes", 0f, 100f, 1200f, 50f);
			x = 0f;
			foreach(Node.Types type in Enum.GetValues(typeof(Node.Types)))
			{
				SelectableBg<NodeTypeButton, Node.Types>(nodeRow, type.ToString(), x, 0f, type);
				x += 50f;
			}
			var tileRows = EditorUi(bottom, "Tiles", 0f, 0f, 1200f, 100f);
			bottomView.tileModeOffsetPanel = (RectTransform)tileRows.transform;
			var tileRow = EditorUi(tileRows, "Row", 0f, 50f, 1200f, 50f);
			x = 0f;
			// The kinds the game maps to a behaviour (those with a definition).
			foreach(Tile.Types type in tileGraphics.Keys)
			{
				SelectableBg<TileTypeButton, Tile.Types>(tileRow, type.ToString(), x, 0f, type);
				x += 50f;
			}
			var lines = EditorUi(bottom, "Lines", 1050f, 0f, 50f, 150f);
			bottomView.lineModeOffsetPanel = (RectTransform)lines.transform;
			y = 100f;
			foreach(var line in new[] { Edge.Types.Forward, Edge.Types.Default, Edge.Types.Instant })
			{
				SelectableBg<ToolsLineModeButton, Edge.Types>(lines, "Line" + line, 0f, y, line);
				y -= 50f;
			}
			var twirl = EditorUi(bottom, "Twirl", 1150f, 100f, 50f, 50f);
			twirl.AddComponent<Button>();
			twirl.AddComponent<ButtonTrigger>();
			var twirlButton = twirl.AddComponent<TwirlButton>();
			twirlButton.image = EditorUi(twirl, "Arrow", 0f, 0f, 50f, 50f).AddComponent<Image>();
			twirlButton.twirledRotation = 180f;
			bottomView.twirlButton = twirlButton;
		}

		/// <summary>The note grid: track tabs, piano (expert) button, close button, meter picker, and the scroll area the grid elements go into.</summary>
		static void BuildEditorGrid(Parts p)
		{
			var view = EditorUi(p.canvas.gameObject, "Grid", 0f, 0f, 1920f, 360f);
			var grid = view.AddComponent<GridView>();
			grid.chrome = EditorUi(view, "Chrome", 0f, 320f, 1920f, 4f).AddComponent<Image>();
			grid.gridBtnPrefab = Engine.CreateAsset(() => EditorUiAsset<GridViewBtn>("GridViewBtn").gameObject);
			var scroll = EditorUi(view, "Scroll", 0f, 0f, 1700f, 320f);
			scroll.AddComponent<ScrollRect>();
			grid.scrollParent = (RectTransform)scroll.transform;
			var content = UiChild(scroll, "Content");
			var contentRect = (RectTransform)content.transform;
			contentRect.anchorMin = contentRect.anchorMax = new Vector2(0f, 1f);
			contentRect.pivot = new Vector2(0f, 1f);
			contentRect.anchoredPosition = new Vector2(20f, -10f);
			contentRect.sizeDelta = new Vector2(1600f, 300f);
			var layout = content.AddComponent<HorizontalLayoutGroup>();
			layout.childForceExpandWidth = false;
			layout.childForceExpandHeight = false;
			layout.spacing = 10f;
			scroll.GetComponent<ScrollRect>().content = contentRect;
			grid.scrollContainer = contentRect;

			var piano = EditorUi(view, "Piano", 1720f, 270f, 40f, 40f);
			piano.AddComponent<Button>();
			grid.pianoBtn = piano.AddComponent<SimpleSelectableBtn>();
			grid.pianoBtn.bg = EditorUi(piano, "Bg", 0f, 0f, 40f, 40f).AddComponent<Image>();
			var close = EditorUi(view, "Close", 1870f, 270f, 40f, 40f);
			close.AddComponent<Button>();
			grid.closeBtn = close.AddComponent<ButtonTrigger>();

			var palette = ScriptableObject.CreateInstance<ColorPalette>();
			for(int i = 0; i < TrackManager.MAX_TRACKS; i++)
			{
				var tab = EditorUi(view, "Track" + i, 1720f + 50f * (i % 4), 200f - 50f * (i / 4), 40f, 40f);
				tab.AddComponent<Button>();
				var btn = tab.AddComponent<GridTrackBtn>();
				btn.trackId = i;
				btn.colorPalette = palette;
				btn.braceBL = EditorUi(tab, "BraceBL", 0f, 0f, 5f, 5f).AddComponent<Image>();
				btn.braceBR = EditorUi(tab, "BraceBR", 35f, 0f, 5f, 5f).AddComponent<Image>();
				btn.trackIcon = EditorUi(tab, "Icon", 5f, 5f, 30f, 30f).AddComponent<Image>();
				btn.bg = EditorUi(tab, "Bg", 0f, 0f, 40f, 40f).AddComponent<Image>();
				var add = EditorUi(tab, "Add", 0f, 0f, 40f, 40f);
				add.AddComponent<Image>();
				add.AddComponent<Button>();
				var addIcon = add.AddComponent<InfoPanelAddIcon>();
				addIcon.icon = EditorUi(add, "Icon", 0f, 0f, 40f, 40f).AddComponent<Image>();
				btn.addBtn = addIcon;
			}

			// The range strip: one item per note on offer, highest at the top, and the min and max handles beside it on its
			// top-left anchor (a handle's place is read against the strip's anchored top and height).
			var range = EditorUi(view, "Range", 1700f, 10f, 20f, 300f);
			var items = UiChild(range, "Items");
			var itemsRect = (RectTransform)items.transform;
			itemsRect.anchorMin = itemsRect.anchorMax = itemsRect.pivot = new Vector2(0f, 1f);
			itemsRect.sizeDelta = new Vector2(12f, 300f);
			var itemsLayout = items.AddComponent<VerticalLayoutGroup>();
			var rangeView = items.AddComponent<GridRangeView>();
			// An Image without a sprite has no size of its own: the items share the strip's height.
			rangeView.rangeItemPrefab = Engine.CreateAsset(() =>
			{
				var item = new GameObject("GridRangeItem", typeof(RectTransform));
				item.AddComponent<Image>();
				var size = item.AddComponent<LayoutElement>();
				size.preferredWidth = size.preferredHeight = 0f;
				return item;
			});
			rangeView.gridColorConfig = ScriptableObject.CreateInstance<GridColorConfig>();
			rangeView.gridColorConfig.colorScale = OctaveColors(Color.cyan);
			rangeView.gridColorConfig.tonicColor = Color.white;
			rangeView.gridColorConfig.defaultColor = Color.cyan;
			rangeView.colorScaleDisabled = OctaveColors(Color.gray);
			rangeView.minHandle = RangeHandle(range, "MinHandle", itemsLayout, true);
			rangeView.maxHandle = RangeHandle(range, "MaxHandle", itemsLayout, false);

			// The meter picker: the linked button shows the meter and opens the dropdown under it, which lists the values as
			// buttons. The dropdown and the button both ask for the one GridTimePModel (the meter's), so a grain dropdown
			// would only set the meter.
			var meter = EditorUi(view, "MeterButton", 1720f, 150f, 90f, 40f);
			meter.AddComponent<Button>();
			EditorUi(meter, "Label", 0f, 0f, 90f, 40f).AddComponent<TMPro.TextMeshProUGUI>();
			meter.AddComponent<GridLinkedTimeButton>();
			TimeDropDown(view, "Meter", 1720f, 0f, new[] { 1f, 2f, 4f });
		}

		// One colour per octave (the expert mode's eight steps), darker downwards.
		static ColorBrewerScale OctaveColors(Color color)
		{
			var scale = ScriptableObject.CreateInstance<ColorBrewerScale>();
			scale.steps8 = new System.Collections.Generic.List<Color>();
			for(int i = 0; i < 8; i++) scale.steps8.Add(color * (1f - i / 10f));
			return scale;
		}

		static GridRangeLollipop RangeHandle(GameObject parent, string name, VerticalLayoutGroup strip, bool useOffset)
		{
			var go = UiChild(parent, name);
			var rect = (RectTransform)go.transform;
			rect.anchorMin = rect.anchorMax = new Vector2(0f, 1f);
			rect.pivot = new Vector2(0f, 0.5f);
			rect.sizeDelta = new Vector2(20f, 10f);
			go.AddComponent<Image>();
			var handle = go.AddComponent<GridRangeLollipop>();
			handle.scrollArea = strip;
			handle.useOffset = useOffset;
			return handle;
		}

		static void TimeDropDown(GameObject parent, string name, float x, float y, float[] values)
		{
			var drop = EditorUi(parent, name, x, y, 90f, 50f * values.Length);
			drop.AddComponent<GridTimeDropDown>();
			for(int i = 0; i < values.Length; i++)
			{
				var go = EditorUi(drop, name + values[i], 0f, 50f * i, 90f, 50f);
				go.AddComponent<Button>();
				EditorUi(go, "Label", 0f, 0f, 90f, 50f).AddComponent<TMPro.TextMeshProUGUI>();
				go.AddComponent<GridTimeButton>().value = values[i];
			}
		}

		/// <summary>One grid element (a column of the sequencer): model, view with its note surface, out-of-bounds bands and node indicators.</summary>
		static GameObject GridElementPrefab(Parts p)
		{
			var element = UiChild(p.prefabs, "GridElement");
			var rect = (RectTransform)element.transform;
			rect.anchorMin = rect.anchorMax = new Vector2(0f, 1f);
			rect.pivot = new Vector2(0f, 1f);
			var model = element.AddComponent<GridElementPModel>();
			element.AddComponent<LayoutElement>();
			var view = element.AddComponent<GridElementView>();
			view.viewModel = model;
			view.defaultColor = Color.gray;
			var surface = UiChild(element, "Grid");
			var surfaceRect = (RectTransform)surface.transform;
			surfaceRect.anchorMin = surfaceRect.anchorMax = new Vector2(0f, 1f);
			surfaceRect.pivot = new Vector2(0f, 1f);
			surfaceRect.anchoredPosition = new Vector2(0f, -20f);
			var raw = surface.AddComponent<RawImage>();
			raw.texture = new Texture2D(16, 16) { name = "GridCell" };
			view.grid = surfaceRect;
			view.outOfBoundsHigh = EditorUi(element, "OutOfBoundsHigh", 0f, 0f, 200f, 8f).transform;
			view.outOfBoundsLow = EditorUi(element, "OutOfBoundsLow", 0f, 0f, 200f, 8f).transform;
			view.gridBtnPrefab = EditorUiAsset<GridViewBtn>("GridViewBtn").gameObject;
			view.gridNotePrefab = NotePrefab();
			view.gridNoteOutOfBoundsPrefab = EditorUiAsset<Image>("GridNoteOutOfBounds").gameObject;

			// The node indicators: one 20 px button per node, side by side in the 20 px band above the note surface.
			var indicators = UiChild(element, "Indicators");
			var indicatorsRect = (RectTransform)indicators.transform;
			indicatorsRect.anchorMin = indicatorsRect.pivot = new Vector2(0f, 1f);
			indicatorsRect.anchorMax = Vector2.one;
			indicatorsRect.anchoredPosition = Vector2.zero;
			indicatorsRect.sizeDelta = new Vector2(0f, 20f);
			var indicatorLayout = indicators.AddComponent<HorizontalLayoutGroup>();
			indicatorLayout.childControlWidth = indicatorLayout.childControlHeight = false;
			var indicatorView = indicators.AddComponent<GridNodeIndicatorView>();
			indicatorView.viewModel = model;
			var indicatorBtn = EditorUiAsset<Image>("GridNodeIndicatorBtn").gameObject;
			((RectTransform)indicatorBtn.transform).sizeDelta = new Vector2(20f, 20f);
			indicatorBtn.AddComponent<Button>();
			var ib = indicatorBtn.AddComponent<GridNodeIndicatorBtn>();
			ib.icon = EditorUi(indicatorBtn, "Icon", 2f, 2f, 16f, 16f).AddComponent<Image>();
			indicatorView.gridBtnPrefab = indicatorBtn;
			SerializedFields.FillPlaceholders(element);
			return element;
		}

		static GameObject NotePrefab()
		{
			var note = EditorUiAsset<Image>("GridNote").gameObject;
			var rect = (RectTransform)note.transform;
			rect.anchorMin = rect.anchorMax = new Vector2(0f, 1f);
			rect.pivot = new Vector2(0f, 1f);
			note.AddComponent<Button>();
			note.AddComponent<GridNoteBtn>();
			return note;
		}

		/// <summary>A UI object at x, y (its bottom-left corner, in its parent's rect from the parent's bottom-left) of size w x h.</summary>
		static GameObject EditorUi(GameObject parent, string name, float x, float y, float w, float h)
		{
			var go = UiChild(parent, name);
			var rect = (RectTransform)go.transform;
			rect.anchorMin = rect.anchorMax = new Vector2(0f, 0f);
			rect.pivot = new Vector2(0f, 0f);
			rect.anchoredPosition = new Vector2(x, y);
			rect.sizeDelta = new Vector2(w, h);
			return go;
		}

		// A UI prefab (made inside Engine.CreateAsset by the caller or here).
		static T EditorUiAsset<T>(string name) where T : Component
		{
			return Engine.CreateAsset(() => new GameObject(name, typeof(RectTransform)).AddComponent<T>());
		}

		static TButton SelectableBg<TButton, TData>(GameObject parent, string name, float x, float y, TData data) where TButton : SelectableBgButton<TData>
		{
			var go = EditorUi(parent, name, x, y, 50f, 50f);
			go.AddComponent<Button>();
			var b = go.AddComponent<TButton>();
			b.data = data;
			b.bg = EditorUi(go, "Bg", 0f, 0f, 50f, 50f).AddComponent<Image>();
			b.kindEnabledImg = EditorUi(go, "Enabled", 40f, 40f, 10f, 10f).AddComponent<Image>();
			return b;
		}

		static GameObject SelectionLinePrefab()
		{
			var go = new GameObject("SelectionLine");
			var line = go.AddComponent<SelectionLine>();
			line.lineDefault = Add<SpriteRenderer>(go, "lineDefault");
			line.lineDir = Add<SpriteRenderer>(go, "lineDir");
			line.lineInstant = Add<SpriteRenderer>(go, "lineInstant");
			return go;
		}
	}
}
