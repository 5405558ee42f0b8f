/*
 * Holds the observable state of one overworld map tile as PropertyStore values that a tile graphic
 * binds to, and fills them from a LevelHeader and the ProgressManager. SetLevel sets name, md5,
 * completion and selection at once. It computes index, lock and paywall either right away or, when
 * ProgressManager is not yet initialized, after its Ready event, finding the header again by the
 * stored md5. Deserialize restores the saved flags and then calls SetLevel, and Serialize writes
 * the same keys back. The graph-walking members required by the interfaces do nothing.
 */
using System;
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;

public class TileMapBehaviour : ITileBehaviour
{
    public PropertyStore<int> id = new PropertyStore<int>(0);
    public PropertyStore<LevelHeader> level = new PropertyStore<LevelHeader>(null);
    public PropertyStore<string> levelName = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> levelMd5 = new PropertyStore<string>(string.Empty);
    public PropertyStore<bool> complete = new PropertyStore<bool>(false);
    public PropertyStore<bool> available = new PropertyStore<bool>(false);
    public PropertyStore<bool> paywalled = new PropertyStore<bool>(false);
    /// <summary>
    /// Starts true, so a tile reads as locked until UpdateLazyFields has run.
    /// </summary>
    public PropertyStore<bool> locked = new PropertyStore<bool>(true);
    public PropertyStore<bool> invalid = new PropertyStore<bool>(false);
    public PropertyStore<bool> isDifficult = new PropertyStore<bool>(false);
    public PropertyStore<bool> special = new PropertyStore<bool>(false);
    public PropertyStore<bool> selected = new PropertyStore<bool>(false);
    public PropertyStore<string> label = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> localisationID = new PropertyStore<string>(string.Empty);

    LevelManager levelManager;
    ProgressManager progressManager;

    Tile tile;

    public TileMapBehaviour(Tile tile)
    {
        this.tile = tile;
        levelManager = Main.GetManager<LevelManager>();
        progressManager = Main.GetManager<ProgressManager>();
    }

    public void SetLevel(LevelHeader levelHeader)
    {
        // A null header marks the tile invalid and clears name and id; levelMd5, complete, locked
        // and the other flags keep whatever values they had.
        if (levelHeader == null)
        {
            level.Value = null;
            levelName.Value = string.Empty;
            id.Value = 0;
            invalid.Value = true;
            return;
        }

        level.Value = levelHeader;
        invalid.Value = false;

        // things we can set sync here
        levelName.Value = levelHeader.name;
        // Stored before any deferral because OnProgressManagerReady looks the header up again by
        // this md5.
        levelMd5.Value = levelHeader.md5;
        complete.Value = progressManager.IsComplete(levelHeader);
        selected.Value = progressManager.IsSelected(levelHeader);
        // now we defer to ProgressManager.Ready to determine the lazy params
        if (progressManager.Initialized)
            UpdateLazyFields(levelHeader);
        else
            progressManager.Ready += OnProgressManagerReady;
    }

    public void SetLocalisationId(string stringID)
    {
        localisationID.Value = stringID;
    }

    void OnProgressManagerReady()
    {
        // Unsubscribes first so the handler runs once per SetLevel that deferred.
        progressManager.Ready -= OnProgressManagerReady;
        LevelHeader levelHeader = levelManager.LevelsCampaign.GetHeaderByMd5(levelMd5.Value);
        if (levelHeader == null)
            Debug.LogError("Could not find LevelHeader with value " + levelName.Value + ", md5 " + levelMd5.Value);
        UpdateLazyFields(levelHeader);
    }

    void UpdateLazyFields(LevelHeader levelHeader)
    {
        // Index is zero-based and id is one-based: GetIndex returning 0 gives id 1, which the
        // graphic shows as the tile number and uses to pick the first-available sound.
        id.Value = progressManager.GetIndex(levelHeader) + 1;
        locked.Value = progressManager.IsLocked(levelHeader);
        paywalled.Value = progressManager.NeedsThingy(levelHeader);
        // Set after locked and paywalled, so listeners on available read the new values of both;
        // an unlocked but paywalled tile gives false.
        available.Value = !locked.Value && !paywalled.Value;
        if (!string.IsNullOrEmpty(localisationID.Value))
            SetLocalisationId(localisationID.Value);
    }

