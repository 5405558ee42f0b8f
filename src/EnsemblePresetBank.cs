/*
 * Holds the preset descriptions for one module type. Callers can look a preset up by uid or take a
 * default or random one, and the bank converts to and from nested dictionaries of strings and
 * lists. Presets arrive through AddPreset, Deserialize or ParseFiles, and only AddPreset and
 * RemovePreset raise PresetsChanged.
 */
using System;
using System.Collections.Generic;

public class EnsemblePresetBank :  ISerializable
{
    public ModuleDef definition;
    public EnsembleManager.ModuleTypes moduleType;
    public List<EnsemblePresetMetaData> presets;
    public event Action PresetsChanged;

    public EnsemblePresetBank()
    {
        presets = new List<EnsemblePresetMetaData>();
    }
    
    public void AddPreset(EnsemblePresetMetaData presetMeta)
    {
        presets.Add(presetMeta);
        // Listeners are notified after the list has changed, so handlers already see the new
        // entry.
        PresetsChanged.Dispatch();
    }
    
    public void RemovePreset(EnsemblePresetMetaData presetMeta)
    {
        // List.Remove deletes only the first matching entry and does nothing when the entry is
        // absent, yet the notification is raised either way.
        presets.Remove(presetMeta);
        PresetsChanged.Dispatch();
    }

    /// <summary>
    /// Linear search that returns the first entry with this uid, so later entries with the same uid
    /// are unreachable here; returns null when nothing matches.
    /// </summary>
    public EnsemblePresetMetaData FindPresetByID(string presetID)
    {
        for(int i = 0; i < presets.Count; i++)
        {
            if (presets[i].uid == presetID)
                return presets[i];
        }
        
        return null;
    }
    
    public EnsemblePresetMetaData DefaultPreset
    {
        get
        {
            if(presets.Count > 0) return presets[0];
            return null;
        }
    }
    public EnsemblePresetMetaData RandomPreset
    {
        get
        {
            // Picks one approved start ID at random; the int Range excludes its upper bound, so
            // the index is 0 to Count - 1. If no preset has that ID, it falls back to a uniform
            // pick over all presets rather than trying another approved ID. definition must be
            // set.
            if (definition.approvedStartPresetIDs.Count > 0)
            {
                var startingPresets = definition.approvedStartPresetIDs;
                var index = UnityEngine.Random.Range(0, startingPresets.Count);
                var preset = FindPresetByID(startingPresets[index]);
                if(preset != null)
                    return preset;
            }
            
            if(presets.Count > 0) return presets[UnityEngine.Random.Range(0, presets.Count)];
            return null;
        }
    }
    
    /// <summary>
    /// For each preset only uid, name and instrument are written, so filePath and apiMetaData do
    /// not survive a round trip.
    /// </summary>
    public object Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("instrument", Enum.GetName(typeof(EnsembleManager.ModuleTypes), this.moduleType));
        var presets = new List<object>(this.presets.Count);
        foreach (var preset in this.presets)
        {
            presets.Add(preset.Serialize());
        }
        data.Add("presets", presets);
        return data;
    }

    /// <summary>
    /// Expects the shape that Serialize produces; a missing key, a wrong type or an unknown
    /// instrument name throws. Entries are appended to the current list, and PresetsChanged is not
    /// raised.
    /// </summary>
    public void Deserialize(object data)
    {
        Dictionary<string, object> dict = (Dictionary<string, object>)data;
        moduleType  = (EnsembleManager.ModuleTypes) Enum.Parse(typeof(EnsembleManager.ModuleTypes), (string)dict["instrument"]);
        var presets = (List<object>)dict["presets"];

        for (int i = 0; i < presets.Count; i++)
        {
            EnsemblePresetMetaData preset = new EnsemblePresetMetaData();
            preset.Deserialize(presets[i]);
            this.presets.Add(preset);
        }
    }

    /// <summary>
    /// For example, a file "Warm Pad.preset" gives name "Warm Pad" and uid "Warm Pad.preset". Files
    /// are appended with no duplicate check and no change event.
    /// </summary>
    public void ParseFiles(System.IO.FileInfo[] files)
    {
        for (int i = 0; i < files.Length; i++)
        {
            var file = files[i];
            var preset = new EnsemblePresetMetaData();
            preset.name = System.IO.Path.GetFileNameWithoutExtension(file.Name);
            preset.uid = file.Name;
            preset.moduleType = this.moduleType;
            preset.filePath = file.FullName;

            presets.Add(preset);
        }
    }
}

public class EnsemblePresetMetaData : ISerializable, IListItemData
{
    public string uid;
    public string name;
    public EnsembleManager.ModuleTypes moduleType;
    public string filePath;



    public APIMetaData apiMetaData = new APIMetaData();
    
    // Implementing IListItemData interface
    public string Label { get => name; set => name = value; }

    public event Action<bool> Selected;
    
    public object Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("uid", uid);
        data.Add("name", name);
        data.Add("instrument", Enum.GetName(typeof(EnsembleManager.ModuleTypes), this.moduleType));
        return data;
    }

    public void Deserialize(object data)
    {
        Dictionary<string, object> dict = (Dictionary<string, object>)data;
        // A missing key throws from the dictionary indexer, and a value that is not a string fails
        // the cast. Enum.Parse is case-sensitive here and throws on an unknown instrument name.
        uid = (string)dict["uid"];
        name = (string)dict["name"];
        moduleType = (EnsembleManager.ModuleTypes) Enum.Parse(typeof(EnsembleManager.ModuleTypes), (string)dict["instrument"]);
    }
}
