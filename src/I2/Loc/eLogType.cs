/*
 * Localization enums and a query struct that carry term content types, per-language load flags,
 * plural categories, translation flags and spreadsheet update modes.
 */
namespace I2.Loc
{
    public enum eTermType
    {
        Text=0,
        Font,
        Texture,
        AudioClip,
        GameObject,
        Sprite,
        Material,
        Child,
        Mesh,
        TextMeshPFont,
        Object,
        Video
    }

    /// <summary>
    /// The values are separate bits (1, 2 and 4), so they can be OR-ed together; DISABLED combined
    /// with NOT_LOADED gives 5.
    /// </summary>
    public enum eLanguageDataFlags
    {
        DISABLED        = 0x1,
        KEEP_LOADED     = 0x2,
        NOT_LOADED      = 0x4,
    }

    public enum ePluralType
    {
        Zero = 0,
        One,
        Two,
        Few,
        Many,
        Plural
    }
    /// <summary>
    /// Stored as a single byte, with 1 and 2 as separate bits.
    /// </summary>
    public enum TranslationFlag: byte{
        Normal = 0x01,
        AutoTranslated = 0x02
    }

    public struct TranslationQuery{
        public string OrigText;
        public string Text;
        public string LanguageCode;
        public string[] TargetLanguagesCode;
        public string[] Results;
        public string[] Tags;
    }

    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms,
    }
}
