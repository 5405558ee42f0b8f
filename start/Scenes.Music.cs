/*
 * Builds the music part of the scene: the audio mixer, sound bank and AudioManager; the ensemble's
 * module definitions with their mapping prefabs and plug-in hosts; a track manager with one
 * definition per track; visual effects; and the music UI (tempo slider, key signature, mixer and
 * XY pad). A MusicAssets object carries the mixer and the list of module definitions from
 * BuildAudio and BuildEnsemble into BuildMixer, so those two run first. ResourceIdentifier assets
 * made by MusicId are handed to a model through Mark and to the views built for it. References to
 * objects made by other parts go through callbacks queued on p.links or through
 * MusicSceneLinks.Awake.
 */
using System.Collections.Generic;
using Assets.Scripts.Audio.SFX;
using AudioHelm;
using I2.Loc;
using MonsterLove.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Views;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The music part's config assets, kept for the views built after the managers.</summary>
		class MusicAssets
		{
			/// <summary>
			/// Set by BuildAudio, then handed to the AudioManager and to every mapping prefab that
			/// takes a mixer.
			/// </summary>
			public AudioMixer mixer;
			/// <summary>
			/// Each Def call appends here in call order. BuildMixer walks the list to make one
			/// add-instrument button per Instrument-family definition.
			/// </summary>
			public List<ModuleDef> defs = new List<ModuleDef>();
		}

		static partial void BuildMusic(Parts p)
		{
			var m = new MusicAssets();
			// BuildEnsemble's mapping-prefab builders read m.mixer, so BuildAudio comes first.
			BuildAudio(p, m);
			BuildEnsemble(p, m);

			var tracks = Add<TrackManager>(p.managers, "TrackManager");
			tracks.trackDefs = ScriptableObject.CreateInstance<TrackDefinitionCollection>();
			tracks.trackDefs.name = "TrackDefinitions";
			tracks.trackDefs.definitions = new List<TrackDefinition>();
			// There are four colours, indexed by track number in the loop below, so the loop
			// relies on MAX_TRACKS being at most four.
			var colors = new[] { new Color(0.95f, 0.55f, 0.2f), new Color(0.3f, 0.7f, 0.95f), new Color(0.6f, 0.9f, 0.35f), new Color(0.9f, 0.35f, 0.7f) };
			for(int i = 0; i < TrackManager.MAX_TRACKS; i++)
			{
				var def = ScriptableObject.CreateInstance<TrackDefinition>();
				// Definitions are named Track0, Track1 and so on, and their list order is the
				// track index.
				def.name = "Track" + i;
				def.tileColor = colors[i];
				tracks.trackDefs.definitions.Add(def);
			}

			Add<ToneManager>(p.managers, "ToneManager");
			BuildMusicFx(p);

			// The definition collection is passed on so the mixer and each channel view get the
			// same track colours.
			BuildMusicViews(p, m, tracks.trackDefs);
		}

		/// <summary>
		/// The visual effects: FxManager's particle systems (short circuits, dying pulses, node debris), the standing-waves
		/// prefab on NodeManager, a glyph per track showing its instrument, and a backdrop object bobbing on a sine.
		/// </summary>
		static void BuildMusicFx(Parts p)
		{
			var fx = Add<FxManager>(p.managers, "FxManager");
			fx.pulseShortCircuit = Add<ParticleSystem>(fx.gameObject, "ShortCircuit");
			// The pulse-death burst is set slower, smaller and shorter-lived than the
			// short-circuit burst. Both share the same size randomness.
			fx.shortProps = new FxShortProps { speed = 4f, size = 0.3f, sizeRandom = 0.5f, lifetime = 0.6f };
			fx.pulseDeath = Add<ParticleSystem>(fx.gameObject, "PulseDeath");
			fx.deathProps = new FxShortProps { speed = 2f, size = 0.2f, sizeRandom = 0.5f, lifetime = 0.4f };
			fx.nodeDebrisParticles = Add<ParticleSystem>(fx.gameObject, "NodeDebris");
			fx.nodeDebrisProps = new FxParticleProps { minCount = 6f, maxCount = 10f, minSize = 0.1f, maxSize = 0.3f, minEnergy = 1f, maxEnergy = 3f, minLifetime = 0.5f, maxLifetime = 1f, startColor = Color.white };
			fx.nodeStateParticleColor = new Color(0.9f, 0.4f, 0.2f);

			var waves = Engine.CreateAsset(() =>
			{
				var go = new GameObject("StandingWaves");
				// The standing-waves object is anchored 0.2 units above its node.
				go.AddComponent<AnchorToNode>().offset = new Vector3(0f, 0.2f, 0f);
				var sw = go.AddComponent<StandingWaves>();
				sw.waveA = Child(go, "WaveA");
				sw.waveB = Child(go, "WaveB");
				sw.speedA = 40f;
				// The two wave speeds have opposite signs.
				sw.speedB = -25f;
				return go;
			});
			// NodeManager comes from another part, so the prefab is attached in a link callback.
			// It is skipped if no NodeManager exists.
			p.links.Add(() =>
			{
				var nodes = p.managers.GetComponentInChildren<NodeManager>(true);
				if(nodes != null) nodes.prefabStandingWaves = waves;
			});

			var glyphs = Child(p.scene, "TrackGlyphs");
			// One glyph object per track. Each holds both the synth and drums sprites, and
			// TrackInstanceGlyph chooses between them.
			for(int i = 0; i < TrackManager.MAX_TRACKS; i++)
			{
				var go = Child(glyphs, "Glyph" + i);
				go.AddComponent<SpriteRenderer>();
				var glyph = go.AddComponent<TrackInstanceGlyph>();
				glyph.spriteSynth = Icon("Synth glyph");
				glyph.spriteDrums = Icon("Drums glyph");
			}

			var backdrop = Child(p.scene, "Backdrop");
			// The backdrop starts at y = -2, and its motor's height range is -0.5 to 0.5 at speed
			// 0.5.
			backdrop.transform.position = new Vector3(0f, -2f, 0f);
			var motor = backdrop.AddComponent<SinWaveMotor>();
			motor.maxHeight = 0.5f;
			motor.minHeight = -0.5f;
			motor.speed = 0.5f;
		}

		// ---- Views: tool palette with the tempo slider, key signature, mixer with its channels and preset list ----

		static T MusicUi<T>(GameObject parent, string name, float x, float y, float w, float h) where T : Component
		{
			// A zero anchor places the widget from its parent's bottom-left corner.
			return MusicUi<T>(parent, name, Vector2.zero, x, y, w, h);
		}

		/// <summary>A UI object placed from a corner or edge of its parent (anchor and pivot alike, e.g. (1,0) for the bottom-right).</summary>
		static T MusicUi<T>(GameObject parent, string name, Vector2 anchor, float x, float y, float w, float h) where T : Component
		{
			var go = UiChild(parent, name);
			var rect = (RectTransform)go.transform;
			rect.anchorMin = rect.anchorMax = anchor;
			// With pivot equal to anchor, (x, y) is the gap between matching corners. For example,
			// anchor (1,0) with x = -20 and y = 20 puts the widget's bottom-right corner 20 px
			// left of and 20 px above the parent's bottom-right corner.
			rect.pivot = anchor;
			rect.anchoredPosition = new Vector2(x, y);
			rect.sizeDelta = new Vector2(w, h);
			// GetComponent is tried first because the object may already carry T. A RectTransform,
			// for example, is returned as it is rather than added a second time.
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		static TextMeshProUGUI MusicLabel(GameObject parent, string name, string text = "")
		{
			// Music labels stretch over their parent, so a button's label is exactly as large as
			// the button.
			var label = Fill(AddUi<TextMeshProUGUI>(parent, name));
			label.text = text;
			return label;
		}

		/// <summary>Stretches a widget over its parent's rect, as a button's label or icon is.</summary>
		static T Fill<T>(T widget) where T : Component
		{
			// Anchors span the full parent, and a zero sizeDelta adds no offset, so the rect
			// equals the parent's rect. Pivot and anchoredPosition are left as they were.
			var rect = (RectTransform)widget.transform;
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.sizeDelta = Vector2.zero;
			return widget;
		}

		static ResourceIdentifier MusicId(string name)
		{
			// The instance itself is the link between a model marked with Mark and the views given
			// the same id. The name only labels it.
			var id = ScriptableObject.CreateInstance<ResourceIdentifier>();
			id.name = name;
			return id;
		}

		static void Mark(GameObject go, ResourceIdentifier id)
		{
			go.AddComponent<ResourceMarker>().id = id;
		}

		static void BuildMusicViews(Parts p, MusicAssets m, TrackDefinitionCollection trackDefs)
		{
			// Tool palette model with its tempo model (TonePModel finds both among its children).
			var tone = Add<TonePModel>(p.controllers, "TonePModel");
			// TempoPModel and the tool PresetSelectPModel are created as children of TonePModel's
			// object.
			Add<TempoPModel>(tone.gameObject, "TempoPModel");
			var toolPreset = Add<PresetSelectPModel>(tone.gameObject, "PresetSelectPModel");
			var toolPresetId = MusicId("ToolPresetLabel");
			Mark(toolPreset.gameObject, toolPresetId);
			Add<KeySigPModel>(p.controllers, "KeySigPModel");
			// MusicSceneLinks keeps the tone model so its Awake can fill the model's kindsPModel.
			p.root.AddComponent<MusicSceneLinks>().tone = tone;

			// Tempo: at the bottom-right corner, clear of the editor's palettes; a 360 px slider from 40 to 220 BPM
			// (half a BPM per pixel) spans x = 1520..1880, y = 30..60 on a 1920 x 1080 screen.
			var tempo = MusicUi<TempoView>(p.canvas.gameObject, "Tempo", new Vector2(1f, 0f), -20f, 20f, 400f, 60f);
			// MusicUi<Image> gives the slider's graphic, and the Slider is added to that same
			// object.
			var slider = MusicUi<Image>(tempo.gameObject, "Slider", 20f, 10f, 360f, 30f).gameObject.AddComponent<Slider>();
			var cadenceSlider = slider.gameObject.AddComponent<CadenceSlider>();
			cadenceSlider.slider = slider;
			cadenceSlider.labelValue = MusicLabel(slider.gameObject, "Value");
			tempo.cadenceSlider = cadenceSlider;

			// Key signature: two rows of six tonic buttons over the scale buttons, filling the song settings panel
			// (the toolbar's SongSettings button shows it), moved there once the screens part has made the panel.
			var keySig = MusicUi<RectTransform>(p.canvas.gameObject, "KeySig", new Vector2(0.5f, 0.5f), 0f, 0f, 450f, 240f).gameObject;
			// The panel stays inactive while its buttons get their fields and is activated again
			// after the scale loop. Components added to an inactive object don't get Awake until
			// it is activated, so they wake fully set up.
			keySig.SetActive(false);
			keySig.AddComponent<KeySigView>();
			p.links.Add(() =>
			{
				// Find looks only at direct children of the canvas. Without a SongSettings panel,
				// the key signature stays centred on the canvas at 450 x 240.
				var songSettings = p.canvas.transform.Find("SongSettings");
				if(songSettings != null)
				{
					// With worldPositionStays false the local rect values are kept, and Fill then
					// stretches the panel over its new parent.
					keySig.transform.SetParent(songSettings, false);
					Fill(keySig.transform);
				}
			});
			int key = 0;
			foreach(Notes note in System.Enum.GetValues(typeof(Notes)))
			{
				// key % 6 picks the column (50 px apart) and key / 6 the row (50 px down from y =
				// -10). For example, the eighth note (key 7) sits at x = 50, y = -60.
				var go = MusicUi<Image>(keySig, note.ToString(), new Vector2(0f, 1f), key % 6 * 50f, -10f - key / 6 * 50f, 48f, 48f).gameObject;
				key++;
				var sound = go.AddComponent<CadenceSoundTrigger>();
				sound.onOver = AudioManager.SfxKeys.ItemOver;
				sound.onOut = AudioManager.SfxKeys.ItemOut;
				sound.onClick = AudioManager.SfxKeys.Acknowledgement1;
				var btn = go.AddComponent<KeySigBtn>();
				btn.tonic = note;
				btn.button = go.AddComponent<Button>();
				// Every lowercase "s" in the enum name becomes "#", so a name such as Cs would
				// show as C#.
				btn.labelMain = MusicLabel(go, "Main", note.ToString().Replace("s", "#"));
				btn.labelSub = MusicLabel(go, "Sub");
				btn.sub = (RectTransform)btn.labelSub.transform;
				btn.defaultLabelColor = Color.white;
				btn.selectedLabelColor = Color.yellow;
			}
			// The counter is reset so scale buttons get their own grid: three columns 150 px
			// apart, rows 50 px apart from y = -120. For example, key 4 lands at x = 150, y =
			// -170.
			key = 0;
			foreach(Scales scale in System.Enum.GetValues(typeof(Scales)))
			{
				var go = MusicUi<RectTransform>(keySig, scale.ToString(), new Vector2(0f, 1f), key % 3 * 150f, -120f - key / 3 * 50f, 148f, 48f).gameObject;
				key++;
				go.AddComponent<Button>();
				var btn = go.AddComponent<KeySigScaleBtn>();
				btn.scale = scale;
				btn.icon = Fill(AddUi<Image>(go, "Icon"));
				btn.text = MusicLabel(go, "Text", scale.ToString());
				btn.bg = Fill(AddUi<Image>(go, "Bg"));
				btn.defaultLabelColor = Color.white;
				btn.selectedLabelColor = Color.yellow;
			}
			keySig.SetActive(true);

			// BuildMixer needs m.defs, which BuildEnsemble has already filled.
			BuildMixer(p, m, trackDefs);
			BuildXYPanel(p);
		}

		/// <summary>The XY pad the toolbar's XY state shows (bound to the selected CX7's filter): a 300 px pad at the top-right, under the mixer's place.</summary>
		static void BuildXYPanel(Parts p)
		{
			var panel = MusicUi<XYPanel>(p.canvas.gameObject, "XYPanel", new Vector2(1f, 1f), -100f, -60f, 360f, 400f);
			// The XY panel stays inactive after building, unlike the key signature and the mixer,
			// which are reactivated.
			panel.gameObject.SetActive(false);
			panel.title = MusicLabel(panel.gameObject, "Title");
			// The title does not take raycasts, so pointer events over it pass through to what
			// lies beneath.
			panel.title.raycastTarget = false;
			panel.pad = MusicUi<Image>(panel.gameObject, "Pad", new Vector2(0.5f, 0.5f), 0f, -20f, 300f, 300f).rectTransform;
			// Both axis labels hang from the panel's bottom-left: the X label runs 300 px along
			// the bottom starting 30 px in, and the Y label runs 300 px up the left edge starting
			// 30 px up.
			panel.xAxisLabel = MusicUi<TextMeshProUGUI>(panel.gameObject, "XLabel", Vector2.zero, 30f, 0f, 300f, 20f);
			panel.yAxisLabel = MusicUi<TextMeshProUGUI>(panel.gameObject, "YLabel", Vector2.zero, 0f, 30f, 20f, 300f);
			// The thumb starts at the centre of the pad.
			var thumb = MusicUi<Image>(panel.pad.gameObject, "Thumb", new Vector2(0.5f, 0.5f), 0f, 0f, 30f, 30f);
			panel.thumb = thumb.gameObject.AddComponent<XYPanelThumb>();
			p.links.Add(() =>
			{
				var toolbar = p.controllers.GetComponentInChildren<ToolbarPModel>(true);
				if(toolbar != null) toolbar.filterPanel = panel;
			});
		}

		/// <summary>The mixer: MixerPModel under the toolbar's object (ToolbarPModel finds it among its children), four channels, the add-instrument buttons and the preset list.</summary>
		static void BuildMixer(Parts p, MusicAssets m, TrackDefinitionCollection trackDefs)
		{
			var toolbarTransform = p.controllers.transform.Find("Toolbar");
			// An existing direct "Toolbar" child of the controllers is reused, and one is created
			// only when none is found.
			var toolbar = toolbarTransform != null ? toolbarTransform.gameObject : Child(p.controllers, "Toolbar");
			var mixerModel = Add<MixerPModel>(toolbar, "MixerPModel");
			// A single preset list model sits under the mixer model, and every channel's preset
			// select is pointed at it below.
			mixerModel.presetList = Add<PresetListPModel>(mixerModel.gameObject, "PresetListPModel");
			var presetListId = MusicId("MixerPresetList");
			Mark(mixerModel.presetList.gameObject, presetListId);

			// The mixer panel hangs from the top-right, under the top bar and left of the draw-mode buttons
			// (x = 1120..1820, y = 620..1020): channel rows on its left, the add-instrument buttons or the preset list on its right.
			var view = MusicUi<RectTransform>(p.canvas.gameObject, "Mixer", new Vector2(1f, 1f), -100f, -60f, 700f, 400f).gameObject;
			// The mixer view is inactive while it is wired up and is reactivated at the end of
			// this method, so its components wake with their fields set.
			view.SetActive(false);
			var mixer = view.AddComponent<MixerView>();
			mixer.trackDefinitionCollection = trackDefs;
			mixer.channelsContainer = MusicUi<RectTransform>(view, "Channels", new Vector2(0f, 1f), 0f, 0f, 400f, 400f);
			// The channel column is 400 px wide and the divider sits at x = 405. The
			// add-instrument area and the preset list both start at x = 420, y = -50, sharing one
			// region.
			mixer.divider = MusicUi<Image>(view, "Divider", new Vector2(0f, 1f), 405f, 0f, 4f, 400f);
			mixer.overlay = AddUi<PointerTrigger>(view, "Overlay");
			// The chain builds an image, adds a Button to it and keeps the ButtonTrigger added on
			// top.
			mixer.closeButton = MusicUi<Image>(view, "Close", new Vector2(1f, 1f), 0f, 0f, 40f, 40f).gameObject.AddComponent<Button>().gameObject.AddComponent<ButtonTrigger>();
			var closeSound = mixer.closeButton.gameObject.AddComponent<MenuSoundTrigger>();
			// Only the AudioClip is taken from each Clip result; its key and volume are dropped.
			closeSound.overClip = Clip("ui_over", AudioManager.SfxKeys.None, 1f).clip;
			closeSound.clickClip = Clip("ui_click", AudioManager.SfxKeys.None, 1f).clip;
			// The Reassign and Delete buttons sit 50 px and 100 px left of Close, along the
			// top-right edge.
			mixer.reassignButton = MusicUi<Image>(view, "Reassign", new Vector2(1f, 1f), -50f, 0f, 40f, 40f).gameObject.AddComponent<Button>().gameObject.AddComponent<ButtonTrigger>();
			// The delete button is wired in the scene, as an inspector would: it calls the model's public DeleteInstrument.
			var deleteButton = MusicUi<Image>(view, "Delete", new Vector2(1f, 1f), -100f, 0f, 40f, 40f).gameObject.AddComponent<Button>();
			deleteButton.onClick.AddListener(mixerModel.DeleteInstrument);

			mixer.addNew = MusicUi<RectTransform>(view, "AddNew", new Vector2(0f, 1f), 420f, -50f, 220f, 300f).gameObject;
			// Each Instrument button drops 70 px (60 px high plus a 10 px gap). BuildEnsemble adds
			// the definitions in the order Delay, CX7, BOB, Helm; the send-effect Delay is
			// skipped, so CX7, BOB and Helm land at y = 0, -70 and -140.
			float addY = 0f;
			foreach(var def in m.defs)
			{
				if(def.moduleFamily != EnsembleManager.ModuleFamily.Instrument) continue;
				var go = MusicUi<Image>(mixer.addNew, def.moduleType.ToString(), new Vector2(0f, 1f), 0f, addY, 220f, 60f).gameObject;
				addY -= 70f;
				go.AddComponent<Button>();
				var sound = go.AddComponent<CadenceSoundTrigger>();
				sound.onOver = AudioManager.SfxKeys.ItemOver;
				sound.onOut = AudioManager.SfxKeys.ItemOut;
				sound.onClick = AudioManager.SfxKeys.BtnVeryPolite;
				go.AddComponent<ButtonTrigger>();
				var add = go.AddComponent<MixerAddInstrBtn>();
				add.instrModuleDef = def;
				add.label = MusicLabel(go, "Label");
				add.desc = MusicLabel(go, "Desc");
				// The description label gets a Localize component, and the title label does not.
				add.desc.gameObject.AddComponent<Localize>();
				add.icon = MusicUi<Image>(go, "Icon", Vector2.zero, 0f, 0f, 60f, 60f);
			}

			// Each channel's model and view share one ResourceIdentifier (id), and its
			// preset-select model and dropdown view share another (presetId).
			for(int i = 0; i < TrackManager.MAX_TRACKS; i++)
			{
				var id = MusicId("MixerChannel" + i);
				var model = Add<MixerChannelPModel>(mixerModel.gameObject, "Channel" + i);
				model.channelId = i;
				model.mixerPModel = mixerModel;
				model.presetPModel = Add<PresetSelectPModel>(model.gameObject, "PresetSelect");
				model.presetPModel.listPModel = mixerModel.presetList;
				var presetId = MusicId("MixerPreset" + i);
				Mark(model.presetPModel.gameObject, presetId);
				Mark(model.gameObject, id);

				// A channel row: select button, preset dropdown (or the add button), solo, mute.
				var channel = MusicUi<RectTransform>(mixer.channelsContainer.gameObject, "Channel" + i, new Vector2(0f, 1f), 0f, -i * 100f, 400f, 90f).gameObject;
				var cv = channel.AddComponent<MixerChannelView>();
				cv.trackDefs = trackDefs;
				cv.id = id;
				cv.channel = i;
				cv.channelLabel = MusicLabel(channel, "Number");
				cv.channelLabel.raycastTarget = false;
				cv.instrIcon = MusicUi<Image>(channel, "Icon", Vector2.zero, 0f, 0f, 80f, 80f);
				cv.dropDownBgImage = MusicUi<Image>(channel, "DropDownBg", Vector2.zero, 90f, 0f, 180f, 90f);
				cv.activeSep = MusicUi<Image>(channel, "Sep", Vector2.zero, 85f, 0f, 2f, 90f);

				// The channel's select button is an 80 x 90 animated image in the row's
				// bottom-left corner, and it doubles as the view's channelButton.
				var anim = MusicUi<Image>(channel, "Select", 0f, 0f, 80f, 90f).gameObject.AddComponent<MixerChannelAnim>();
				anim.id = id;
				anim.duration = 0.2f;
				anim.bg = (RectTransform)Fill(AddUi<Image>(anim.gameObject, "Bg")).transform;
				anim.cornerTL = AddUi<Image>(anim.gameObject, "CornerTL");
				anim.cornerBL = AddUi<Image>(anim.gameObject, "CornerBL");
				cv.channelButton = anim;

				// The Add button and the Preset dropdown occupy the same rect (x = 90, 180 x 90).
				// The dropdown, solo and mute live under activePanel.
				cv.addTrackButton = MusicUi<Image>(channel, "Add", Vector2.zero, 90f, 0f, 180f, 90f).gameObject.AddComponent<Button>();
				cv.activePanel = Fill(AddUi<RectTransform>(channel, "Active")).gameObject;
				var preset = MusicUi<RectTransform>(cv.activePanel, "Preset", Vector2.zero, 90f, 0f, 180f, 90f).gameObject;
				preset.AddComponent<Button>();
				var dropdown = preset.AddComponent<DropdownLabelView>();
				dropdown.id = presetId;
				dropdown.bg = Fill(AddUi<Image>(preset, "Bg"));
				dropdown.label = Fill(AddUi<FallbackLabel>(preset, "Label"));
				dropdown.label.primary = MusicLabel(dropdown.label.gameObject, "Text");
				dropdown.label.fallback = MusicLabel(dropdown.label.gameObject, "Fallback");
				preset.AddComponent<PresetLabelView>().icon = MusicUi<Image>(preset, "Icon", Vector2.zero, 0f, 0f, 40f, 40f);
				cv.presetSelect = dropdown;
				// Solo and Mute are 50 px wide at x = 280 and x = 340, to the right of the 180 px
				// dropdown.
				cv.soloButton = MixerToggle(cv.activePanel, "Solo", 280f);
				cv.muteButton = MixerToggle(cv.activePanel, "Mute", 340f);
			}

			// The preset list: one row per preset of the selected channel's instrument.
			var list = MusicUi<RectTransform>(view, "PresetList", new Vector2(0f, 1f), 420f, -50f, 260f, 350f).gameObject;
			// The scroll view fills the list panel, and its content fills the scroll view.
			var scroll = Fill(AddUi<ScrollRect>(list, "Scroll"));
			scroll.content = Fill(AddUi<RectTransform>(scroll.gameObject, "Content"));
			var presetList = list.AddComponent<PresetList>();
			presetList.id = presetListId;
			presetList.header = MusicLabel(list, "Header");
			presetList.header.raycastTarget = false;
			// The preset row prefab has the same shape as the level rows: a Button, a
			// FallbackLabel, a cursor and a transfer button, with Music labels for the two texts.
			presetList.listItemPrefab = Engine.CreateAsset(() =>
			{
				var go = new GameObject("Preset", typeof(RectTransform));
				go.AddComponent<Button>();
				var item = go.AddComponent<PresetListItem>();
				item.label = AddUi<FallbackLabel>(go, "Label");
				item.label.primary = MusicLabel(item.label.gameObject, "Text");
				item.label.fallback = MusicLabel(item.label.gameObject, "Fallback");
				item.cursor = AddUi<Image>(go, "Cursor");
				item.transferButton = AddUi<Button>(go, "Transfer");
				return go;
			});
			view.SetActive(true);
		}

		static MixerSelecteableButton MixerToggle(GameObject parent, string name, float x)
		{
			var go = MusicUi<RectTransform>(parent, name, Vector2.zero, x, 0f, 50f, 90f).gameObject;
			var button = go.AddComponent<Button>();
			var toggle = go.AddComponent<MixerSelecteableButton>();
			toggle.button = button;
			// The toggle's background Image sits on the toggle object itself, and the label is a
			// filled child showing the button's name.
			toggle.bg = go.AddComponent<Image>();
			toggle.label = MusicLabel(go, "Label", name);
			return toggle;
		}

		static AudioMixerGroup Group(string name)
		{
			return new AudioMixerGroup { name = name };
		}

		/// <summary>The mixer with its groups and snapshots, the sound effects and the AudioManager.</summary>
		static void BuildAudio(Parts p, MusicAssets m)
		{
			m.mixer = new AudioMixer { name = "Mixer" };
			var audio = Add<AudioManager>(p.managers, "AudioManager");
			audio.mixer = m.mixer;
			audio.sfxMixerGroup = Group("SFX");
			audio.snapshotIntro = new AudioMixerSnapshot { name = "Intro" };
			audio.snapshotPlay = new AudioMixerSnapshot { name = "Play" };
			audio.volumeNameSFX = "VolSFX";
			audio.volumeNameMusic = "VolMusic";
			// There is one volume parameter name per track, four in all.
			audio.volumeNames = new List<string> { "Vol_0", "Vol_1", "Vol_2", "Vol_3" };
			audio.noteLength = 1f;

			audio.sfxBank = ScriptableObject.CreateInstance<SfxBank>();
			audio.sfxBank.name = "SfxBank";
			// One bank entry is made per SfxKeys value except None, each named "sfx_" plus the
			// key's name and set to volume 0.8.
			foreach(AudioManager.SfxKeys key in System.Enum.GetValues(typeof(AudioManager.SfxKeys)))
			{
				if(key == AudioManager.SfxKeys.None) continue;
				audio.sfxBank.sounds.Add(Clip("sfx_" + key, key, 0.8f));
			}
			audio.successClipData = Clip("success", AudioManager.SfxKeys.None, 1f);
			audio.errorClipData = Clip("error", AudioManager.SfxKeys.None, 1f);
			audio.nodeBurnoutClipData = Clip("node_burnout", AudioManager.SfxKeys.None, 1f);
			audio.nodeBurnoutHumClipdata = Clip("node_burnout_hum", AudioManager.SfxKeys.None, 0.5f);

			// The audio thread: the engine calls OnAudioFilterRead on this active object every frame.
			var dsp = Child(p.managers, "LibPdFilterDummy");
			// The AudioSource is on the same object as the filter component.
			dsp.AddComponent<AudioSource>();
			dsp.AddComponent<LibPdFilterDummy>();
		}

		static AudioClipData Clip(string name, AudioManager.SfxKeys key, float volume)
		{
			// Each clip is mono and half a second long: SampleRate / 2 samples at SampleRate Hz.
			// At 48000 Hz, that is 24000 samples.
			var clip = AudioClip.Create(name, Engine.SampleRate / 2, 1, Engine.SampleRate, false, false);
			return new AudioClipData { key = key, clip = clip, volume = volume };
		}

		static ModuleDef Def(MusicAssets m, EnsembleManager.ModuleTypes type, EnsembleManager.ModuleFamily family, string title, string patch, GameObject mapping, params string[] approved)
		{
			var def = ScriptableObject.CreateInstance<ModuleDef>();
			// The asset is named after the module type, and its description ID is "Instruments/"
			// plus the type. The four icons derive from the title, for example "CX7", "CX7
			// selected", "CX7 HD" and "CX7 HD selected".
			def.name = type.ToString();
			def.moduleType = type;
			def.moduleFamily = family;
			def.displayTitle = title;
			def.descId = "Instruments/" + type;
			def.pdPatchName = patch;
			def.mappingPrefab = mapping;
			def.icons = new ModuleIconSet { icon = Icon(title), iconSelected = Icon(title + " selected"), iconHD = Icon(title + " HD"), iconHDSelected = Icon(title + " HD selected") };
			// The params array is copied into a new list, which is empty when no preset IDs are
			// given, as for the delay.
			def.approvedStartPresetIDs = new List<string>(approved);
			m.defs.Add(def);
			return def;
		}

		static Sprite Icon(string name)
		{
			return (Sprite)SerializedFields.Placeholder(typeof(Sprite), name);
		}

		static void SetMusicField(object target, string field, object value)
		{
			// GetField with no binding flags finds only public fields. A name that isn't one makes
			// it return null, and the SetValue call then throws.
			target.GetType().GetField(field).SetValue(target, value);
		}

		static MidiMapping Map(int controller, string name, string destination, float range)
		{
			return new MidiMapping { controller = controller, name = name, destination = destination, range = range };
		}

		/// <summary>EnsembleManager with its module definitions and mapping prefabs, and the plug-in hosts (Pure Data patches, Helm synths).</summary>
		static void BuildEnsemble(Parts p, MusicAssets m)
		{
			// Mapping prefabs: the value names are the keys of the preset files (Data/Presets/CX7, FX_DELAY).
			var cx7Map = Engine.CreateAsset(() =>
			{
				var go = new GameObject("CX7Map");
				var map = go.AddComponent<CX7Map>();
				map.audioMixer = m.mixer;
				map.mappings = new List<MidiMapping>
				{
					Map(7, "gain", "{0}-gain", 1f),
					Map(6, "send-fx-1", "Send_Delay_{0}", 1f),
					Map(10, "cutoff", "{0}-cutoff", 1f),
					Map(11, "resonance", "{0}-resonance", 1f),
					Map(13, "filter", "{0}-filter", 1f),
					Map(14, "{1}-ampG", "{0}-{1}-ampG", 1f),
					Map(15, "{1}-dsp", "{0}-{1}-dsp", 8f),
					Map(16, "{1}-envS", "{0}-{1}-envS", 100f),
					Map(17, "{1}-envR", "{0}-{1}-envR", 1000f),
				};
				// The filter pad's axis and enable IDs match the names of the mappings on
				// controllers 10, 11 and 13 above.
				map.filterBinding = new XYBinding
				{
					title = "Filter", xAxisLabel = "Cutoff", yAxisLabel = "Resonance",
					xAxis = new MidiBinding { id = "cutoff" }, yAxis = new MidiBinding { id = "resonance" }, isEnabled = new MidiBinding { id = "filter" }
				};
				return go;
			});
			var bobMap = Engine.CreateAsset(() =>
			{
				var go = new GameObject("BOBMap");
				go.AddComponent<BOBMap>().audioMixer = m.mixer;
				return go;
			});
			var delayMap = Engine.CreateAsset(() =>
			{
				var go = new GameObject("FXDelayMap");
				// FXDelayMap is internal to the game assembly: its inspector fields are set as Unity's loader would, by name.
				var map = go.AddComponent(typeof(CX7Map).Assembly.GetType("FXDelayMap"));
				SetMusicField(map, "audioMixer", m.mixer);
				SetMusicField(map, "mappings", new List<MidiMapping> { Map(20, "feedback", "DelayFeedback", 1f), Map(21, "mix", "DelayMix", 1f) });
				// The delay time uses its own mapping, with sync on and note 4, apart from the two
				// plain mappings.
				SetMusicField(map, "timeValue", new FXDelayTimeValue { name = "time", mapping = Map(22, "time", "DelayTime", 2000f), sync = true, note = 4 });
				return go;
			});

			var ensemble = Add<EnsembleManager>(p.managers, "EnsembleManager");
			// The delay definition is made first, so it heads m.defs. It appears in both
			// instrumentDefs and sendFXDefs, has an empty patch name and is skipped by the mixer's
			// add buttons.
			var fxDelay = Def(m, EnsembleManager.ModuleTypes.FX_DELAY, EnsembleManager.ModuleFamily.SendFX, "Delay", "", delayMap);
			ensemble.instrumentDefs = new List<ModuleDef>
			{
				Def(m, EnsembleManager.ModuleTypes.CX7, EnsembleManager.ModuleFamily.Instrument, "CX7", "cx7.pd", cx7Map, "Gentle Giant.txt"),
				Def(m, EnsembleManager.ModuleTypes.BOB, EnsembleManager.ModuleFamily.Instrument, "BOB", "bob.pd", bobMap, "Kit One.txt"),
				fxDelay,
				Def(m, EnsembleManager.ModuleTypes.HELM, EnsembleManager.ModuleFamily.Instrument, "Helm", "", null, "Soft Keys.helm"),
			};
			ensemble.sendFXDefs = new List<ModuleDef> { fxDelay };
			ensemble.audioChannels = new List<AudioMixerGroup>();
			ensemble.helmChannels = new List<AudioMixerGroup>();
			// Pd and Helm each get one mixer group per track, in track order.
			for(int i = 0; i < TrackManager.MAX_TRACKS; i++)
			{
				ensemble.audioChannels.Add(Group("Pd " + i));
				ensemble.helmChannels.Add(Group("Helm " + i));
			}

			Add<PluginHost>(p.managers, "PluginHost");

			// Pure Data patches: one prefab per patch name, opened into a plug-in slot.
			var pd = Add<LibPDInstanceManager>(p.managers, "LibPDInstanceManager");
			pd.patchMappings = new List<LibPDInstanceManager.LibPdPatchMapping>();
			// These names match the pdPatchName of the CX7 and BOB definitions. Each foreach
			// iteration has its own patch variable, so each prefab lambda sees its own name.
			foreach(var patch in new[] { "cx7.pd", "bob.pd" })
			{
				var prefab = Engine.CreateAsset(() =>
				{
					var go = new GameObject(patch);
					go.AddComponent<AudioSource>();
					go.AddComponent<LibPdInstance>();
					return go;
				});
				pd.patchMappings.Add(new LibPDInstanceManager.LibPdPatchMapping { patchName = patch, patchPrefab = prefab });
			}

			// Helm: one synth controller per output, made up front; the patch component reads .helm files.
			var helmObject = Child(p.managers, "HelmManager");
			helmObject.AddComponent<HelmPatch>();
			var helm = helmObject.AddComponent<HelmManager>();
			helm.prefab = Engine.CreateAsset(() =>
			{
				var go = new GameObject("HelmController");
				go.AddComponent<AudioSource>();
				go.AddComponent<HelmController>();
				return go;
			});
			helm.outputs = new List<AudioMixerGroup>();
			// Helm's outputs are a separate set of groups from the ensemble's helmChannels, again
			// one per track.
			for(int i = 0; i < TrackManager.MAX_TRACKS; i++) helm.outputs.Add(Group("Helm out " + i));
		}
	}

	/// <summary>
	/// What the scene file would hold as a reference: the tool palette's KindsPModel, which the screens part adds
	/// after this part. It sits on Main, so it runs before TonePModel wakes.
	/// </summary>
	public class MusicSceneLinks : MonoBehaviour
	{
		public TonePModel tone;

		/// <summary>
		/// This component sits on the root, so the search covers the whole built hierarchy,
		/// inactive objects included. If no KindsPModel is found, tone.kindsPModel is left as it
		/// was.
		/// </summary>
		void Awake()
		{
			var kinds = GetComponentInChildren<KindsPModel>(true);
			if (kinds != null) tone.kindsPModel = kinds;
		}
	}
}
