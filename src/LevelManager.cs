/*
 * Tracks and switches the game's current level across three collections: built-in internal levels,
 * campaign levels and the current user's levels. At startup it scans the internal and campaign
 * folders and reads the campaign hash index into a name-to-hash lookup. It then loads a default
 * level picked by view mode and raises LevelsReady. Loading reads a JSON file, upgrades older
 * formats through LevelData, and hands each section to the track, tile, node, edge and ensemble
 * managers in that order before marking the level current; saving gathers the same sections back
 * from those managers. Update polls the campaign and user collections and rescans any that are
 * dirty.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Analytics;

using Serialization.Levels;
using Shapes;

using Newtonsoft.Json;
using RSG;

using MonsterLove.Data;


/*
	[PUBLIC INTERFACE]
 */
public class LevelManager : MonoBehaviour {
	public const string INTERNAL_FOLDER = "Internal";
	public const string LEVEL_FOLDER = "Levels";
	public const string LEVEL_EXT = ".cdl"; // cadence level
	public const string INDEX_EXT = ".txt";
	private const string MAIN_MENU_NAME = "Main Menu";
	private const string MAIN_MENU_ALT = "Main Menu Alt";
	private const string OVERWORLD_NAME = "Overworld";
	public const string LEVEL_01_MD5 = "9444a07f07541bbe8066efdc9da3bb45";

	/// <summary>
	/// Mirrors the current level's name for observers; SetCurrentLevel writes it, and sets it to an
	/// empty string when the current level is set to null.
	/// </summary>
	public PropertyStore<string> levelName = new PropertyStore<string>(string.Empty);

	public int startLevel;

	public DialogRequest alertLoadFailed;

	/// <summary>
	/// Sent with the OnLevelPreload and OnLevelLoad messages so receivers can tell a normal load
	/// from a preview enter or exit or an incremental restore; LoadLevel has the value 0.
	/// </summary>
	public enum LevelLoadKind { 
		LoadLevel,
		PreviewLevelEnter = 10, // level going into the preview
		PreviewLevelExit = 11, // level being restored
		IncrementalRestore = 20, // incremental restore from pause
	}
		
	LevelsRoot campaign;
	LevelsRoot internals;
	/// <summary>
	/// currentLevel is what CurrentLevel returns; loadingDestLevel is non-null only while
	/// LoadLevelSnapshot is deserializing, so CurrentLevelType and GetLoadingLevel answer for the
	/// incoming level during that window.
	/// </summary>
	LevelMetaData currentLevel = null;
	LevelMetaData loadingDestLevel = null;
	LevelsRoot currentRoot;
	// Service references
	UserManager userManager;
	ProgressManager progressManager;
	ToneManager toneManager;
	AudioManager audioManager;
	TileManager tileManager;
	DialogPModel dialogPModel;

	/// <summary>
	/// Maps level name to hash and is rebuilt from the campaign index by UpdateHashes;
	/// LoadLevelDataOnly copies entries onto campaign levels, and the editor branch of Update
	/// compares it against an earlier copy.
	/// </summary>
	Dictionary<string, string> md5Lookup = new Dictionary<string, string>();

	public event Action LevelsReady;
	public event Action LevelLoaded;
	public event Action<LevelMetaData> LevelAdded;
	public event Action<bool> LevelCompleted;

	/// <summary>
	/// Both built-in roots live under StreamingAssets, while the user root is fetched from
	/// UserManager on each use through LevelsUser.
	/// </summary>
	void Awake() {
		internals = new LevelsRoot(SerializeLocations.StreamingAssets, INTERNAL_FOLDER);
		campaign = new LevelsRoot(SerializeLocations.StreamingAssets, LEVEL_FOLDER);
		// Cache service references
		userManager = Main.GetManager<UserManager>();
		progressManager = Main.GetManager<ProgressManager>();
		toneManager = Main.GetManager<ToneManager>();
		audioManager = Main.GetManager<AudioManager>();
		tileManager = Main.GetManager<TileManager>();
		dialogPModel = Main.GetView<DialogPModel>();
	}

	/// <summary>
	/// Steps run in this order: UpdateHashes copies hashes onto whatever campaign headers are
	/// listed at that moment, and the default level is loaded before LevelsReady fires.
	/// </summary>
	void LateStart() {
		LoadLevels(internals);
		LoadLevels(campaign);
		var hashes = LoadHashes(campaign);
		UpdateHashes(hashes, campaign);
		LoadDefaultLevel();

		if( LevelsReady != null ) {
			LevelsReady();
		}
	}
		
	public void LoadDefaultLevel() {
		LoadDefaultLevel(ViewController.VIEW_MODE);
	}

