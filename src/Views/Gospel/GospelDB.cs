/*
 * Stores gospel entries in six lists, one per world, and looks up a single entry by 1-based world
 * and level. GetEntry checks the world range, takes the list from GetTable, and returns a copy
 * stamped with its world and level. Bad input logs an error and returns a default entry with null
 * items, so IsValid is false for it. GospelEntry reads each item either as a localization term or
 * as translated text, falling back to the stored English text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Views.Gospel
{
    [CreateAssetMenu(fileName = "GospelDB", menuName = "Graph/GospelDB", order = 0)]
    public class GospelDB : ScriptableObject
    {
        /// <summary>
        /// Matches the six table fields and the cases in GetTable.
        /// </summary>
        public const int MAX_WORLDS = 6;

        public List<GospelEntry> table1;
        public List<GospelEntry> table2;
        public List<GospelEntry> table3;
        public List<GospelEntry> table4;
        public List<GospelEntry> table5;
        public List<GospelEntry> table6;
        
        public GospelEntry GetEntry(int world, int lvl)
        {
            if (world < 1 || world > MAX_WORLDS)
            {
                Debug.LogError($"There are no gospels configured for world {world}");
                return default;
            }
            
            var table = GetTable(world);

            // Levels are 1-based, so level 1 reads table[0].
            var index = lvl - 1;
            if (index < 0 || index >= table.Count)
            {
                Debug.LogError($"Level {lvl} is out of range of world {world}, which has {table.Count} gospel entries");
                return default;
            }

            // GospelEntry is a struct, so world and level are set on a copy and the item in the
            // list keeps them unset.
            var entry = table[index];
            entry.world = world;
            entry.level = lvl;
            return entry;
        }

        public List<GospelEntry> GetTable(int world)
        {
            List<GospelEntry> table;

            switch (world)
            {
                case 1: table = table1; break;
                case 2: table = table2; break;
                case 3: table = table3; break;
                case 4: table = table4; break;
                case 5: table = table5; break;
                case 6: table = table6; break;
                // Unlike GetEntry, a bad world here throws instead of logging.
                default: throw new ArgumentOutOfRangeException(nameof(world), "Invalid world number");
            }

            return table;
        }
    }

    [Serializable]
    public struct GospelEntry
    {
        public GospelItem[] items;
        /// <summary>
        /// Not saved with the asset, and filled in only by GetEntry.
        /// </summary>
        [NonSerialized] public int world;
        [NonSerialized] public int level;
        
        public bool IsValid()
        {
            return items != null && items.Length != 0;
        }

        public bool HasNext(int index)
        {
            // True when another item follows index: with 3 items, indices 0 and 1 return true and
            // 2 returns false.
            return items != null && index < (items.Length - 1);
        }

        public string GetLocTerm(int index)
        {
            if (items == null)
            {
                Debug.LogError("Attempting to retreive text from emtpy GospelEntry");
                return string.Empty;
            }

            if (index >= items.Length)
            {
                Debug.LogError($"Index {index} is out of range {items.Length}");
                return string.Empty;
            }

            string result = items[index].locID;
            // "Default" counts as an unset id. The error is logged, but the id is still returned.
            if (string.IsNullOrEmpty(result) || result == "Default")
            {
                Debug.LogErrorFormat("Invalid loc id assigned to index {0}, with string {1}", index, items[index].text);
            }
            return result;
        }

        public string GetText(int index)
        {
            if (items == null)
            {
                Debug.LogError("Attempting to retreive text from emtpy GospelEntry");
                return string.Empty;
            }

            if (index >= items.Length)
            {
                Debug.LogError($"Index {index} is out of range {items.Length}");
                return string.Empty;
            }
            
            // Translates through I2 Localization. An empty result falls back to the item's stored
            // text when there is any.
            string result = I2.Loc.LocalizationManager.GetTermTranslation(items[index].locID);
            if (string.IsNullOrEmpty(result))
            {
                if (!string.IsNullOrEmpty(items[index].text))
                {
                    Debug.LogErrorFormat("Empty loc string found for entry at {0} (loc_id: {1}), falling back to English text in GospelDB", index, items[index].locID);
                    return items[index].text;
                }
                else
                {
                    Debug.LogErrorFormat("Empty loc string found for entry at {0} (loc_id: {1})", index, items[index].locID);
                }
            }
            // When both the translation and the stored text are empty, the empty translation is
            // returned after logging.
            return result;
        }
    }
}
