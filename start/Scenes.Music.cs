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
			public AudioMixer mixer;
			public List<ModuleDef> defs = new List<ModuleDef>();
		}

		static partial void BuildMusic(Parts p)
		{
			var m = new MusicAssets();
			BuildAudio(p, m);
			BuildEnsemble(p, m);

			var tracks = Add<TrackManager>(p.managers, "TrackManager");
			tracks.trackDefs = ScriptableObject.CreateInstance<TrackDefinitionCollection>();
			tracks.trackDefs.name = "TrackDefinitions";
			tracks.trackDefs.definitions = new List<TrackDefinition>();
			var colors = new[] { new Color(0.95f, 0.55f, 0.2f), new Color(0.3f, 0.7f, 0.95f), new Color(0.6f, 0.9f, 0.35f), new Color(0.9f, 0.35f, 0.7f) };
			for(int i = 0; i < TrackManager.MAX_TRACKS; i++)
			{
				var def = ScriptableObject.CreateInstance<TrackDefinition>();
				def.name = "Track" + i;
				def.tileColor = colors[i];
				tracks.trackDefs.definitions.Add(def);
			}

			Add<ToneManager>(p.managers, "ToneManager");
			Add<FxManager>(p.managers, "FxManager");

			BuildMusicViews(p, m, tracks.trackDefs);
		}

		// ---- Views: tool palette with the tempo slider, key signature, mixer with its channels and preset list ----

		static T MusicUi<T>(GameObject parent, string name, float x, float y, float w, float h) where T : Component
		{
			var go = UiChild(parent, name);
			var rect = (RectTransform)go.transform;
			rect.anchorMin = rect.anchorMax = new Vector2(0f, 0f);
			rect.pivot = new Vector2(0f, 0f);
			rect.anchoredPosition = new Vector2(x, y);
			rect.sizeDelta = new Vector2(w, h);
			return go.AddComponent<T>();
		}

		static TextMeshProUGUI MusicLabel(GameObject parent, string name, string text = "")
		{
			var label = AddUi<TextMeshProUGUI>(parent, name);
			label.text = text;
			return label;
		}

		static ResourceIdentifier MusicId(string name)
		{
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
			Add<TempoPModel>(tone.gameObject, "TempoPModel");
			var toolPreset = Add<PresetSelectPModel>(tone.gameObject, "PresetSelectPModel");
			var toolPresetId = MusicId("ToolPresetLabel");
			Mark(toolPreset.gameObject, toolPresetId);
			Add<KeySigPModel>(p.controllers, "KeySigPModel");
			p.root.AddComponent<MusicSceneLinks>().tone = tone;

			// Tempo: a 360 px slider from 40 to 220 BPM (half a BPM per pixel).
			var tempo = MusicUi<TempoView>(p.canvas.gameObject, "Tempo", 40f, 40f, 400f, 60f);
			var slider = MusicUi<Image>(tempo.gameObject, "Slider", 20f, 10f, 360f, 30f).gameObject.AddComponent<Slider>();
			var cadenceSlider = slider.gameObject.AddComponent<CadenceSlider>();
			cadenceSlider.slider = slider;
			cadenceSlider.labelValue = MusicLabel(slider.gameObject, "Value");
			tempo.cadenceSlider = cadenceSlider;

			// Key signature: one button per tonic, one per scale.
			var keySig = UiChild(p.canvas.gameObject, "KeySig");
			keySig.SetActive(false);
			keySig.AddComponent<KeySigView>();
			foreach(Notes note in System.Enum.GetValues(typeof(Notes)))
			{
				var go = UiChild(keySig, note.ToString());
				go.AddComponent<Image>();
				var btn = go.AddComponent<KeySigBtn>();
				btn.tonic = note;
				btn.button = go.AddComponent<Button>();
				btn.labelMain = MusicLabel(go, "Main", note.ToString().Replace("s", "#"));
				btn.labelSub = MusicLabel(go, "Sub");
				btn.sub = (RectTransform)btn.labelSub.transform;
				btn.defaultLabelColor = Color.white;
				btn.selectedLabelColor = Color.yellow;
			}
			foreach(Scales scale in System.Enum.GetValues(typeof(Scales)))
			{
				var go = UiChild(keySig, scale.ToString());
				go.AddComponent<Button>();
				var btn = go.AddComponent<KeySigScaleBtn>();
				btn.scale = scale;
				btn.icon = AddUi<Image>(go, "Icon");
				btn.text = MusicLabel(go, "Text", scale.ToString());
				btn.bg = AddUi<Image>(go, "Bg");
				btn.defaultLabelColor = Color.white;
				btn.selectedLabelColor = Color.yellow;
			}
			keySig.SetActive(true);

			BuildMixer(p, m, trackDefs);
		}

		/// <summary>The mixer: MixerPModel under the toolbar's object (ToolbarPModel finds it among its children), four channels, the add-instrument buttons and the preset list.</summary>
		static void BuildMixer(Parts p, MusicAssets m, TrackDefinitionCollection trackDefs)
		{
			var toolbarTransform = p.controllers.transform.Find("Toolbar");
			var toolbar = toolbarTransform != null ? toolbarTransform.gameObject : Child(p.controllers, "Toolbar");
			var mixerModel = Add<MixerPModel>(toolbar, "MixerPModel");
			mixerModel.presetList = Add<PresetListPModel>(mixerModel.gameObject, "PresetListPModel");
			var presetListId = MusicId("MixerPresetList");
			Mark(mixerModel.presetList.gameObject, presetListId);

			var view = UiChild(p.canvas.gameObject, "Mixer");
			view.SetActive(false);
			var mixer = view.AddComponent<MixerView>();
			mixer.trackDefinitionCollection = trackDefs;
			mixer.channelsContainer = (RectTransform)UiChild(view, "Channels").transform;
			mixer.divider = AddUi<Image>(view, "Divider");
			mixer.overlay = AddUi<PointerTrigger>(view, "Overlay");
			mixer.closeButton = MusicUi<Button>(view, "Close", 0f, 0f, 10f, 10f).gameObject.AddComponent<ButtonTrigger>();
			mixer.reassignButton = MusicUi<Button>(view, "Reassign", 0f, 0f, 10f, 10f).gameObject.AddComponent<ButtonTrigger>();

			mixer.addNew = UiChild(view, "AddNew");
			foreach(var def in m.defs)
			{
				if(def.moduleFamily != EnsembleManager.ModuleFamily.Instrument) continue;
				var go = UiChild(mixer.addNew, def.moduleType.ToString());
				go.AddComponent<Button>();
				go.AddComponent<ButtonTrigger>();
				var add = go.AddComponent<MixerAddInstrBtn>();
				add.instrModuleDef = def;
				add.label = MusicLabel(go, "Label");
				add.desc = MusicLabel(go, "Desc");
				add.desc.gameObject.AddComponent<Localize>();
				add.icon = AddUi<Image>(go, "Icon");
			}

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

				var channel = UiChild(mixer.channelsContainer.gameObject, "Channel" + i);
				var cv = channel.AddComponent<MixerChannelView>();
				cv.trackDefs = trackDefs;
				cv.id = id;
				cv.channel = i;
				cv.channelLabel = MusicLabel(channel, "Number");
				cv.instrIcon = AddUi<Image>(channel, "Icon");
				cv.dropDownBgImage = AddUi<Image>(channel, "DropDownBg");
				cv.activeSep = AddUi<Image>(channel, "Sep");

				var anim = MusicUi<Image>(channel, "Select", 0f, 0f, 10f, 10f).gameObject.AddComponent<MixerChannelAnim>();
				anim.id = id;
				anim.duration = 0.2f;
				anim.bg = (RectTransform)AddUi<Image>(anim.gameObject, "Bg").transform;
				anim.cornerTL = AddUi<Image>(anim.gameObject, "CornerTL");
				anim.cornerBL = AddUi<Image>(anim.gameObject, "CornerBL");
				cv.channelButton = anim;

				cv.addTrackButton = AddUi<Button>(channel, "Add");
				cv.activePanel = UiChild(channel, "Active");
				var preset = UiChild(cv.activePanel, "Preset");
				preset.AddComponent<Button>();
				var dropdown = preset.AddComponent<DropdownLabelView>();
				dropdown.id = presetId;
				dropdown.bg = AddUi<Image>(preset, "Bg");
				dropdown.label = AddUi<FallbackLabel>(preset, "Label");
				dropdown.label.primary = MusicLabel(dropdown.label.gameObject, "Text");
				dropdown.label.fallback = MusicLabel(dropdown.label.gameObject, "Fallback");
				preset.AddComponent<PresetLabelView>().icon = AddUi<Image>(preset, "Icon");
				cv.presetSelect = dropdown;
				cv.soloButton = MixerToggle(cv.activePanel, "Solo");
				cv.muteButton = MixerToggle(cv.activePanel, "Mute");
			}

			// The preset list: one row per preset of the selected channel's instrument.
			var list = UiChild(view, "PresetList");
			var scroll = AddUi<ScrollRect>(list, "Scroll");
			scroll.content = (RectTransform)UiChild(scroll.gameObject, "Content").transform;
			var presetList = list.AddComponent<PresetList>();
			presetList.id = presetListId;
			presetList.header = MusicLabel(list, "Header");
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

		static MixerSelecteableButton MixerToggle(GameObject parent, string name)
		{
			var go = UiChild(parent, name);
			var button = go.AddComponent<Button>();
			var toggle = go.AddComponent<MixerSelecteableButton>();
			toggle.button = button;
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
			audio.volumeNames = new List<string> { "Vol_0", "Vol_1", "Vol_2", "Vol_3" };
			audio.noteLength = 1f;

			audio.sfxBank = ScriptableObject.CreateInstance<SfxBank>();
			audio.sfxBank.name = "SfxBank";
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
			dsp.AddComponent<AudioSource>();
			dsp.AddComponent<LibPdFilterDummy>();
		}

		static AudioClipData Clip(string name, AudioManager.SfxKeys key, float volume)
		{
			var clip = AudioClip.Create(name, Engine.SampleRate / 2, 1, Engine.SampleRate, false, false);
			return new AudioClipData { key = key, clip = clip, volume = volume };
		}

		static ModuleDef Def(MusicAssets m, EnsembleManager.ModuleTypes type, EnsembleManager.ModuleFamily family, string title, string patch, GameObject mapping, params string[] approved)
		{
			var def = ScriptableObject.CreateInstance<ModuleDef>();
			def.name = type.ToString();
			def.moduleType = type;
			def.moduleFamily = family;
			def.displayTitle = title;
			def.descId = "Instruments/" + type;
			def.pdPatchName = patch;
			def.mappingPrefab = mapping;
			def.icons = new ModuleIconSet { icon = Icon(title), iconSelected = Icon(title + " selected"), iconHD = Icon(title + " HD"), iconHDSelected = Icon(title + " HD selected") };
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
				SetMusicField(map, "timeValue", new FXDelayTimeValue { name = "time", mapping = Map(22, "time", "DelayTime", 2000f), sync = true, note = 4 });
				return go;
			});

			var ensemble = Add<EnsembleManager>(p.managers, "EnsembleManager");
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
			for(int i = 0; i < TrackManager.MAX_TRACKS; i++)
			{
				ensemble.audioChannels.Add(Group("Pd " + i));
				ensemble.helmChannels.Add(Group("Helm " + i));
			}

			Add<PluginHost>(p.managers, "PluginHost");

			// Pure Data patches: one prefab per patch name, opened into a plug-in slot.
			var pd = Add<LibPDInstanceManager>(p.managers, "LibPDInstanceManager");
			pd.patchMappings = new List<LibPDInstanceManager.LibPdPatchMapping>();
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

		void Awake()
		{
			var kinds = GetComponentInChildren<KindsPModel>(true);
			if (kinds != null) tone.kindsPModel = kinds;
		}
	}
}
