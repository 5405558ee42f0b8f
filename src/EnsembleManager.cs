/*
 * Manages the instrument and send-effect modules and the preset banks behind them. Awake builds
 * one bank per ModuleTypes value, each with its definition. LateStart then fills the banks from
 * the Presets subfolders in StreamingAssets, creates the send effects and subscribes to track
 * deletion and BPM changes. BindTrackToInstrument gives a track an instrument: it reuses an idle
 * one of that type or loads a plugin into a slot, routes the audio to that slot's mixer group and
 * creates a mapping. Presets are JSON files named by uid and flow through each module's mapping.
 * Saves set a dirty flag that Update clears once per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Cadence;
using System;
using RSG;
using System.Linq;
using System.IO;
using Debug = UnityEngine.Debug;
using MonsterLove.Data;

public class EnsembleManager : MonoBehaviour, ISerializable
{
    #region Editor Fields
    /// <summary>
    /// Indexed by the slot id a LibPd plugin is loaded into; GetInstrumentInstance throws when the
    /// slot id is not below this count.
    /// </summary>
    public List<AudioMixerGroup> audioChannels;
    /// <summary>
    /// Indexed by the slot id of a Helm plugin, with the same bound check as audioChannels.
    /// </summary>
    public List<AudioMixerGroup> helmChannels;
    /// <summary>
    /// FindDefinition searches only this list, and Awake calls it for every ModuleTypes value, so
    /// each type, FX_DELAY included, needs an entry or Awake throws.
    /// </summary>
    public List<ModuleDef> instrumentDefs;
    /// <summary>
    /// Each entry becomes one send-effect module in LateStart: its moduleType picks the bank and
    /// its mappingPrefab supplies the mapping.
    /// </summary>
    public List<ModuleDef> sendFXDefs;
    #endregion

    #region Private Fields
    private const string SOUNDBANKS_FOLDER = "Presets";
    private const string SOUNDBANKS_FILENAME = "soundbanks";

    private TrackManager trackManager;
    private AudioManager audioManager;

    /// <summary>
    /// Holds the same bank objects as bankLookup; the list keeps ModuleTypes declaration order,
    /// which Serialize writes out.
    /// </summary>
    private List<EnsemblePresetBank> presetBanks;

    private Dictionary<ModuleTypes, EnsemblePresetBank> bankLookup;

    /// <summary>
    /// Instruments that currently hold a plugin slot. UnloadInstrument removes entries from this
    /// list, so loops that unload walk it backward.
    /// </summary>
    private List<EnsembleInstrument> activeInstruments;
    private List<EnsembleSendFX> activeSendFX;

    // temp references
    private List<EnsemblePresetMetaData> levelSendFX; 
    #endregion

    /// <summary>
    /// Set by Invalidate and cleared in Update, so several saves in one frame lead to a single
    /// SavePresetList call.
    /// </summary>
    private bool invalid;
    private int ind;

    public enum ModuleFamily
    {
        Instrument,
        SendFX
    }

    public enum ModuleTypes
    {
        CX7,
        BOB,
        FX_DELAY,
        HELM,
    }

    /// <summary>
    /// Used by AddPreset() when the selected track has no instrument.
    /// </summary>
    private ModuleTypes defaultModuleType = ModuleTypes.CX7;
    private APIMetaData apiMetaData = new APIMetaData();
    private EnsembleInstrument selectedInstrument;
    private MidiPort midiPort;
    #region Init
    /// <summary>
    /// Each bank gets its type and its definition here; later code relies on every ModuleTypes
    /// value having a bank.
    /// </summary>
    private void Awake()
    {
        trackManager = Main.GetManager<TrackManager>();
        audioManager = Main.GetManager<AudioManager>();

        presetBanks = new List<EnsemblePresetBank>(5);
        bankLookup = new Dictionary<ModuleTypes, EnsemblePresetBank>(5);

        foreach (ModuleTypes moduleType in Enum.GetValues(typeof(ModuleTypes)).Cast<ModuleTypes>())
        {
            var bank = new EnsemblePresetBank();
            bank.moduleType = moduleType;
            bank.definition = FindDefinition(moduleType);

            PresetBanks.Add(bank);
            bankLookup.Add(moduleType, bank);
        }

        activeInstruments = new List<EnsembleInstrument>(4);
        activeSendFX = new List<EnsembleSendFX>();

        levelSendFX = new List<EnsemblePresetMetaData>();
        midiPort = new MidiPort(1);
    }

    /// <summary>
    /// Needs the banks from Awake, since LoadSendFX and preset parsing look them up through
    /// FindBank.
    /// </summary>
    private void LateStart()
    {
        LoadPresetList();

        for (int i = 0; i < sendFXDefs.Count; i++)
        {
            LoadSendFX(sendFXDefs[i]);
        }

        // Both handlers operate on the instruments and send effects created here and in
        // BindTrackToInstrument.
        trackManager.TrackDeleted += OnTrackDeleted;
        audioManager.BPMChaged += OnBPMChanged;
    }

    #endregion

    #region Callbacks
    private void OnLevelPreload()
    {
        levelSendFX.Clear();
    }

    /// <summary>
    /// Frees idle instruments, then applies send-effect presets, then re-dispatches the delay
    /// mapping.
    /// </summary>
    private void OnLevelLoad()
    {
        int i = activeInstruments.Count;

        // The pre-decrement visits Count-1 down to 0 (Count 3 gives 2, 1, 0), so removals during
        // the loop do not skip entries.
        while ((i = i - 1) >= 0)
        {
            if (!activeInstruments[i].Used)
            {
                UnloadInstrument(activeInstruments[i]);
            }
        }

        // Presets recorded for the level take priority. Without them, each active send effect
        // loads the first preset of its bank, so that bank must hold at least one preset.
        if (levelSendFX.Count > 0)
        {
            for (int j = 0; j < levelSendFX.Count; j++)
            {
                LoadPreset(levelSendFX[j]);
            }
        }
        else
        {
            for (int j = 0; j < activeSendFX.Count; j++)
            {
                LoadPreset(FindBank(activeSendFX[j].ModuleType).presets[0]);
            }
        }

        // FXDelay finds the FX_DELAY module through FindModuleInstance, so this runs after its
        // preset has been applied.
        FXDelay.Mapping.Dispatch();
    }

    private void OnShutdown()
    {
        // Walks backward because each unload removes the current entry from the list.
        for (int i = activeInstruments.Count - 1; i > -1; i--)
        {
            UnloadInstrument(activeInstruments[i]);
        }

        for (int i = activeSendFX.Count - 1; i > -1; i--)
        {
            UnloadSendFX(activeSendFX[i]);
        }
    }

    private void OnTrackDeleted(Track track, bool onTeardown)
    {
        // During teardown the instrument is left as it is; otherwise its mapping and plugin slot
        // are released.
        if (!onTeardown)
        {
            UnloadInstrument(track.Instrument);
        }
    }

    private void OnBPMChanged(float bpm)
    {
        // Lets the delay mapping react to the new tempo through its Dispatch.
        FXDelay.Mapping.Dispatch();
    }
    #endregion

    private void Update()
    {
        if (invalid)
        {
            invalid = false;
            SavePresetList();
        }
    }

    public void AddPreset()
    {
        // Picks the bank of the selected track's instrument if there is one, otherwise
        // defaultModuleType.
        var moduleType = SelectedInstrument != null ? SelectedInstrument.ModuleType : defaultModuleType;
        AddPreset(moduleType);
    }

    public void AddPreset(ModuleTypes moduleType)
    {
        var bank = FindBank(moduleType);

        if (bank == null)
        {
            return;
        }

        var presetMetaData = new EnsemblePresetMetaData();
        presetMetaData.uid = Guid.NewGuid().ToString();
        presetMetaData.moduleType = moduleType;
        // D3 pads the next index to three digits: with 4 presets in the CX7 bank, the name becomes
        // CX7005.
        presetMetaData.name = EnumToString(presetMetaData.moduleType) + "" + (bank.presets.Count+1).ToString("D3");

        bank.AddPreset(presetMetaData);
        // SavePreset writes the parameters of a live module of this type. If no module is found,
        // only the bank entry is added and no file is written.
        SavePreset(presetMetaData);
    }

    public void DeletePreset(EnsemblePresetMetaData presetMetaData)
    {
        var bank = FindBank(presetMetaData.moduleType);
        bank.RemovePreset(presetMetaData);
        // Same folder, uid and extension arguments as SavePreset and LoadPreset, so this targets
        // the file those methods use.
        var presetFilePath = SerializeService.GetPath(SerializeLocations.StreamingAssets, SOUNDBANKS_FOLDER + "/" + EnumToString(presetMetaData.moduleType), Path.GetFileNameWithoutExtension(presetMetaData.uid), ".txt");
        SerializeService.DeleteFile(presetFilePath);

        Invalidate();
    }

    public void SavePreset(EnsemblePresetMetaData presetMetaData)
    {
        var module = FindModuleInstance(presetMetaData.moduleType);

        if (module != null)
        {
            SavePreset(module, presetMetaData);
        }
    }

    public void SavePreset(IPatchable module, EnsemblePresetMetaData presetMetaData)
    {
        // A mapping's data only fits its own module type, so a mismatch throws before anything is
        // written.
        if (module.ModuleType != presetMetaData.moduleType)
        {
            throw new System.ArgumentException(
            "PresetMetaData for moduleType " + EnumToString(presetMetaData.moduleType) + " does not match moduleType for selected module " + EnumToString(module.ModuleType));
        }
        var obj = new Dictionary<string, object>();
        // The file holds the metadata fields added by CurrySerialized plus instrument, name and
        // instrumentData; loading and OnPresetAPIUpgrade read these keys back.
        presetMetaData.apiMetaData.CurrySerialized(obj);
        obj.Add("instrument", presetMetaData.moduleType);
        obj.Add("name", presetMetaData.name);
        obj.Add("instrumentData", module.Mapping.Serialize());

        var presetFilePath = SerializeService.GetPath(SerializeLocations.StreamingAssets, SOUNDBANKS_FOLDER + "/" + EnumToString(presetMetaData.moduleType), Path.GetFileNameWithoutExtension(presetMetaData.uid), ".txt");
        // Invalidate runs after the file is written, so the preset list is saved on the next
        // Update.
        SerializeService.SaveJson(presetFilePath, obj);

        Invalidate();
    }

    public void SavePresetList()
    {
    }

    public void LoadPreset(EnsemblePresetMetaData presetMetaData)
    {
        var module = FindModuleInstance(presetMetaData.moduleType);
        // The module is the selected instrument if its type matches, otherwise the first active
        // instrument or send effect of that type.
        LoadPreset(module, presetMetaData);
    }

    public void LoadPreset(IPatchable module, EnsemblePresetMetaData presetMetaData)
    {
        // A null preset is ignored, so callers may pass a missing lookup result straight through.
        if (presetMetaData == null)
        {
            return;
        }
        if (module.ModuleType != presetMetaData.moduleType)
        {
            throw new System.ArgumentException(
            "PresetMetaData for moduleType " + EnumToString(presetMetaData.moduleType) + " does not match moduleType for selected moduleType " + EnumToString(module.ModuleType));
        }
        var filePath = string.Empty;

        // An explicit filePath wins over the uid-derived path in the module type's presets folder.
        if (!string.IsNullOrEmpty(presetMetaData.filePath))
        {
            filePath = presetMetaData.filePath;
        }
        else
        {
            filePath = SerializeService.GetPath(SerializeLocations.StreamingAssets, SOUNDBANKS_FOLDER + "/" + EnumToString(presetMetaData.moduleType), Path.GetFileNameWithoutExtension(presetMetaData.uid), ".txt");
        }
                    

        // HELM presets go to the plugin host by slot id, and the computed filePath is not used.
        // Other types read the JSON, run it through the metadata's upgrade step and hand
        // instrumentData to the mapping.
        if(module.ModuleType == ModuleTypes.HELM)
        {
            Singleton<PluginHost>.Instance.LoadPreset(module.SlotID, presetMetaData);
        }
        else
        {
            var instance = SerializeService.LoadJson(filePath, SerializeLocations.StreamingAssets);
            instance = presetMetaData.apiMetaData.UpgradeOnLoad(instance, OnPresetAPIUpgrade);
            var obj = (Dictionary<string, object>)instance;

            module.Mapping.Deserialize(obj["instrumentData"]);
        }

        // Marks the preset as current on the module in both branches.
        module.SelectedItem = presetMetaData;
    }

    /// <summary>
    /// Invoked from UpgradeOnLoad with the parsed JSON root. Only level 7 is converted; the root is
    /// edited in place and returned.
    /// </summary>
    public object OnPresetAPIUpgrade(object data, int apiLevel)
    {
        if (apiLevel == 7)
        {
            var jRoot = (Dictionary<string, object>)data;
            object jModuleType = jRoot["instrument"];
            var jInstrumentData = (Dictionary<string, object>)jRoot["instrumentData"];

            if((string)jModuleType == "CX7")
            {
                var newInstrumentData = new Dictionary<string, object>();
                // Copies each CX7 parameter, turning int values into floats (64 becomes 64f) and
                // keeping other values unchanged.
                foreach (var k in jInstrumentData)
                {
                    object value = k.Value;
                    if (value is int)
                    {
                        var valInt = (int)value;
                        newInstrumentData.Add(k.Key, (float)valInt);
                    }
                    else
                    {
                        newInstrumentData.Add(k.Key, k.Value);
                    }
                }
                jRoot["instrumentData"] = newInstrumentData;

            }else if ((string)jModuleType == "FX_DELAY")
            {
                // The delay's time entry must be a dictionary. A missing val is added as 0f, and
                // an int val is turned into a float, so 3 becomes 3f.
                var jTime = (Dictionary<string, object>)jInstrumentData["time"];

                if (!jTime.ContainsKey("val"))
                {
                    jTime.Add("val",(float)0f);
                }else if(jTime["val"] is int)
                {
                    jTime["val"] = (float)(int)jTime["val"];
                }
            }
        }

        return data;
    }

    /// <summary>
    /// Promise chain: list the Presets folder, map its subfolders to module types, then let each
    /// bank parse its files. A failure that reaches Catch is logged.
    /// </summary>
    public void LoadPresetList()
    {
        SerializeService.GetFiles(SerializeLocations.StreamingAssets, SOUNDBANKS_FOLDER)
        .Then(dirInfo => {
            return ParseDirInfo(dirInfo);
        })
        .Then(presetFiles =>
        {
            return ParsePresets(presetFiles);
        })       
        .Catch(ex => {
            Debug.LogError("Loading Presets Failed, could not read files " + ex.Message);
        });
    }

    /// <summary>
    /// Resolves at once with a map from module type to preset files.
    /// </summary>
    private Promise<Dictionary<ModuleTypes, FileInfo[]>> ParseDirInfo(DirectoryInfo dirInfo)
    {
        var promise = new Promise<Dictionary<ModuleTypes, FileInfo[]>>();

        var presetFilenames = new Dictionary<ModuleTypes, FileInfo[]>();
        DirectoryInfo[] folders = dirInfo.GetDirectories();

        foreach (DirectoryInfo folder in folders)
        {
            ModuleTypes moduleTypes;

            // Only subfolders named like a ModuleTypes member count, so a CX7 folder is read and
            // unrelated folders are skipped.
            if (Enum.TryParse(folder.Name, out moduleTypes))
            {
                // HELM banks read .helm patch files; every other type reads .txt JSON presets.
                var filetype = moduleTypes == ModuleTypes.HELM ? "*.helm" : "*.txt";
                var presetInfo = folder.GetFiles(filetype);
                presetFilenames.Add(moduleTypes, presetInfo);
            }
        }

        promise.Resolve(presetFilenames);
        return promise;
    }

    private Promise ParsePresets(Dictionary<ModuleTypes, FileInfo[]> presetFiles)
    {
        var promise = new Promise();

        foreach (var pair in presetFiles)
        {
            // FindBank has an entry for every ModuleTypes value, so each parsed folder finds its
            // bank.
            var bank = FindBank(pair.Key);

            try
            {
                bank.ParseFiles(pair.Value);
            }
            catch (Exception ex)
            {
                promise.Reject(ex);
            }
        }

        promise.Resolve();
        return promise;
    }

    /// <summary>
    /// Gets an instrument for the type, loads either the preset with the given id or a random
    /// preset from the bank, then binds the track. If neither yields a preset, none is loaded.
    /// </summary>
    public EnsembleInstrument BindTrackToInstrument(Track track, ModuleTypes instrumentType, string presetID = null)
    {
        var instrument = GetInstrumentInstance(instrumentType);
        var bank = instrument.Bank;

        EnsemblePresetMetaData presetMetaData = null;

        if (presetID != null)
        {
            presetMetaData = bank.FindPresetByID(presetID);
        }
        else
        {
            presetMetaData = bank.RandomPreset;
        }

        if (presetMetaData != null)
        {
            LoadPreset(instrument, presetMetaData);
        }

        instrument.Track = track;
        return instrument;
    }

    /// <summary>
    /// Reuses the first idle instrument of the type. Otherwise it loads a new plugin slot, routes
    /// the slot's audio and creates the mapping.
    /// </summary>
    private EnsembleInstrument GetInstrumentInstance(ModuleTypes moduleType)
    {
        for (int i = 0; i < activeInstruments.Count; i++)
        {
            if (activeInstruments[i].ModuleType == moduleType && !activeInstruments[i].Used)
            {
                return activeInstruments[i];
            }
        }

        // if channels are full, invalidate instruments
        if(activeInstruments.Count >= 4)
        {
            for (int i = activeInstruments.Count - 1; i >= 0; i--)
            {
                if (!activeInstruments[i].Used)
                {
                    UnloadInstrument(activeInstruments[i]);
                }
            }
        }

        var bank = FindBank(moduleType);
        var instrument = new EnsembleInstrument(bank);

        // The returned id is the slot used to pick the mixer group: audioChannels for LibPd
        // plugins, helmChannels for Helm plugins.
        var loadedPlugin = LibPdWrapper.LoadPlugin(moduleType, bank.definition);
        var plugin = loadedPlugin.item;
        var audioSource = plugin.pluginInstance.GetComponent<AudioSource>();
        if (audioSource == null)
        {
            Debug.LogErrorFormat("No AudioClip found on plugin instance game object {0}, can't assign track", plugin.pluginInstance);
        }

        switch (plugin.pluginType)
        {
            case PluginType.LibPd:
                if(loadedPlugin.id >= audioChannels.Count)
                {
                    throw new IndexOutOfRangeException(string.Format("Slot id {0} exceeds number of known audio mixer channels {1}, can't assign slot to instrument", loadedPlugin.id, audioChannels.Count));
                }

                audioSource.outputAudioMixerGroup = audioChannels[loadedPlugin.id];
                break;
            case PluginType.Helm:
                if (loadedPlugin.id >= helmChannels.Count)
                {
                    throw new IndexOutOfRangeException(string.Format("Slot id {0} exceeds number of known helm mixer channels {1}, can't assign slot to instrument", loadedPlugin.id, helmChannels.Count));
                }

                audioSource.outputAudioMixerGroup = helmChannels[loadedPlugin.id];
                break;
        }

        instrument.SlotID = loadedPlugin.id;
        activeInstruments.Add(instrument);

        // MIDI channels are one-based slot ids: slot 0 gets channel 1, and slot 2 gets channel 3.
        instrument.midiChannel.ForceChannel(instrument.SlotID+1);
        instrument.midiChannel.slot.channel = instrument.SlotID+1;

        if (instrument.Bank.definition.mappingPrefab != null)
        {
            // The slot id serves as both the patch handle, passed on as text, and the mapping's
            // channel.
            instrument.Mapping = CreateMapping(instrument.Bank.definition.mappingPrefab, instrument.SlotID, instrument.SlotID);
        }

        return instrument;
    }

    /// <summary>
    /// Unbinds the track, drops the instrument from the active list, tears down and destroys its
    /// mapping object, then frees its plugin slot.
    /// </summary>
    private void UnloadInstrument(EnsembleInstrument instrument)
    {
        instrument.UnbindTrack();

        activeInstruments.Remove(instrument);

        if(instrument.Mapping != null)
        {
            instrument.Mapping.TearDown();
            UnityEngine.GameObject.Destroy(((Component)instrument.Mapping).gameObject);
            // Clearing the reference means a later unload of the same instrument skips the
            // mapping.
            instrument.Mapping = null;
        }     

        Singleton<PluginHost>.Instance.UnloadPlugin(instrument.SlotID);
    }

    private void LoadSendFX(ModuleDef def)
    {
        var effect = new EnsembleSendFX(FindBank(def.moduleType));
        // Send effects get patch handle -1 and channel 0, so their mapping's Setup receives the
        // text -1.
        effect.Mapping = CreateMapping(def.mappingPrefab, -1, 0);

        activeSendFX.Add(effect);
    }

    private void UnloadSendFX(EnsembleSendFX effect)
    {
        activeSendFX.Remove(effect);
        // The mapping is a component, so destroying its game object removes it together with the
        // prefab instance.
        UnityEngine.GameObject.Destroy(((Component)effect.Mapping).gameObject);
    }

    private IModuleMapping CreateMapping(GameObject mappingPrefab, int patchHandle, int channel)
    {
        // The prefab must carry a component that implements IModuleMapping; it is placed under the
        // scene object Main.SafeFind returns for Modules.
        var instance = UnityEngine.GameObject.Instantiate(mappingPrefab);
        instance.transform.parent = Main.SafeFind("Modules").transform;

        var instrumentMapping = (IModuleMapping)instance.GetComponent(typeof(IModuleMapping));
        instrumentMapping.Setup(patchHandle.ToString(), channel);

        return instrumentMapping;
    }

    #region Accessor

    public List<EnsemblePresetBank> PresetBanks
    {
        get
        {
            return presetBanks;
        }
    }

    /// <summary>
    /// Search order is the selected instrument, then the first active instrument of the type, then
    /// the first send effect. It logs a warning and returns null if none match.
    /// </summary>
    public IPatchable FindModuleInstance(ModuleTypes moduleType)
    {
        var selected = SelectedInstrument;
        if (selected != null && moduleType == selected.ModuleType)
        {
            return selected;
        }

        for (int i = 0; i < activeInstruments.Count; i++)
        {
            if (activeInstruments[i].ModuleType == moduleType)
            {
                return activeInstruments[i];
            }
        }

        for (int i = 0; i < activeSendFX.Count; i++)
        {
            if (activeSendFX[i].ModuleType == moduleType)
            {
                return activeSendFX[i];
            }
        }

        Debug.LogWarning("Could not find module for type: " + EnumToString(moduleType));

        return null;
    }

    public EnsemblePresetBank FindBank(ModuleTypes moduleType)
    {
        // Covers every ModuleTypes value once Awake has run.
        return bankLookup[moduleType];
    }

    /// <summary>
    /// Returns the first matching entry in instrumentDefs.
    /// </summary>
    public ModuleDef FindDefinition(ModuleTypes moduleType)
    {
        for (int i = 0; i < instrumentDefs.Count; i++)
        {
            if(instrumentDefs[i].moduleType == moduleType)
            {
                return instrumentDefs[i];
            }
        }
        throw new Exception("There are no Definitions for the moduleType " + Enum.GetName(typeof(ModuleTypes), moduleType) + ". Please added one in the editor and add to Ensemble Managers list of definitions");
    }

    public List<EnsembleInstrument> ActiveInstruments
    {
        get
        {
            return activeInstruments;
        }
    }

    public EnsembleInstrument SelectedInstrument
    {
        get
        {
            // Null when the selected track has no instrument; AddPreset and FindModuleInstance
            // check for that.
            return trackManager.GetSelectedTrack().Instrument;
        }
    }

    public EnsembleSendFX FXDelay
    {
        get
        {
            // The cast assumes that an FX_DELAY match is a send effect.
            return (EnsembleSendFX)FindModuleInstance(ModuleTypes.FX_DELAY);
        }
    }

    #endregion

    /// <summary>
    /// Keeps at most one preset per module type: an earlier entry of the same type is removed, so
    /// the latest call wins.
    /// </summary>
    public void RecordLevelSendFX(EnsemblePresetMetaData presetMeta)
    {
        for (int i = 0; i < levelSendFX.Count; i++)
        {
            if(levelSendFX[i].moduleType == presetMeta.moduleType)
            {
                levelSendFX.RemoveAt(i);
                break;
            }
        }

        levelSendFX.Add(presetMeta);
    }

    /// <summary>
    /// Output is the API metadata fields plus banks, a list in PresetBanks order.
    /// </summary>
    public object Serialize()
    {
        var obj = new Dictionary<string, object>();
        apiMetaData.CurrySerialized(obj);
        var banks = new List<object>(PresetBanks.Count);

        foreach (var bank in PresetBanks)
        {
            banks.Add(bank.Serialize());
        }

        obj.Add("banks", banks);
        return obj;
    }

    public object SerializeLevelSendFX()
    {
        // Returns null rather than an empty list when nothing is recorded.
        if(levelSendFX.Count < 1)
        {
            return null;
        }
        var sendFX = new List<object>();

        for (int i = 0; i <levelSendFX.Count; i++)
        {
            sendFX.Add(levelSendFX[i].Serialize());
        }

        return sendFX;
    }

    public void Deserialize(object data)
    {
    }

    public object OnAPIUpgrade(object data, int apiLevel)
    {
        // Level 2 data is a bare list of banks; wrapping it under banks gives the dictionary shape
        // that Serialize writes.
        if (apiLevel == 2)
        {
            //banks were serialized in as a primitive list, convert to a dictionary and return
            Debug.Log("we are upgrading our api to level 2");
            
            var banks = (List<object>)data;
            var converted = new Dictionary<string, object>();
            converted.Add("banks", banks);

            return converted;
        }
        return data;
    }

    /// <summary>
    /// Appends each entry as it is, without the per-type replacement done by RecordLevelSendFX;
    /// OnLevelPreload is where the list is cleared.
    /// </summary>
    public void DeserializeLevelSendFX(List<object> sendFX)
    {
        for (int i = 0; i < sendFX.Count; i++)
        {
            var presetMeta = new EnsemblePresetMetaData();
            presetMeta.Deserialize(sendFX[i]);
            levelSendFX.Add(presetMeta);
        }
    }

    #region Helpers

    /** Flags a dirty bit for next update cycle **/
    void Invalidate()
    {
        invalid = true;
    }

    private string EnumToString(ModuleTypes moduleType)
    {
        // These names form the preset subfolders and the default preset names.
        return Enum.GetName(typeof(ModuleTypes), moduleType);
    }

    private ModuleTypes StringToEnum(string name)
    {
        // Enum.Parse throws ArgumentException for a name that is not a member.
        return (ModuleTypes)Enum.Parse(typeof(ModuleTypes), name);
    }
    #endregion
}