	/// <summary>
	/// Intro picks the alternate main menu on mobile or in exhibit mode. Play loads campaign level
	/// startLevel only when that index exists, so an out-of-range startLevel loads nothing. Edit
	/// opens a debug level by name or creates a fresh user level, and Browse loads nothing.
	/// </summary>
	public void LoadDefaultLevel(ViewController.Modes viewMode) {
		switch( viewMode ) {
			case ViewController.Modes.Intro:
				string targetLevelName = MAIN_MENU_NAME;
				if( Application.isMobilePlatform ) {
					targetLevelName = MAIN_MENU_ALT;
				}
				if( Main.exhibitMode) {
					targetLevelName = MAIN_MENU_ALT;
				}
				// FindLevel throws when the name is not listed, so a missing menu level surfaces
				// as an exception here rather than as a false return.
				var target = FindLevel(internals, targetLevelName);
				Load(target); 
				break;
			case ViewController.Modes.Play:
				if( campaign.levels.Count > startLevel ) {
					Load(campaign.levels[startLevel]);
				}
				break;
			case ViewController.Modes.Overworld:
				var overworld = internals.GetHeader(OVERWORLD_NAME);
				Load(overworld); 
				break;
			case ViewController.Modes.Edit:
				if (Main.instance.debugStartLevel) {
					LevelHeader header = null;
					if( Main.instance.debugStartLevelName == OVERWORLD_NAME ) {
						header = internals.GetHeader("Overworld");
					} else {
						LoadLevels(LevelsUser);
						header = FindLevel(LevelsUser, Main.instance.debugStartLevelName);
					}
					Load(header);
				} else {
					AddNewLevel();
				}
				break;
			case ViewController.Modes.Browse:	
				break;
			default: Debug.LogErrorFormat("No Mapping for view mode {0} found", ViewController.VIEW_MODE);
				break;
		}
	}

	// Update local state to be accurate.  Should be cheap, as it's just polling
	// We do not expect people to be actively modifying other users' levels,
	// hence polling is a valid approach
	void Update() {
		// In the editor a dirty campaign also has its hashes recomputed and re-read, and any
		// changed hashes are rewritten into the Overworld level file.
		if( LevelsCampaign != null ) {
			if( LevelsCampaign.IsDirty ) {
				if( Application.isEditor ) {
					LevelHashCalculator.CalculateHashes( LevelsCampaign );
				}
				LoadLevels( LevelsCampaign );

				if( Application.isEditor ) {
					// The copy is taken before the rebuild, because UpdateHashes clears md5Lookup
					// in place.
					var prevLookup = new Dictionary<string, string>();
					foreach( var pair in md5Lookup ) {
						prevLookup.Add( pair.Key, pair.Value );
					}
					var hashes = LoadHashes(campaign);
					UpdateHashes(hashes, campaign);

					// Keeps only names present both before and after whose hash changed, storing
					// the old hash. For example, prev {A:h1, B:h2} and current {A:h3, B:h2} give
					// {A:h1}; added or removed names never appear.
					var diffLookup = new Dictionary<string, string>();
					foreach( var pair in prevLookup ) {
						string hash = string.Empty;
						if( md5Lookup.TryGetValue( pair.Key, out hash ) ) {
							if( hash != pair.Value ) {
								diffLookup.Add( pair.Key, pair.Value );
							}
						}
					}

					// Each old hash in the diff is replaced in the Overworld file by the current
					// hash for that name.
					SpliceModifiedHashesIntoOverworld(diffLookup);

					string seq = "Prev:\n";
					prevLookup.ForEach(( kvp ) => { seq = seq + kvp.Key + "\t " + kvp.Value + " \n"; } );
					Debug.Log( seq );
		
					seq = "Current:\n";
					md5Lookup.ForEach(( kvp ) => { seq = seq + kvp.Key + "\t " + kvp.Value + " \n"; } );
					Debug.Log( seq );

					seq = "Diff:\n";
					diffLookup.ForEach(( kvp ) => { seq = seq + kvp.Key + "\t " + kvp.Value + " \n"; } );
					Debug.Log( seq );
				} else {
					UpdateHashes(LoadHashes(campaign), campaign);
				}
			}
		}
		if( LevelsUser != null ) {
			if( LevelsUser.IsDirty ) {
				LoadLevels( LevelsUser );
			}
		}
	}

	/*
		[LEVEL INSTANTIATION]
	*/
	public LevelMetaData AddNewLevel() {
		// New levels go into the current user's root under a generated name, and the scene is
		// cleared first.
		LevelsRoot levelsRoot = userManager.CurrentUser.levelsRoot;
		return AddNewLevel(LevelNameGenerator.GenerateLevelName(), levelsRoot, true);
	}

