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
        
        void Awake()
        {
            textMeshProUGUI = GetComponent<TextMeshProUGUI> ();
            
            // Bind is expected to call back on every language change, so sizes follow the active
            // language.
            Main.GetView<SettingsPModel>().lang.Bind(OnLocalize);
        }

        private void OnLocalize(string langCode)
        {
            // Null config here throws, which happens if the language's term names no existing
            // asset.
            FontSizeConfig config = fontSizeConfigDB.GetLocalisedConfig();

            textMeshProUGUI.fontSize = isSmall? config.labelWindowSmall : config.labelWindowMed;

        }
    }
}
