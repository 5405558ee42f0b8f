// This script has been generated automatically by the Localization Component

namespace I2.Loc
{
    /// <summary>
    /// Holds localization term names as compile-time string constants so code can name a term by
    /// identifier instead of repeating a literal. Because these are const fields, their values are
    /// copied into calling code when it compiles, so editing a value takes effect only after those
    /// callers are rebuilt. Within each group the constants are listed in ordinal string order,
    /// with uppercase letters sorting before lowercase ones.
    /// </summary>
    public static class ScriptTerms
    {
        #region Language: OpenSans-Regular

        /// <summary>
        /// The identifier is the term with characters that C# names cannot hold replaced by
        /// underscores, so the hyphen in "OpenSans-Regular" becomes OpenSans_Regular.
        /// </summary>
        public const string OpenSans_Regular = "OpenSans-Regular";
        /// <summary>
        /// Each of the three characters in " - " becomes its own underscore, so "Regular SDF -
        /// spaced" turns into Regular_SDF___spaced, with three underscores in a row.
        /// </summary>
        public const string OpenSans_Regular_SDF___spaced = "OpenSans-Regular SDF - spaced";
        #endregion

        #region Terms without category

        /// <summary>
        /// Terms in this region have no category, so each value equals its identifier and contains
        /// no slash; the nested classes below add a "Category/" prefix instead.
        /// </summary>
        public const string Default = "Default";
        public const string DemoWishlist = "DemoWishlist";
        /// <summary>
        /// The Dialog terms here are plain strings with no prefix; StringLibraryKey has members
        /// with some of the same names, but those are integers (DialogOk is 0) and are not tied to
        /// these strings by any code here.
        /// </summary>
        public const string DialogBegin = "DialogBegin";
        public const string DialogCancel = "DialogCancel";
        public const string DialogDelete = "DialogDelete";
        public const string DialogDone = "DialogDone";
        public const string DialogNewLevel = "DialogNewLevel";
        public const string DialogNext = "DialogNext";
        public const string DialogOk = "DialogOk";
        public const string DialogReload = "DialogReload";
        public const string DialogReset = "DialogReset";
        public const string DialogSave = "DialogSave";
        public const string DialogStart = "DialogStart";
        public const string DialogWelcome = "DialogWelcome";
        public const string Discord = "Discord";
        public const string LevelCopySuffix = "LevelCopySuffix";
        /// <summary>
        /// Like the Dialog terms, the LevelSelect terms have no category prefix, so LevelSelectEdit
        /// is just "LevelSelectEdit".
        /// </summary>
        public const string LevelSelectDelete = "LevelSelectDelete";
        public const string LevelSelectEdit = "LevelSelectEdit";
        public const string LevelSelectNewLevel = "LevelSelectNewLevel";

