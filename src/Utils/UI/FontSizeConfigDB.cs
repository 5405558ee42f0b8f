/*
 * Picks the font size asset for the current language: the localised text of the term
 * "Untranslated/FontSizes" gives an asset name, and the list is searched for an entry with that
 * name.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Utils.UI
{
    [CreateAssetMenu(fileName = "FontSizeConfigDB", menuName = "I2 Localization/FontSizeConfigDB", order = 0)]
    public class FontSizeConfigDB : ScriptableObject
    {
        public List<FontSizeConfig> items;

        /// <summary>
        /// Gets the Font size configuration based on the current language
        /// </summary>
        /// <returns></returns>
        public FontSizeConfig GetLocalisedConfig()
        {   
            // Throws when the term is missing from the localisation data.
            TermData termData = LocalizationManager.GetTermData("Untranslated/FontSizes");

            if (termData == null)
            {
                throw new Exception("No term FontSize defined in localisation data");
            }

            // The language index is looked up in the first localisation source only.
            int defaultLanguageIndex = LocalizationManager.Sources[0].GetLanguageIndexFromCode(LocalizationManager.CurrentLanguageCode);

            string sizeName = termData.GetTranslation(defaultLanguageIndex);

            for (int i = 0; i < this.items.Count; i++)
            {
                FontSizeConfig item = this.items[i];

                // Compared against the asset's name; if names repeat, the first match wins.
                if (item.name == sizeName)
                {
                    return item;
                }
            }
            
            Debug.LogErrorFormat("No FontSizeConfig found with name {0}", sizeName);

            // After an error is logged, callers get null when no asset has that name.
            return null;
        }
    }
}