	public LevelMetaData DuplicateLevel(LevelMetaData lvlData) {
		LevelMetaData lvlDuplicate = CurrentLevel.Clone();
		// The copy takes the live tonic, scale and BPM before it is written to disk, then becomes
		// the current level.
		StampLevelAttributes(lvlDuplicate);
		Save(lvlDuplicate);

		SetCurrentLevel(lvlDuplicate);
		return lvlDuplicate;
	}
		
	/// <summary>
	/// When clear is true, OnLevelPreload lets receivers drop the old level's content. The new
	/// level gets a random BPM, tonic and scale and isOnDisk false, so nothing is written until
	/// Save, and ReloadLevel makes a fresh level instead of reading a file.
	/// </summary>
	public LevelMetaData AddNewLevel(string lvlName, LevelsRoot root, bool clear) {
		if( clear ) {
			Main.instance.SendMessageToChildren("OnLevelPreload", LevelLoadKind.LoadLevel);
		}

		LevelMetaData lvlData = new LevelMetaData();
		lvlData.name = lvlName;
		lvlData.uid = Guid.NewGuid().ToString();
		lvlData.bpm = audioManager.GetRandomBPM();
		lvlData.Tonic = toneManager.GetRandomTonic();
		lvlData.Scale = toneManager.GetRandomScale();
		lvlData.isOnDisk = false;
		lvlData.Root = root;

		LevelAdded.Dispatch( lvlData );
		SetCurrentLevel( lvlData );

		return lvlData;
	}

	/*
		[LEVEL DESERIALIZATION / SERIALIZATION]
	*/
	public void Save(LevelMetaData levelMetaData) {
		LevelData LevelData = SaveSnapshot(levelMetaData);
		levelMetaData.isOnDisk = true;

		SerializeService.SaveJson(GetPath(levelMetaData), LevelData.Serialize());

		levelMetaData.Root.Invalidate();
	}


	/// <summary>
	/// The casts assume each manager's Serialize returns a List&lt;object&gt;. The sections reflect
	/// the live scene, not anything stored in levelMetaData.
	/// </summary>
	public LevelData SaveSnapshot(LevelMetaData levelMetaData) {

		LevelData LevelData = new LevelData();

		LevelData.metaData = levelMetaData;
		LevelData.tiles = (List<object>)Main.GetManager<TileManager>().Serialize();
		LevelData.nodes = (List<object>)Main.GetManager<NodeManager>().Serialize();
		LevelData.edges = (List<object>)Main.GetManager<EdgeManager>().Serialize();
		LevelData.tracks = (List<object>)Main.GetManager<TrackManager>().Serialize();
		LevelData.sendFX = (List<object>)Main.GetManager<EnsembleManager>().SerializeLevelSendFX();

		StampLevelAttributes( levelMetaData );
		LevelsRoot lvlRoot = levelMetaData.Root;
		// Save calls this before GetPath, so a level without a root is given the user root here
		// and its file lands in the user folder.
		if( lvlRoot == null ) {
			LevelsRoot llr = userManager.CurrentUser.levelsRoot;
			levelMetaData.Root = llr;
		}
		return LevelData;
	}


	/*
		[LEVEL LOADING]
	*/
	public bool Load(int index) {
		// An out-of-range index returns false without loading anything.
		if( index < 0 || index >= campaign.levels.Count ) return false;
		return Load( campaign.levels[index] );
	}

	public bool Load(LevelMetaData levelMetaData) {
		return Load(levelMetaData.Root, GetPath(levelMetaData));
	}

	public bool Load(LevelHeader levelHeader) {
		return Load(levelHeader.Root, GetPath(levelHeader));
	}


	/// <summary>
	/// Returns false when the file cannot be read or parsed. Campaign loads also send an analytics
	/// LevelStart event keyed by the level name.
	/// </summary>
	public bool Load(LevelsRoot root, string path) {
		LevelData levelData = null;
		if( !LoadLevelDataOnly( root, path, out levelData ) ) {
			return false;
		}
		LoadLevelSnapshot(levelData);
		if( levelData.metaData.IsCampaign ) {
			string eventKey = levelData.metaData.name;
			AnalyticsEvent.LevelStart(eventKey, new Dictionary<string, object>() { {"levelId", levelData.metaData.uid}, {"levelName", levelData.metaData.name} } );
		}
		return true;
	}

