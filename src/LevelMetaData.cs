/*
 * Holds a level's descriptive data (id, tempo, tonic, scale, level type, its Kind entries and
 * optional Steam share data) and converts it to and from a dictionary of plain values for JSON
 * storage. Name, md5, isOnDisk, completion state, root and isCampaign are not written by
 * Serialize. Kind entries are kept both in an ordered list and in a comparer-based set. AddKind
 * and RemoveKind update both and derive the level type from the list count. Changes to tonic,
 * scale or kinds are announced through the two events.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using MonsterLove.Data;
using UnityEngine;

[Serializable]
public class LevelMetaData : ISerializable
{
    public event Action<Kind, bool> KindsChanged;
    public event Action<Notes, Scales> ScaleChanged;

    public LevelMetaData()
    {
        //dummy needed for deserializing with some serizlizers (json specificlly)
    }

    /// <summary>
    /// Composition when the level has no Kind entries, Puzzle when it has at least one; AddKind and
    /// RemoveKind keep this in step, while Deserialize takes whatever the data says.
    /// </summary>
    public enum Types
    {
        Composition,
        Puzzle
    }

    public string md5 = string.Empty;
    public string name;
    public string uid;
    public float bpm;
    public bool preview;
    public bool isOnDisk;

    public PropertyStore<Types> levelType = new PropertyStore<Types>(Types.Composition);
    public PropertyStore<bool> complete = new PropertyStore<bool>(false);
    public PropertyStore<bool> solved = new PropertyStore<bool>(false);

    LevelsRoot root;
    bool isSelected;
    Notes tonic;
    Scales scale = Scales.Major;
    List<Kind> kinds = new List<Kind>();
    /// <summary>
    /// Backs HasKind; membership here follows KindsComparer rather than the list's own equality.
    /// </summary>
    HashSet<Kind> kindsLookup = new HashSet<Kind>(new KindsComparer());

    public ShareQueryItemResultVO steamData;

    bool isCampaign;

    public object Serialize()
    {
        var data = new Dictionary<string, object>();
        data.Add("uid", uid);
        data.Add("bpm", bpm);
        // Tonic is stored as its integer value, while scale and levelType are stored as enum
        // names; Deserialize reads each back in the same form.
        data.Add("tonic", (int) tonic);
        data.Add("preview", preview);
        data.Add("scale", EnumUtils.GetName<Scales>(scale));
        data.Add("levelType", EnumUtils.GetName<Types>(levelType.Value));

        var kindList = new List<object>();
        for (var i = 0; i < kinds.Count; i++)
        {
            kindList.Add(kinds[i].Serialize());
        }

        data.Add("kinds", kindList);

        if (steamData != null)
        {
            data.Add("steam", steamData.Serialize());
        }

        return data;
    }

    /// <summary>
    /// Fills this object from a dictionary shaped like Serialize's output. The uid key must be
    /// present, and every other key is optional, with bpm falling back to the AudioManager default
    /// and levelType to Composition. Kinds are appended to the existing lists, and no events are
    /// raised.
    /// </summary>
    public void Deserialize(object data)
    {
        var dict = (Dictionary<string, object>) data;

        uid = (string) dict["uid"];
        bpm = dict.ContainsKey("bpm") ? (float) dict["bpm"] : Main.GetManager<AudioManager>().defaultBpm;
        tonic = dict.ContainsKey("tonic") ? (Notes) (int) dict["tonic"] : default(Notes);
        scale = dict.ContainsKey("scale")
            ? (Scales) (int) EnumUtils.Parse<Scales>((string) dict["scale"])
            : default(Scales);
        preview = dict.ContainsKey("preview") && (bool) dict["preview"];
        levelType.Value = dict.ContainsKey("levelType")
            ? (Types) (int) EnumUtils.Parse<Types>((string) dict["levelType"])
            : Types.Composition;

        if (dict.ContainsKey("steam"))
        {
            steamData = new ShareQueryItemResultVO();
            steamData.Deserialize(dict["steam"]);
        }

        if (dict.ContainsKey("kinds"))
        {
            if (dict["kinds"] is List<object> list)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    Kind kind = new Kind();
                    // A Kind that fails to parse is logged and skipped, so one bad entry does not
                    // stop the others from loading.
                    try
                    {
                        kind.Deserialize(list[i]);
                        kinds.Add(kind);
                        kindsLookup.Add(kind);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Could not parse serialized Kind data. Error " + ex.Message);
                    }
                }
            }
        }
    }

    public Scales Scale
    {
        get => scale;
        set
        {
            scale = value;
            // Both setters send the full tonic and scale pair, so a listener gets the current
            // combination whichever part changed.
            ScaleChanged.Dispatch(tonic, scale);
        }
    }

    public Notes Tonic
    {
        get => tonic;
        set
        {
            tonic = value;
            ScaleChanged.Dispatch(tonic, scale);
        }
    }

    public List<Kind> KindsList => kinds;

    public void AddKind(Kind kind)
    {
        kinds.Add(kind);
        kindsLookup.Add(kind);
        // Recomputed after each change: adding the first Kind to an empty level makes it Puzzle,
        // and removing the last one in RemoveKind turns it back to Composition.
        levelType.Value = kinds.Count > 0 ? Types.Puzzle : Types.Composition;
        KindsChanged.Dispatch(kind, true);
    }

    public void RemoveKind(Kind kind)
    {
        kinds.Remove(kind);
        kindsLookup.Remove(kind);
        levelType.Value = kinds.Count > 0 ? Types.Puzzle : Types.Composition;
        KindsChanged.Dispatch(kind, false);
    }

    public bool HasKind(Kind kind) => kindsLookup.Contains(kind);

    /// <summary>
    /// The copy gets a fresh uid and isOnDisk false, so saving it cannot overwrite the source. Its
    /// Kind lists are new containers that share the same Kind objects. Preview, completion and
    /// steamData are not copied.
    /// </summary>
    public LevelMetaData Clone() => new LevelMetaData
        {
            uid = Guid.NewGuid().ToString(),
            tonic = tonic,
            scale = scale,
            bpm = bpm,
            levelType = new PropertyStore<Types>(levelType.Value),
            name = name + " " + ScriptLocalization.LevelCopySuffix,
            kinds = new List<Kind>(kinds),
            kindsLookup = new HashSet<Kind>(kindsLookup),
            root = root,
            isOnDisk = false
        };

    /// <summary>
    /// Completing a level also marks it solved, while SetSolved changes only the solved flag.
    /// </summary>
    public void SetComplete(bool isComplete)
    {
        complete.Value = isComplete;
        solved.Value = isComplete;
    }

    public void SetSolved(bool isSolved) => solved.Value = isSolved;

    public LevelsRoot Root
    {
        get => root;
        set => root = value;
    }

    public bool IsCampaign
    {
        get => isCampaign;
        set => isCampaign = value;
    }

    public bool Complete => complete.Value;

    public bool Solved => solved.Value;
}