    /// <summary>
    /// Passes the two md5s in HubA-to-HubB order whichever end this tile is on; any tile that is
    /// not HubA is treated as HubB. If the other end's behaviour is not a TileMapBehaviour, the
    /// edge counts as locked.
    /// </summary>
    public bool IsEdgeLocked(Edge edge)
    {
        if (this == edge.HubA.Behaviour)
        {
            var otherBehaviour = edge.HubB.Behaviour as TileMapBehaviour;
            if (otherBehaviour == null)
                return true;
            return progressManager.IsEdgeLocked(levelMd5.Value, otherBehaviour.levelMd5.Value);
        }

        else
        {
            var otherBehaviour = edge.HubA.Behaviour as TileMapBehaviour;
            if (otherBehaviour == null)
                return true;
            return progressManager.IsEdgeLocked(otherBehaviour.levelMd5.Value, levelMd5.Value);
        }
    }

    /// <summary>
    /// Saves only identity and display flags; complete, locked and paywalled are not saved and are
    /// rebuilt from ProgressManager when SetLevel runs.
    /// </summary>
    public object Serialize()
    {
        var data = new Dictionary<string, object>();
        data.Add("levelName", levelName.Value);
        data.Add("md5", levelMd5.Value);
        data.Add("isDifficult", isDifficult.Value);
        data.Add("isSpecial", special.Value);
        data.Add("localisationID", localisationID.Value);
        return data;
    }

    /// <summary>
    /// The levelName and md5 keys are required, and the Dictionary indexer throws if either is
    /// missing. The other keys are optional and keep the current value when absent. SetLevel runs
    /// last, so localisationID is already in place when UpdateLazyFields reads it, and a header
    /// that is not found leaves the tile invalid.
    /// </summary>
    public void Deserialize(object data)
    {
        var json = (Dictionary<string, object>)data;
        string levelName = (string)json["levelName"];
        string levelMd5 = (string)json["md5"];

        LevelHeader levelHeader = levelManager.LevelsCampaign.GetHeaderByMd5(levelMd5);
        if (levelHeader == null)
            Debug.LogError("Could not find LevelHeader with value " + levelName + ", md5 " + levelMd5);

        if (json.ContainsKey("isDifficult"))
            isDifficult.Value = (bool)json["isDifficult"];

        if (json.ContainsKey("isSpecial"))
            special.Value = (bool)json["isSpecial"];

        if (json.ContainsKey("localisationID"))
            localisationID.Value = (string)json["localisationID"];

        SetLevel(levelHeader);
    }

    /// <summary>
    /// The setter ignores its value; the tile is fixed by the constructor, and Node is always null.
    /// </summary>
    public Tile Tile { get => tile; set { } }
    public new Node Node { get => null; set { } }
    public bool Marked { get; set; }

    public void Reset(GraphData data)
    {

    }

    public bool StartWalk(GraphData data)
    {
        return false;
    }

    bool INodeBehaviour.Mark(GraphData data)
    {
        return false;
    }

    public void StopWalk(GraphData data) { }

    public void UpdateTick(Tick tick) { }


    bool ITileBehaviour.Mark(GraphData data)
    {
        return false;
    }

    /// <summary>
    /// Greedy conversion through a table ordered from largest to smallest that includes the
    /// subtractive pairs. For example, 1994 takes M (994 left), CM (94), XC (4) and IV, giving
    /// MCMXCIV. Values outside 1 to 3999 throw ArgumentOutOfRangeException.
    /// </summary>
    public static string ToRomanNumerals(int number)
    {
        if ((number < 1) || (number > 3999))
            throw new ArgumentOutOfRangeException("number", "Insert a value between 1 and 3999");
        var RomanNumerals = new[] 
        {
            new { Numeral = "M", Value = 1000 },
            new { Numeral = "CM", Value = 900 },
            new { Numeral = "D", Value = 500 },
            new { Numeral = "CD", Value = 400 },
            new { Numeral = "C", Value = 100 },
            new { Numeral = "XC", Value = 90 },
            new { Numeral = "L", Value = 50 },
            new { Numeral = "XL", Value = 40 },
            new { Numeral = "X", Value = 10 },
            new { Numeral = "IX", Value = 9 },
            new { Numeral = "V", Value = 5 },
            new { Numeral = "IV", Value = 4 },
            new { Numeral = "I", Value = 1 }
        };
        string roman = "";

        foreach (var item in RomanNumerals)
        {
            while (number >= item.Value)
            {
                roman += item.Numeral;
                number -= item.Value;
            }
        }
        return roman;
    }
}