	/// <summary>
	/// Files at API level below 7 are rejected. An exception while deserializing is logged, shows
	/// alertLoadFailed, and returns false with lvlData null. The name comes from the file name and
	/// overrides any stored name.
	/// </summary>
	public bool LoadLevelDataOnly( LevelsRoot root, string path, out LevelData lvlData ) {
		var dict = SerializeService.LoadJson(path, root.Location);
		lvlData = null;
		try {
			if (APIMetaData.DeserializeAPILevel(dict) < 7)
				throw new Exception(string.Format( "Legacy file is incompatible with the current version of cadence, path: {0}", path ));
			lvlData = new LevelData();
			lvlData.Deserialize(dict);
			lvlData.metaData.Root = root;
			lvlData.metaData.isOnDisk = true;
			lvlData.metaData.name = Path.GetFileNameWithoutExtension(path);
			// Campaign membership is decided by reference equality with the campaign root, so only
			// levels loaded from that root get IsCampaign and an md5.
			if( lvlData.metaData.Root == campaign ) {
				lvlData.metaData.IsCampaign = true;
				string hash;
				if( md5Lookup.TryGetValue( lvlData.metaData.name, out hash ) ) {
					lvlData.metaData.md5 = hash;
				} else {
					Debug.LogError( string.Format( "LevelManager.LoadLevelDataOnly - level {0} could not find md5", lvlData.metaData) );
				}
			}
		} catch (Exception e) {
			Debug.LogError(e);
			dialogPModel.ShowAlert(alertLoadFailed);
			lvlData = null;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Null sections are skipped rather than passed to their manager. loadingDestLevel is set
	/// before any manager runs and cleared after SetCurrentLevel, so code called during
	/// deserialization sees the incoming level.
	/// </summary>
	public void LoadLevelSnapshot(LevelData lvlData, LevelLoadKind kind = LevelLoadKind.LoadLevel ) {
		Main.instance.SendMessageToChildren("OnLevelPreload", kind);

		// Arrange the load correctly such that we completely deserialize our prerequisites before proceeding to load up the rest
		loadingDestLevel = lvlData.metaData;
		if (lvlData.tracks != null) {
			Main.GetManager<TrackManager>().Deserialize(lvlData.tracks);
		}
		if (lvlData.tiles != null) {
			Main.GetManager<TileManager>().Deserialize(lvlData.tiles);
		}
		if (lvlData.nodes != null) {
			Main.GetManager<NodeManager>().Deserialize(lvlData.nodes);
		}
		if (lvlData.edges != null) {
			Main.GetManager<EdgeManager>().Deserialize(lvlData.edges);
		}
		if( lvlData.sendFX != null ) {
			Main.GetManager<EnsembleManager>().DeserializeLevelSendFX(lvlData.sendFX);
		}
		SetCurrentLevel (lvlData.metaData, kind);
		loadingDestLevel = null;

		// REALLY, REALLY DUMB: Force garbage collection here to cleanup after the previous level, if possible.
		System.GC.Collect();
	}

	public void Delete(bool autoLoad) {
		LevelMetaData levelMetaData = CurrentLevel;
		if (levelMetaData != null) {
			Delete(levelMetaData, autoLoad);
		}
	}

	private void Delete(LevelMetaData levelMetaData, bool autoLoad) {
		Delete(levelMetaData.Root, GetPath(levelMetaData), autoLoad);
	}

	/// <summary>
	/// autoLoad with root levels [a, b, c]: deleting b (index 1) loads c; deleting c (index 2)
	/// finds next 3 not below 3 and loads b. If nothing else is listed, a new level is created.
	/// </summary>
	private void Delete(LevelsRoot root, string path, bool autoLoad) {
		string destfolderLessFilename = Path.GetFileNameWithoutExtension(path);
		// The index is read before the file is deleted and before the root is invalidated, so the
		// listing used for choosing a neighbor still includes the deleted level.
		int indexOfDeletion = root.GetIndex(destfolderLessFilename);

		SerializeService.DeleteFile(path);

		if(autoLoad) {
			int next = indexOfDeletion + 1;
			int prev = indexOfDeletion - 1;
			int len = root.levels.Count;
			// Prefers the next level, then the previous one, and creates a new level when none is left.
			if( next < len ) { //next
				Load(root.levels[next]);
			} else if (prev >= 0) { //prev
				Load(root.levels[prev]);
			} else {
				AddNewLevel();
			}
		}
		root.Invalidate();
	}
		
	/// <summary>
	/// Only a successful run marks the level complete, but progress is recorded and LevelCompleted
	/// is dispatched in both cases.
	/// </summary>
	public void CompleteLevel( bool successful ) {
		Debug.Log( "Level completed" );
		if( successful ) {
			CurrentLevel.SetComplete( true );
		}
		LevelMetaData level = CurrentLevel;
		if( level.IsCampaign ) {
			string eventKey = level.name;
			AnalyticsEvent.LevelComplete(eventKey, new Dictionary<string, object>() { {"levelId", level.uid}, { "levelName", level.md5 } } );
		}
		progressManager.RecordLevel(level);
		LevelCompleted.Dispatch(successful);
	}
		
	/// <summary>
	/// Campaign levels follow ProgressManager's answer, and the overworld has no next level. Any
	/// other root cycles through its own list.
	/// </summary>
	public bool NextLevel(out ProgressManager.NextLevelResult nextLevelResult) {
		if( IsCurrentLevelCampaign ) {
			nextLevelResult = progressManager.GetNextLevel(currentLevel);
			if( nextLevelResult.type == ProgressManager.NextLevelType.Lvl ) {
				LevelHeader nextLevel = LevelsCampaign.GetHeader( nextLevelResult.nextLevelName );
				Load( nextLevel );
				return true;
			}
			return false;
		} else if ( IsCurrentLevelOverworld ) {
			nextLevelResult = new ProgressManager.NextLevelResult() { type = ProgressManager.NextLevelType.Empty };
			return false;
		} else {
			LevelsRoot root = currentLevel.Root;
			var index = root.GetIndex(currentLevel)+1;
			LevelHeader nextLevel = null;
			// Wraps around: with 3 levels and the current one at index 2, index 3 reaches Count
			// and becomes 0.
			if( index >= root.Count ) {
				index = 0;
			}
			nextLevel = root.levels[index];
			nextLevelResult = new ProgressManager.NextLevelResult() { type = ProgressManager.NextLevelType.Lvl, nextLevelName = nextLevel.name };
			Load( root.levels[index] );
			return true;
		}
	}

	/// <summary>
	/// A level that was never saved has no file to read, so it is replaced by a new level.
	/// </summary>
	public void ReloadLevel() {
		LevelMetaData lvl = CurrentLevel;
		if( lvl.isOnDisk == false ) {
			AddNewLevel();
		} else {
			Load( lvl );
		}
	}

	/// <summary>
	/// Setting a level resets its solved flag, sends OnLevelLoad with the load kind, dispatches
	/// LevelLoaded and updates levelName. Setting null only clears the name and raises nothing.
	/// </summary>
	public void SetCurrentLevel(LevelMetaData newLevel, LevelLoadKind kind = LevelLoadKind.LoadLevel ) {
		currentLevel = newLevel;
		if (currentLevel != null) {
			currentLevel.SetSolved(false);
			Main.instance.SendMessageToChildren("OnLevelLoad", kind);
			LevelLoaded.Dispatch();
			levelName.Value = currentLevel.name;
		} else {
			levelName.Value = string.Empty;
		}
	}

	/// <summary>
	/// Prefers the level being loaded, then the current one, and falls back to Composition when
	/// neither exists.
	/// </summary>
	public LevelMetaData.Types CurrentLevelType {
		get {
			LevelMetaData lvl = (loadingDestLevel != null ? loadingDestLevel : currentLevel);
			if( lvl != null ) {
				Debug.Log("Level with name " + lvl.name + " is " + lvl.levelType.Value.ToString());
				return lvl.levelType.Value;
			}
			return LevelMetaData.Types.Composition;
		}
	}

	/// <summary>
	/// Copies the live tonic, scale and tempo from the tone and audio managers onto the metadata.
	/// </summary>
	void StampLevelAttributes( LevelMetaData levelMetaData ) {
		levelMetaData.Tonic = toneManager.tonic.Value;
		levelMetaData.Scale = toneManager.scale.Value;
		levelMetaData.bpm = audioManager.BPM;
	}

	/// <summary>
	/// Without a level it creates one. In dev mode it reloads instead of copying. Otherwise it
	/// saves a stamped clone into the user root and makes it current, leaving the source file
	/// untouched.
	/// </summary>
	public void CopyToUserRoot() {
		LevelMetaData lvl = CurrentLevel;
		if( lvl == null ) {
			AddNewLevel();
			return;
		}
		if( Main.instance.devMode ) {
			ReloadLevel();
			return;
		}
		LevelMetaData levelDuplicate = lvl.Clone();
		StampLevelAttributes( levelDuplicate );
		levelDuplicate.Root = userManager.CurrentUser.levelsRoot;
		Save( levelDuplicate );
		SetCurrentLevel( levelDuplicate );
	}

	public void TransferLevel( LevelHeader levelHeader ) {
		string path = GetPath(levelHeader);
		LevelData levelData = null;
		if( !LoadLevelDataOnly(levelHeader.Root, path, out levelData) ) {
			Debug.LogErrorFormat("Unable Load Level data for level {0}, aborting transfer", path );
			return;
		}
		// The level is opened first, so Save snapshots its own content rather than the open level's.
		LoadLevelSnapshot(levelData);
		TransferLevel(levelData.metaData);
	}

	/// <summary>
	/// Campaign levels move to the user root, and any other root moves to the campaign. The old
	/// path is captured before Root changes, since GetPath depends on Root; the new file is saved
	/// before the old one is deleted without autoloading.
	/// </summary>
	public void TransferLevel( LevelMetaData level ) {
		LevelsRoot prevRoot = level.Root;
		LevelsRoot newRoot = (prevRoot == LevelsCampaign ? LevelsUser : LevelsCampaign );

		string path = GetPath(level);
		level.Root = newRoot;
		Save(level);
		Delete( prevRoot, path, false );
		SetCurrentLevel( level );
	}
		
	/// <summary>
	/// The old path is kept only for levels already on disk, and is computed before the name
	/// changes.
	/// </summary>
	public void RenameLevel(string newName) {
		if( currentLevel != null ) {
			LevelMetaData level = currentLevel;
			string oldName = currentLevel.name;
			LevelsRoot root = level.Root;
			string prevLevelPath = string.Empty;
			bool wasOnDisk = false;
			if( level.isOnDisk ) {
				wasOnDisk = true;
				prevLevelPath = GetPath(level);
			}
			level.name = newName;
			Save(level);
			// Deleting only when the path differs stops a rename to the same name from removing
			// the file Save just wrote.
			if( wasOnDisk && prevLevelPath != GetPath(level) ) {
				Delete(root, prevLevelPath, false );
			}
			SetCurrentLevel(level);
			Debug.Log( "Level called " + oldName + " renamed to " + newName);
		}
	}

	/// <summary>
	/// The path is built from the root's location and folder, the level name and the .cdl
	/// extension, so renaming or changing Root changes the path.
	/// </summary>
	public string GetPath(LevelHeader levelHeader) {
		LevelsRoot lvlRoot = levelHeader.Root;
		return SerializeService.GetPath(lvlRoot.Location, lvlRoot.FolderName, levelHeader.name, LEVEL_EXT);
	}
	public string GetPath(LevelMetaData levelMetaData) {
		LevelsRoot lvlRoot = levelMetaData.Root;
		return SerializeService.GetPath(lvlRoot.Location, lvlRoot.FolderName, levelMetaData.name, LEVEL_EXT);
	}


	// Load a new level by clearing level state as we go
	public void ClearLevelOnAsyncLoad() {
		// Pass in a preload as if it were a normal preload
		Main.instance.SendMessageToChildren("OnLevelPreload", LevelManager.LevelLoadKind.LoadLevel);
	}
	
	public void RecordQuitLevel() {
		LevelMetaData currentLevel = CurrentLevel;
		if (currentLevel.IsCampaign) {
			string eventKey = currentLevel.name;
			AnalyticsEvent.LevelQuit(eventKey, new Dictionary<string, object>() { { "levelId", currentLevel.uid }, { "levelName", currentLevel.md5} } );
		}
	}

	/// <summary>
	/// Lists the root's folder, lets the root parse the listing, then broadcasts the change. An
	/// error from any step reaches Catch and is only logged.
	/// </summary>
	public void LoadLevels(LevelsRoot root) {
		SerializeService.GetFiles(root.Location, root.FolderName)
			.Then<LevelsRoot>((DirectoryInfo dirInfo) => root.ParseDirInfo(dirInfo))
			.Then((LevelsRoot levelRoot) => { levelRoot.BroadcastChanged(); })
			.Catch((Exception ex) => { Debug.LogErrorFormat("Loading Levels Failed: {0} ex: {1}", root?.Location, ex); });
	}

	/*
		[LEVEL STATE]
	*/
	public LevelsRoot LevelsCampaign { get { return campaign; } }
	
	public LevelsRoot LevelsUser {
		get {
			if( userManager.CurrentUser != null) {
				return userManager.CurrentUser.levelsRoot;
			}
			return null;
		}
	}

	public LevelMetaData CurrentLevel { get { return currentLevel; } }
	
	/// <summary>
	/// Null when there is no current level or it has no root; otherwise the root's header for that
	/// level.
	/// </summary>
	public LevelHeader CurrentLevelHeader {
		get {
			if( CurrentLevel == null ) return null;
			if( currentLevel.Root == null ) return null;
			return currentLevel.Root.GetHeader(currentLevel);
		}
	}

	public bool IsCurrentLevelCampaign {
		get {
			if( CurrentLevel == null ) return false;
			return CurrentLevel.IsCampaign;
		}
	}
	/// <summary>
	/// The overworld is recognized by name alone.
	/// </summary>
	public bool IsCurrentLevelOverworld {
		get {
			if( currentLevel == null ) return false;
			return currentLevel.name == OVERWORLD_NAME;
		}
	} 

	// Hack: Tiles depend on this being correct during pre/on/post sequence of load
	public LevelMetaData GetLoadingLevel () {
		if (loadingDestLevel != null) {
			return loadingDestLevel;
		} else {
			return CurrentLevel;
		}
	}

	/// <summary>
	/// Linear search returning the first header with that name; it throws instead of returning null
	/// when none matches.
	/// </summary>
	private LevelHeader FindLevel(LevelsRoot root, string targetName) {
		for( int i = 0; i < root.levels.Count; i++ ) {
			var header = root.levels[i];
			if( header.name == targetName ) {
				return header;
			}
		}
		throw new Exception(string.Format("No Level Found With Name {0} in root {1}", targetName, root.FolderName));
	}

	/// <summary>
	/// The index is read from the Levels folder as index.txt whatever root is passed. On any
	/// failure it logs and returns an empty list, after which UpdateHashes logs every level as
	/// missing.
	/// </summary>
	private List<LevelHash> LoadHashes( LevelsRoot root ) {
		try {
			List<LevelHash> hashes = JsonConvert.DeserializeObject<List<LevelHash>>(SerializeService.LoadText(SerializeService.GetPath( root.Location, LEVEL_FOLDER, "index", INDEX_EXT), root.Location));
			return hashes;
		} catch( Exception e ) {
			Debug.LogError( "LevelManaged - failed to load index with hashes: " + e.Message );
		}
		return new List<LevelHash>();
	}

	/// <summary>
	/// The lookup is cleared and refilled, then copied onto the root's headers; names missing from
	/// the index keep their previous md5 and are logged.
	/// </summary>
	private void UpdateHashes( List<LevelHash> hashes, LevelsRoot root ) {
		md5Lookup.Clear();
		for(  int i = 0; i < hashes.Count; i++ ) {
			var h = hashes[i];
			// Dictionary.Add throws if the index lists the same levelName twice.
			md5Lookup.Add( h.levelName, h.hash );
		}

		for( int i = 0; i < root.levels.Count; i++ ) {
			var lvl = root.levels[i];
			string hash;
			if( md5Lookup.TryGetValue(lvl.name, out hash ) ) {
				lvl.md5 = hash;
			} else {
				Debug.LogError( string.Format( "Could not find lvl {0} in md5 lookup (count: {1})", lvl.name, md5Lookup.Count ));
			}
		}
	}

	/// <summary>
	/// Editor only. It does a plain text replacement over the whole Overworld file, so every
	/// occurrence of an old hash string is rewritten, not just a particular field.
	/// </summary>
	private void SpliceModifiedHashesIntoOverworld( Dictionary<string, string> diffs ) {
		if( !Application.isEditor ) {
			Debug.LogError( "Can't splice hashes into overworld at runtime" );
			return;
		}
		var header = internals.GetHeader(OVERWORLD_NAME);
		var path = GetPath(header);
		var text = SerializeService.LoadText( path, campaign.Location );

		foreach( var pair in diffs ) {
			if( md5Lookup.ContainsKey(pair.Key) ) {
				string prev = pair.Value;
				string updated = md5Lookup[pair.Key];
				text = text.Replace(prev, updated);
			}
		}
		SerializeService.SaveText( text, path, campaign.Location );
	}


}
#region Serialization Entites

[System.Serializable]
public class LevelData : ISerializable {
	public APIMetaData apiMeta = new APIMetaData();
	public LevelMetaData metaData = new LevelMetaData();
	public object Serialize() {
		Dictionary<string, object> result = new Dictionary<string, object>();
		apiMeta.CurrySerialized(result);
		result.Add("metaData", metaData.Serialize());
		result.Add("tiles", tiles);
		result.Add("nodes", nodes);
		result.Add("edges", edges);
		result.Add("tracks", tracks);
		if( sendFX != null ) {
			result.Add("sendFX", sendFX);
		}
		
		return result;
	}

	public List<object> tiles;
	public List<object> nodes;
	public List<object> edges;
	public List<object> tracks;
	public List<object> sendFX;
		
	/// <summary>
	/// The raw dictionary is upgraded before it is read. Missing tiles, nodes, edges or tracks
	/// become empty lists, but an absent sendFX stays null, so LoadLevelSnapshot skips it.
	/// </summary>
	public void Deserialize(object data) {
		data = apiMeta.UpgradeOnLoad(data, OnAPIUpgrade);
		Dictionary<string,object> d = (Dictionary<string,object>)data;
		
		tiles = d.ContainsKey("tiles") ? (List<object>)d["tiles"]:new List<object>();
		nodes = d.ContainsKey("nodes") ? (List<object>)d["nodes"]:new List<object>();
		edges = d.ContainsKey("edges") ? (List<object>)d["edges"]:new List<object>();
		tracks = d.ContainsKey("tracks") ? (List<object>)d["tracks"]:new List<object>();
		if( d.ContainsKey("sendFX") ) {
			sendFX = (List<object>)d["sendFX"];
		}

		if (d.ContainsKey("metaData")) {
			metaData.Deserialize(d["metaData"]);
		}
	}

	/// <summary>
	/// Invoked by UpgradeOnLoad with the API level being upgraded from, and returns the same
	/// dictionary after editing it in place.
	/// </summary>
	private object OnAPIUpgrade(object data, int apiLevel) {
		Dictionary<string, object> d = (Dictionary<string, object>)data;
		if (apiLevel == 5) {
			//using tracks instead of track manager, because track manager may not exist on continue
			var tracks = (List<object>)d["tracks"];
			for (int i = 0; i < tracks.Count; i++) {
				var track = (Dictionary<string, object>)tracks[i];
				float meter = d.ContainsKey("meter") ? (float)track["meter"] : 4;
				float grain = d.ContainsKey("grain") ? (float)track["grain"] : 4;
				var newMeter = Mathf.Clamp(meter, 1, 4);
				// Grain is rewritten as grain divided by meter, and both values are clamped to 1
				// through 4; for example, meter 4 and grain 8 become meter 4 and grain 2.
				var newGrain = Mathf.Clamp(grain / meter, 1, 4);
				track["meter"] = newMeter;
				track["grain"] = newGrain;
			}

		} else if (apiLevel == 7) {

			// Level 7 turns integer JSON numbers into floats so later float casts on positions,
			// meter, grain and bpm do not fail on boxed ints.
			var tiles = (List<object>)d["tiles"];
			var nodes = (List<object>)d["nodes"];

			// Converts only when the value is a boxed int; values already stored as floats are
			// left alone.
			Action<Dictionary<string, object>, string> floatfy = (item, key) => {
				if( item[key] is int) {
					item[key] = (float)(int)item[key];
				}
			};

			foreach (var nodeUntyped in nodes) {		
				var cellPosition = (Dictionary<string, object>)((Dictionary<string, object>)nodeUntyped)["cellPosition"];
				floatfy(cellPosition, "x");
				floatfy(cellPosition, "y");
				floatfy(cellPosition, "z");
			}

			foreach (var tileUntyped in tiles) {
				var cellPosition = (Dictionary<string, object>)((Dictionary<string, object>)tileUntyped)["cellPosition"];
				floatfy(cellPosition, "x");
				floatfy(cellPosition, "y");
				floatfy(cellPosition, "z");
			}
			
			var tracks = (List<object>)d["tracks"];
			for (int i = 0; i < tracks.Count; i++) {
				var track = (Dictionary<string, object>)tracks[i];
				if( track.ContainsKey("meter") && track["meter"] is int ) {
					track["meter"] = (float)(int)track["meter"];
				}
				if( track.ContainsKey("grain") && track["grain"] is int ) {
					track["grain"] = (float)(int)track["grain"];
				}
			}

			// Assumes metaData and its bpm key exist in every level-7 file; a missing key would
			// throw here.
			var currLevelData = (Dictionary<string, object>)d["metaData"];
			if (currLevelData["bpm"] is int)
				currLevelData["bpm"] = (float)(int)currLevelData["bpm"];
		}
		return data;
	}
}

public class LevelHashCalculator {
	public static void CalculateHashes( LevelsRoot root ) {
	}
}

/// <summary>
/// One entry of the index file, filled by JsonConvert matching these field names.
/// </summary>
public struct LevelHash {
	public string levelName;
	public string hash;
	public override string ToString() {
		return "LevelHash [hash:" + hash + ",name:" + levelName +"]";
	}
}

/// <summary>
/// Only the name is serialized; md5 and Root are filled in after loading, and Label exposes the
/// name for list display.
/// </summary>
public class LevelHeader : ISerializable, IListItemData {
	public string name;
	public string md5 = string.Empty;

	LevelsRoot root;

	public LevelsRoot Root { get { return root; } set { root = value; } } 

	public string Label
	{
		get { return name; }
		set { name = value; }
	}

	#region ISerializable implementation

	public object Serialize() {
		Dictionary<string, object> result = new Dictionary<string, object>();
		result.Add("name", name);
		return result;
	}

	public void Deserialize(object data) {
		Dictionary<string, object> d = (Dictionary<string, object>)data;
		name = (string)d["name"];
	}

	#endregion

	bool isSelected = false;
}


#endregion
