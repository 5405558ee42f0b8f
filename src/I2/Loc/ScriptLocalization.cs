/*
 * Exposes localized texts as static string properties. Each property passes its ScriptTerms
 * constant to LocalizationManager.GetTranslation on every read, so nothing is stored here. The
 * nested classes follow the grouping of ScriptTerms, so a term moved or added there needs the
 * matching property moved or added here.
 */
namespace I2.Loc
{
    /// <summary>
    /// Companion of ScriptTerms: each property gives the current language's translation of the
    /// term of the same name. Only the terms the game reads are here.
    /// </summary>
    public static class ScriptLocalization
    {
        /// <summary>
        /// These are expression-bodied, so each read translates again. A caller that keeps the
        /// returned string keeps the text of the language that was current at that moment.
        /// </summary>
        public static string DialogCancel => LocalizationManager.GetTranslation(ScriptTerms.DialogCancel);
        public static string DialogOk => LocalizationManager.GetTranslation(ScriptTerms.DialogOk);
        public static string LevelCopySuffix => LocalizationManager.GetTranslation(ScriptTerms.LevelCopySuffix);

        /// <summary>
        /// Browser properties read ScriptTerms.Browser, so their names must match the constants in
        /// that nested class, odd spellings included.
        /// </summary>
        public static class Browser
        {
            public static string BrowserNilTrackTitle => LocalizationManager.GetTranslation(ScriptTerms.Browser.BrowserNilTrackTitle);
            public static string BrowserNoCotent => LocalizationManager.GetTranslation(ScriptTerms.Browser.BrowserNoCotent);
            public static string BrowserUploadButton => LocalizationManager.GetTranslation(ScriptTerms.Browser.BrowserUploadButton);
            public static string BrowserUploadButtonUpdate => LocalizationManager.GetTranslation(ScriptTerms.Browser.BrowserUploadButtonUpdate);
        }

        /// <summary>
        /// There is one text per sharing result. Each is looked up when read, so a message shown
        /// after a language change uses the new language.
        /// </summary>
        public static class Sharing
        {
            public static string ShareResultConnectionError => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultConnectionError);
            public static string ShareResultCurrentOperationInProgress => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultCurrentOperationInProgress);
            public static string ShareResultFileIOError => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultFileIOError);
            public static string ShareResultOkSteam => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultOkSteam);
            public static string ShareResultSteamNeedsToAcceptTerms => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultSteamNeedsToAcceptTerms);
            public static string ShareResultSteamNotAvailable => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultSteamNotAvailable);
            public static string ShareResultSteamNotLoggedIn => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultSteamNotLoggedIn);
            public static string ShareResultTimeout => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultTimeout);
            public static string ShareResultUnknown => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultUnknown);
            public static string ShareResultUserIsBanned => LocalizationManager.GetTranslation(ScriptTerms.Sharing.ShareResultUserIsBanned);
        }

        /// <summary>
        /// TopLevel properties read ScriptTerms.TopLevel. Moving a term between groups means
        /// changing both classes together.
        /// </summary>
        public static class TopLevel
        {
            public static string JumpToLevel => LocalizationManager.GetTranslation(ScriptTerms.TopLevel.JumpToLevel);
            public static string MenuHeader => LocalizationManager.GetTranslation(ScriptTerms.TopLevel.MenuHeader);
        }
    }
}
