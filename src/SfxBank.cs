using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Audio.SFX
{
    /// <summary>
    /// The game's sound effects, one entry per AudioManager.SfxKeys value.
    /// </summary>
    [CreateAssetMenu(fileName = "SfxBank", menuName = "Audio/SfxBank")]
    public class SfxBank : ScriptableObject
    {
        public List<AudioClipData> sounds = new List<AudioClipData>();

        /// <summary>
        /// The entry for the key, or null when none is assigned (the caller warns).
        /// </summary>
        public AudioClipData GetSfx(AudioManager.SfxKeys key)
        {
            if (sounds == null)
            {
                return null;
            }
            for (int i = 0; i < sounds.Count; i++)
            {
                if (sounds[i] != null && sounds[i].key == key && sounds[i].clip != null)
                {
                    return sounds[i];
                }
            }
            return null;
        }
    }
}