        /// <summary>
        /// Terms in the Browser category. Each value is "Browser/" followed by the identifier, so
        /// Browser.BrowserBest holds "Browser/BrowserBest", and the nested class name repeats the
        /// category.
        /// </summary>
        public static class Browser {
            public const string BrowserBest = "Browser/BrowserBest";
            public const string BrowserDateLabel = "Browser/BrowserDateLabel";
            /// <summary>
            /// Only the string value names the term. Renaming the identifier leaves the key
            /// unchanged, while editing the string makes the constant point at a different term.
            /// </summary>
            public const string BrowserFavorties = "Browser/BrowserFavorties";
            public const string BrowserFilterLabel = "Browser/BrowserFilterLabel";
            public const string BrowserFollowing = "Browser/BrowserFollowing";
            public const string BrowserFriends = "Browser/BrowserFriends";
            /// <summary>
            /// Tooltip.BrowserImport uses the same identifier but sits in a different nested class
            /// with a different prefix, so the two constants hold different keys:
            /// "Browser/BrowserImport" and "Tooltip/BrowserImport".
            /// </summary>
            public const string BrowserImport = "Browser/BrowserImport";
            public const string BrowserLoading = "Browser/BrowserLoading";
            public const string BrowserMonth = "Browser/BrowserMonth";
            public const string BrowserNew = "Browser/BrowserNew";
            public const string BrowserNilTrackTitle = "Browser/BrowserNilTrackTitle";
            public const string BrowserNoCotent = "Browser/BrowserNoCotent";
            public const string BrowserReportDialog = "Browser/BrowserReportDialog";
            public const string BrowserReportOK = "Browser/BrowserReportOK";
            public const string BrowserSource = "Browser/BrowserSource";
            public const string BrowserSubscribed = "Browser/BrowserSubscribed";
            public const string BrowserToday = "Browser/BrowserToday";
            public const string BrowserUploadButton = "Browser/BrowserUploadButton";
            /// <summary>
            /// BrowserUploadButtonUpdate comes before BrowserUploads because the ordinal order puts
            /// 'B' ahead of 's'.
            /// </summary>
            public const string BrowserUploadButtonUpdate = "Browser/BrowserUploadButtonUpdate";
            public const string BrowserUploads = "Browser/BrowserUploads";
            public const string BrowserWeek = "Browser/BrowserWeek";
            public const string BrowserYear = "Browser/BrowserYear";
        }
        /// <summary>
        /// Twelve terms lettered A through L under the "LevelTitles/" prefix, one constant per
        /// letter, so LevelsC holds "LevelTitles/LevelsC".
        /// </summary>
        public static class LevelTitles {
            public const string LevelsA = "LevelTitles/LevelsA";
            public const string LevelsB = "LevelTitles/LevelsB";
            public const string LevelsC = "LevelTitles/LevelsC";
            public const string LevelsD = "LevelTitles/LevelsD";
            public const string LevelsE = "LevelTitles/LevelsE";
            public const string LevelsF = "LevelTitles/LevelsF";
            public const string LevelsG = "LevelTitles/LevelsG";
            public const string LevelsH = "LevelTitles/LevelsH";
            public const string LevelsI = "LevelTitles/LevelsI";
            public const string LevelsJ = "LevelTitles/LevelsJ";
            public const string LevelsK = "LevelTitles/LevelsK";
            public const string LevelsL = "LevelTitles/LevelsL";
        }
        /// <summary>
        /// The prefix here is "Levels/", which differs from "LevelTitles/" above, so Levels.New
        /// holds "Levels/New" and no key in this group overlaps with the LevelTitles group.
        /// </summary>
        public static class Levels {
            public const string Delete = "Levels/Delete";
            public const string Discard = "Levels/Discard";
            public const string Duplicate = "Levels/Duplicate";
            public const string New = "Levels/New";
            public const string Rename = "Levels/Rename";
            public const string Save = "Levels/Save";
            public const string SteamUpload = "Levels/SteamUpload";
        }
        /// <summary>
        /// Mixer terms use the prefix "Mixer/"; Tooltip has its own MixerDrums and MixerSynth
        /// entries whose keys begin "Tooltip/" instead.
        /// </summary>
        public static class Mixer {
            public const string AddTrack = "Mixer/AddTrack";
            /// <summary>
            /// Three instrument category labels, each "Mixer/InstrCat" plus a suffix: Drums, Synth
            /// and SynthLegacy.
            /// </summary>
            public const string InstrCatDrums = "Mixer/InstrCatDrums";
            public const string InstrCatSynth = "Mixer/InstrCatSynth";
            public const string InstrCatSynthLegacy = "Mixer/InstrCatSynthLegacy";
            public const string Reassign = "Mixer/Reassign";
        }
        /// <summary>
        /// Sharing terms cover the share form's labels and the messages for each share outcome, all
        /// under the "Sharing/" prefix.
        /// </summary>
        public static class Sharing {
            public const string ShareDemoCopy = "Sharing/ShareDemoCopy";
            public const string ShareDemoTitle = "Sharing/ShareDemoTitle";
            public const string ShareEditorBtn = "Sharing/ShareEditorBtn";
            public const string ShareFormDescription = "Sharing/ShareFormDescription";
            public const string ShareFormDescriptionPrompt = "Sharing/ShareFormDescriptionPrompt";
            public const string ShareFormDistract = "Sharing/ShareFormDistract";
            public const string ShareFormHeaderSteam = "Sharing/ShareFormHeaderSteam";
            public const string ShareFormSteamSubmit = "Sharing/ShareFormSteamSubmit";
            public const string ShareFormSteamTermsPrompt = "Sharing/ShareFormSteamTermsPrompt";
            public const string ShareFormTitle = "Sharing/ShareFormTitle";
            public const string ShareFromTitleInputPrompt = "Sharing/ShareFromTitleInputPrompt";
            public const string ShareListItemSteam = "Sharing/ShareListItemSteam";
            public const string ShareListItemVote = "Sharing/ShareListItemVote";
            /// <summary>
            /// The ShareResult terms run through ShareResultUserIsBanned, one per outcome message,
            /// and each key is "Sharing/" plus the full identifier.
            /// </summary>
            public const string ShareResultConnectionError = "Sharing/ShareResultConnectionError";
            public const string ShareResultCurrentOperationInProgress = "Sharing/ShareResultCurrentOperationInProgress";
            public const string ShareResultFileIOError = "Sharing/ShareResultFileIOError";
            public const string ShareResultOkSteam = "Sharing/ShareResultOkSteam";
            public const string ShareResultSteamNeedsToAcceptTerms = "Sharing/ShareResultSteamNeedsToAcceptTerms";
            public const string ShareResultSteamNotAvailable = "Sharing/ShareResultSteamNotAvailable";
            public const string ShareResultSteamNotLoggedIn = "Sharing/ShareResultSteamNotLoggedIn";
            public const string ShareResultTimeout = "Sharing/ShareResultTimeout";
            public const string ShareResultUnknown = "Sharing/ShareResultUnknown";
            public const string ShareResultUserIsBanned = "Sharing/ShareResultUserIsBanned";
            public const string ShareTitle = "Sharing/ShareTitle";
        }
        /// <summary>
        /// Settings terms use the "Settings/" prefix; the settings screen's headers, volume labels
        /// and reset actions all live here.
        /// </summary>
        public static class Settings {
            public const string SettingsHeaderAudio = "Settings/SettingsHeaderAudio";
            public const string SettingsHeaderProgress = "Settings/SettingsHeaderProgress";
            public const string SettingsHeaderVisuals = "Settings/SettingsHeaderVisuals";
            public const string SettingsResetHints = "Settings/SettingsResetHints";
            public const string SettingsResetProgress = "Settings/SettingsResetProgress";
            public const string SettingsTitle = "Settings/SettingsTitle";
            public const string SettingsUnlockLevels = "Settings/SettingsUnlockLevels";
            public const string SettingsVolMusic = "Settings/SettingsVolMusic";
            public const string SettingsVolSFX = "Settings/SettingsVolSFX";
            /// <summary>
            /// WarningResetProgress and WarningUnlockAll sit in Settings, not in the Warning class
            /// further down, so their keys begin "Settings/" rather than "Warning/".
            /// </summary>
            public const string WarningResetProgress = "Settings/WarningResetProgress";
            public const string WarningUnlockAll = "Settings/WarningUnlockAll";
        }
        /// <summary>
        /// Tooltip is the largest group, covering the browser, grid, mixer, node, tile, toolbar and
        /// tool tooltips. Every key in it begins "Tooltip/", so ToolsMove holds
        /// "Tooltip/ToolsMove".
        /// </summary>
        public static class Tooltip {
            public const string BrowserFavorite = "Tooltip/BrowserFavorite";
            public const string BrowserFlag = "Tooltip/BrowserFlag";
            public const string BrowserImport = "Tooltip/BrowserImport";
            public const string BrowserNext = "Tooltip/BrowserNext";
            public const string BrowserOpenInAppSteam = "Tooltip/BrowserOpenInAppSteam";
            public const string BrowserPrev = "Tooltip/BrowserPrev";
            public const string BrowserSubscribe = "Tooltip/BrowserSubscribe";
            public const string BrowserVoteDown = "Tooltip/BrowserVoteDown";
            public const string BrowserVoteUp = "Tooltip/BrowserVoteUp";
            public const string GridEasyMode = "Tooltip/GridEasyMode";
            public const string GridExpertMode = "Tooltip/GridExpertMode";
            public const string InfoPanelLocked = "Tooltip/InfoPanelLocked";
            public const string InfoPanelPressKey = "Tooltip/InfoPanelPressKey";
            public const string MixerDrums = "Tooltip/MixerDrums";
            public const string MixerHelm = "Tooltip/MixerHelm";
            public const string MixerNew = "Tooltip/MixerNew";
            public const string MixerSynth = "Tooltip/MixerSynth";
            /// <summary>
            /// The Node tooltips follow ordinal order, so NodeReflectPlus comes before NodeRelay
            /// because 'f' sorts ahead of 'l'.
            /// </summary>
            public const string NodeAnd = "Tooltip/NodeAnd";
            public const string NodeReflect = "Tooltip/NodeReflect";
            public const string NodeReflectPlus = "Tooltip/NodeReflectPlus";
            public const string NodeRelay = "Tooltip/NodeRelay";
            public const string NodeState = "Tooltip/NodeState";
            public const string NodeSwitch = "Tooltip/NodeSwitch";
            public const string NodeXor = "Tooltip/NodeXor";
            public const string TileBlank = "Tooltip/TileBlank";
            public const string TileCooldown = "Tooltip/TileCooldown";
            public const string TileCount = "Tooltip/TileCount";
            public const string TileGenerator = "Tooltip/TileGenerator";
            public const string TileKill = "Tooltip/TileKill";
            public const string TileMap = "Tooltip/TileMap";
            public const string TileOut = "Tooltip/TileOut";
            public const string TileSend = "Tooltip/TileSend";
            public const string TileSync = "Tooltip/TileSync";
            public const string TileTimer = "Tooltip/TileTimer";
            public const string TileTrigger = "Tooltip/TileTrigger";
            /// <summary>
            /// Code must use this identifier exactly as spelled, because the value holds the same
            /// spelling after the prefix.
            /// </summary>
            public const string ToobarCamReset = "Tooltip/ToobarCamReset";
            public const string ToolbarBPM = "Tooltip/ToolbarBPM";
            public const string ToolbarDelete = "Tooltip/ToolbarDelete";
            public const string ToolbarEditName = "Tooltip/ToolbarEditName";
            public const string ToolbarFileBrowser = "Tooltip/ToolbarFileBrowser";
            public const string ToolbarGrid = "Tooltip/ToolbarGrid";
            public const string ToolbarHelp = "Tooltip/ToolbarHelp";
            public const string ToolbarInfo = "Tooltip/ToolbarInfo";
            public const string ToolbarKey = "Tooltip/ToolbarKey";
            public const string ToolbarMenu = "Tooltip/ToolbarMenu";
            public const string ToolbarMixer = "Tooltip/ToolbarMixer";
            public const string ToolbarNewTrack = "Tooltip/ToolbarNewTrack";
            public const string ToolbarNext = "Tooltip/ToolbarNext";
            public const string ToolbarNextSection = "Tooltip/ToolbarNextSection";
            public const string ToolbarPlay = "Tooltip/ToolbarPlay";
            public const string ToolbarPreset = "Tooltip/ToolbarPreset";
            public const string ToolbarPrevSection = "Tooltip/ToolbarPrevSection";
            public const string ToolbarPreview = "Tooltip/ToolbarPreview";
            public const string ToolbarPreviewExit = "Tooltip/ToolbarPreviewExit";
            public const string ToolbarRedo = "Tooltip/ToolbarRedo";
            public const string ToolbarReset = "Tooltip/ToolbarReset";
            public const string ToolbarSave = "Tooltip/ToolbarSave";
            public const string ToolbarSaveAs = "Tooltip/ToolbarSaveAs";
            public const string ToolbarShowAll = "Tooltip/ToolbarShowAll";
            public const string ToolbarSongSettings = "Tooltip/ToolbarSongSettings";
            public const string ToolbarTrack = "Tooltip/ToolbarTrack";
            public const string ToolbarUndo = "Tooltip/ToolbarUndo";
            /// <summary>
            /// The Tools entries follow all the Toolbar entries, because "Toolb" sorts before
            /// "Tools".
            /// </summary>
            public const string ToolsDraw = "Tooltip/ToolsDraw";
            public const string ToolsDrawPlay = "Tooltip/ToolsDrawPlay";
            public const string ToolsErase = "Tooltip/ToolsErase";
            public const string ToolsLineDefault = "Tooltip/ToolsLineDefault";
            public const string ToolsLineDirectional = "Tooltip/ToolsLineDirectional";
            public const string ToolsLineInstant = "Tooltip/ToolsLineInstant";
            public const string ToolsMove = "Tooltip/ToolsMove";
        }
        /// <summary>
        /// TopLevel terms, under the "TopLevel/" prefix, cover the main menu, mode selection,
        /// restart and quit entries.
        /// </summary>
        public static class TopLevel {
            public const string Community = "TopLevel/Community";
            public const string JumpToLevel = "TopLevel/JumpToLevel";
            public const string MainCredits = "TopLevel/MainCredits";
            public const string MainMenu = "TopLevel/MainMenu";
            public const string MainQuit = "TopLevel/MainQuit";
            public const string MenuHeader = "TopLevel/MenuHeader";
            public const string MenuResetProgress = "TopLevel/MenuResetProgress";
            public const string MenuSettings = "TopLevel/MenuSettings";
            public const string ModeCommunity = "TopLevel/ModeCommunity";
            public const string ModeCreate = "TopLevel/ModeCreate";
            public const string ModePlay = "TopLevel/ModePlay";
            public const string QuitToDesktop = "TopLevel/QuitToDesktop";
            public const string Restart = "TopLevel/Restart";
            public const string SendToEditor = "TopLevel/SendToEditor";
        }
        /// <summary>
        /// Tutorial terms use the "Tutorial/" prefix. StringLibraryKey shares some of these names
        /// as integers, such as TutOneTapNode with the value 105, but nothing shown links the two.
        /// </summary>
        public static class Tutorial {
            public const string TutDifficultLevels = "Tutorial/TutDifficultLevels";
            public const string TutNextSection = "Tutorial/TutNextSection";
            public const string TutOneIntroBody = "Tutorial/TutOneIntroBody";
            public const string TutOneNextLevel = "Tutorial/TutOneNextLevel";
            public const string TutOneTapNode = "Tutorial/TutOneTapNode";
            public const string TutTracks = "Tutorial/TutTracks";
            public const string TutTwoDragBody = "Tutorial/TutTwoDragBody";
        }
        /// <summary>
        /// Warning terms use the "Warning/" prefix, so Warning.ErrorTitle holds
        /// "Warning/ErrorTitle".
        /// </summary>
        public static class Warning {
            public const string DangerTitle = "Warning/DangerTitle";
            public const string ErrorTitle = "Warning/ErrorTitle";
            public const string InfoTilte = "Warning/InfoTilte";
            public const string WarnDeleteData = "Warning/WarnDeleteData";
            public const string WarnExpoMode = "Warning/WarnExpoMode";
            public const string WarnLevelLoadFail = "Warning/WarnLevelLoadFail";
            public const string WarnNewLevel = "Warning/WarnNewLevel";
            public const string WarnRename = "Warning/WarnRename";
            public const string WarnUnsavedData = "Warning/WarnUnsavedData";
            /// <summary>
            /// WarningTitle comes after WarnUnsavedData because ordinal order ranks 'U' (85) below
            /// 'i' (105).
            /// </summary>
            public const string WarningTitle = "Warning/WarningTitle";
        }
        #endregion
    }
}
