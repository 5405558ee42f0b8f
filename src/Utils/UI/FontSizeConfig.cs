/*
 * Per-language font size asset. The gospel sizes have separate phone values, chosen on a mobile
 * device other than an iPad, and the label sizes are plain fields.
 */
using I2.Loc;
using UnityEngine;

namespace Utils.UI
{
    [CreateAssetMenu(fileName = "FontSizeConfig", menuName = "I2 Localization/FontSizeConfig", order = 0)]
    public class FontSizeConfig : ScriptableObject
    {
        ///gospel script

        [SerializeField] private float gospelFontSizeMax;
        
        [SerializeField] private float gospelFontSizeMaxPhone;

        public float GetGospelFontSizeMax()
        {
            // An iPad counts as a non-phone and gets the same value as desktop.
            return Main.isMobile && !Main.isIPad ? gospelFontSizeMaxPhone : gospelFontSizeMax;
        }
        
        ///gospel track naming
        [SerializeField] private float gospelNextSize = 45;
        
        [SerializeField] private float gospelNextSizePhone = 45;

        public float GetGospelNextSize()
        {
            return Main.isMobile && !Main.isIPad ? gospelNextSizePhone : gospelNextSize;
        }

        /// custom labels
        public float labelWindowSmall = 10;

        public float labelWindowMed = 12;
    }
}
