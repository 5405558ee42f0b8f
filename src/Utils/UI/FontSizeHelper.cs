/*
 * Sets the attached text's font size to the small or medium label size from the current language's
 * asset, and reapplies it whenever the language setting changes.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

namespace Utils.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class FontSizeHelper : MonoBehaviour
    {
        public FontSizeConfigDB fontSizeConfigDB;

        public bool isSmall;

        private TextMeshProUGUI textMeshProUGUI;

        private SettingsPModel settingsPModel;
        
        void Awake()
        {
            textMeshProUGUI = GetComponent<TextMeshProUGUI> ();
            settingsPModel = Main.GetView<SettingsPModel>();
            
            // OnDestroy undoes this binding, so the two calls must stay paired.
            settingsPModel.lang.Bind(OnLocalize);
        }

        void OnDestroy()
        {
            settingsPModel.lang.Unbind(OnLocalize);
        }

        private void OnLocalize(string langCode)
        {
            FontSizeConfig config = fontSizeConfigDB.GetLocalisedConfig();

            // Throws NullReferenceException when GetLocalisedConfig returns null for an unknown
            // size name.
            textMeshProUGUI.fontSize = isSmall? config.labelWindowSmall : config.labelWindowMed;

        }
    }
}
