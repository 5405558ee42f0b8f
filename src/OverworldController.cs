/*
 * Runs the overworld map screen. Once the current level is the overworld, the view is in overworld
 * mode and the progress manager is initialized, OnReady builds a lookup from level md5 to map tile
 * and replays the player's pending progress on those tiles. The three routes to OnReady (level
 * load, view-mode change and the progress manager's Ready) each repeat these checks, and they wait
 * on Ready when progress is not yet initialized. TelegraphUserProgress snapshots pending progress
 * into pendingTiles and flushes it, and the PlayProgress coroutine animates that snapshot, moving
 * the camera between graph sections through the shared cameraTargetGroup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;

    public class OverworldController : MonoBehaviour
    {
        /// <summary>
        /// Index of the graph section the camera frames by default; it is set from the progress
        /// manager in OnReady and clamped by FrameSection.
        /// </summary>
        public PropertyStore<int> currentGraphIndex = new PropertyStore<int>(0);
        public PropertyStore<bool> isInEndGameAnim = new PropertyStore<bool>(false);
        public float duration;
        public CameraTargetGroup cameraTargetGroup;

        List<PendingTile> pendingTiles = new List<PendingTile>();
        /// <summary>
        /// Keyed by level md5. It is emptied on every level load and rebuilt in OnReady, so lookups
        /// made before OnReady find nothing.
        /// </summary>
        Dictionary<string, TileMapBehaviour> tileLookup = new Dictionary<string, TileMapBehaviour>();


        LevelManager levelManager;
        ProgressManager progressManager;
        CameraManager cameraManager;
        ViewController viewController;
        TileManager tileManager;

        public event Action Ready;
        public event Action TelegraphedNewZone;
        public event Action<Tile> TelegraphedDifficultTile; 
        public event Action TelegraphedPaywall;
        public event Action EndGameTriggered;

        private bool ready;
        /// <summary>
        /// Set by HandleNextLevel before returning to the overworld, and cleared after OnReady uses
        /// it.
        /// </summary>
        private ProgressManager.NextLevelType? cachedNextLevelTarget;
        /// <summary>
        /// Set when PlayProgress frames two sections at once, so that the coroutine ends by
        /// returning the camera to the current section.
        /// </summary>
        private bool needsReframe;

        struct PendingTile
        {
            public TileMapGraphic tile;
            public PendingProgressTracker.PendingFeedbackItem data;
        }

        void Awake()
        {
            levelManager = Main.GetManager<LevelManager>();
            progressManager = Main.GetManager<ProgressManager>();
            tileManager = Main.GetManager<TileManager>();
            viewController = Main.GetView<ViewController>();
            cameraManager = Main.GetManager<CameraManager>();
            // Subscribed in Awake so that level loads and mode changes are seen from the start.
            levelManager.LevelLoaded += OnLevelLoaded;
            viewController.mode.Bind(OnViewModeChanged);

        }

        private void OnLevelPreload()
        {
            ready = false;
        }

        void OnLevelLoaded()
        {
            tileLookup.Clear();
            if (!levelManager.IsCurrentLevelOverworld)
            {
                return;
            }

            if (!viewController.IsInOverworldMode)
            {
                return;
            }

            if (!progressManager.Initialized)
            {
                // OnReady is deferred until the progress manager reports Ready; that handler
                // removes itself when it runs.
                progressManager.Ready += OnProgressManagerInitialized;
                return;
            }

            OnReady();
        }

        void OnViewModeChanged(ViewController.Modes mode)
        {
            // Entering Edit or Intro flushes pending progress without animating it.
            if (mode == ViewController.Modes.Edit ||
                mode == ViewController.Modes.Intro)
            {
                progressManager.FlushPendingProgress();
                return;
            }

            if (mode != ViewController.Modes.Overworld)
            {
                return;
            }

            if (!levelManager.IsCurrentLevelOverworld)
            {
                return;
            }

            if (!progressManager.Initialized)
            {
                progressManager.Ready += OnProgressManagerInitialized;
                return;
            }

            OnReady();
        } 

        void OnProgressManagerInitialized()
        {
            // Unsubscribes first so that one Ready triggers this only once. The level and mode are
            // checked again because they may have changed while waiting.
            progressManager.Ready -= OnProgressManagerInitialized;
            if (!levelManager.IsCurrentLevelOverworld)
            {
                return;
            }

            if (!viewController.IsInOverworldMode)
            {
                return;
            }
            
            OnReady();
        }

        /// <summary>
        /// Order matters: the tile lookup must exist before Ready listeners or
        /// TelegraphUserProgress use it.
        /// </summary>
        void OnReady()
        {
            ready = true;
            currentGraphIndex.Value = progressManager.CurrentGraphIndex;
            RebuildTileLookup();
            Ready?.Invoke();

            if (!RevenueCat.instance.hasTheThing.Value)
            {
                // Unbinding first keeps a single binding when OnReady runs several times before
                // hasTheThing turns true.
                RevenueCat.instance.hasTheThing.Unbind(OnThingAcqquired);
                RevenueCat.instance.hasTheThing.Bind(OnThingAcqquired);
            }

            Debug.Log($"Telegraphing: {cachedNextLevelTarget}");
            if (cachedNextLevelTarget == null)
            {
                TelegraphUserProgress();
                return;
            }

            // Every listed type and the default telegraph progress the same way; the default also
            // logs an error.
            switch (cachedNextLevelTarget)
            {
                case ProgressManager.NextLevelType.Empty:
                case ProgressManager.NextLevelType.Meta:
                case ProgressManager.NextLevelType.LvlDifficult:
                case ProgressManager.NextLevelType.LvlBranch:
                case ProgressManager.NextLevelType.MetaBranch:
                    TelegraphUserProgress();
                    break;
                default:
                    TelegraphUserProgress();
                    Debug.LogError($"No case for {cachedNextLevelTarget} found");
                    break;
            }

            cachedNextLevelTarget = null;
        }
        
        /// <summary>
        /// Reloads the level when hasTheThing becomes true while the overworld level is shown in
        /// overworld mode; a false value does nothing.
        /// </summary>
        void OnThingAcqquired(bool hasThing)
        {
            if (!hasThing)
            {
                return;
            }
            
            if (!viewController.IsInOverworldMode) return;
            if (!levelManager.IsCurrentLevelOverworld) return;
            levelManager.ReloadLevel();
        }

        /// <summary>
        /// HandleNextLevel runs only when NextLevel returns false; when it returns true, nothing
        /// further happens here.
        /// </summary>
        public void TryToGoToNextLevel()
        {
            ProgressManager.NextLevelResult result;
            var noNext = !levelManager.NextLevel(out result);
            if (noNext)
            {
                HandleNextLevel(result);
            }
        }

        /// <summary>
        /// An Empty result while already on the overworld opens the credits instead. Any other
        /// result, including Empty from a normal level, is cached, and the view goes to the
        /// overworld, where OnReady telegraphs the progress.
        /// </summary>
        public void HandleNextLevel(ProgressManager.NextLevelResult nextLevelResult)
        {
            if (nextLevelResult.type == ProgressManager.NextLevelType.Empty)
            {
                if (levelManager.IsCurrentLevelOverworld)
                {
                    viewController.OpenCredits(true);
                    return;
                }
            }

            cachedNextLevelTarget = nextLevelResult.type;
            viewController.GoToOverworld();
        }

        /// <summary>
        /// Pending entries whose md5 has no map tile are skipped, but the flush is called for the
        /// whole set regardless. The snapshot is taken before the flush so that pendingTiles keeps
        /// the data it needs.
        /// </summary>
        public void TelegraphUserProgress()
        {
            var pendingProgress = progressManager.GetPendingProgress();
            pendingTiles.Clear();
            for (int i = 0; i < pendingProgress.Count; i++)
            {
                if (!tileLookup.TryGetValue(pendingProgress[i].md5, out TileMapBehaviour tile))
                {
                    continue;
                }
                
                TileMapGraphic tileGraphic = tile.Tile.Instance.Transform.gameObject.GetComponentInChildren<TileMapGraphic>();
                pendingTiles.Add(new PendingTile()
                {
                    tile = tileGraphic,
                    data = pendingProgress[i]
                });
            }
            
            progressManager.FlushPendingProgress();
            StartCoroutine(PlayProgress());
        }

        /// <summary>
        /// Makes two passes over pendingTiles. First every tile with a graphic is put into its
        /// pre-animation state; then, after half of duration, each tile is pinged in list order.
        /// </summary>
        IEnumerator PlayProgress()
        {

            for (int i = 0; i < pendingTiles.Count; i++)
            {
                var item = pendingTiles[i];
                if (item.tile != null)
                {
                    // Available and Paywall share the same preparation; Special needs none.
                    switch (item.data.kind)
                    {
                        case PendingProgressTracker.PendingFeedbackType.Available:
                        case PendingProgressTracker.PendingFeedbackType.Paywall:
                            item.tile.PrepareForAvailalbeAnimation();
                            break;
                        case PendingProgressTracker.PendingFeedbackType.Complete:
                            item.tile.PrepareForCompletedAnimation();
                            break;
                        case PendingProgressTracker.PendingFeedbackType.Special:
                            break;
                        default:
                            Debug.LogError($"Unknown case for {item.data.kind}");
                            break;
                    }
                }
            }

            yield return new WaitForSeconds(duration * 0.5f);
            
            for (int i = 0; i < pendingTiles.Count; i++)
            {
                var item = pendingTiles[i];
                
                // When the graph index rises from the previous entry, the camera frames both
                // sections between pauses. For example, with duration 1 and graph indices 0, 0 and
                // 1, the third entry waits 0.5 s, frames graphs 0 and 1, waits 1 s and then pings.
                // A falling index does not reframe.
                if (i > 0 && item.data.graphIndex > pendingTiles[i - 1].data.graphIndex)
                {
                    yield return new WaitForSeconds(duration * 0.5f);
                    
                    needsReframe = true;
                    FrameMultiSection(pendingTiles[i-1].data.graphIndex, item.data.graphIndex);

                    yield return new WaitForSeconds(duration);
                }

                if (item.tile != null)
                {
                    switch (item.data.kind)
                    {
                        case PendingProgressTracker.PendingFeedbackType.Available:
                            item.tile.PingAvailable();
                            var mapBehaviour = item.tile.TileBehaviour as TileMapBehaviour;
                            // The cast assumes every pinged tile's behaviour is a
                            // TileMapBehaviour.
                            if (mapBehaviour.isDifficult.Value)
                            {
                                TelegraphedDifficultTile?.Invoke(item.tile.TileBehaviour.Tile);
                            }
                            break;
                        case PendingProgressTracker.PendingFeedbackType.Complete:
                            item.tile.PingCompleted();
                            break;
                        case PendingProgressTracker.PendingFeedbackType.Special:
                            item.tile.PingSpecial();
                            break;
                        case PendingProgressTracker.PendingFeedbackType.Paywall:
                            item.tile.PingPaywall();
                            break;
                        default:
                            Debug.LogError($"Unexpected case for {item.data.kind} found");
                            break;
                    }

                    // If the next item is on a different depth level
                    if (i + 1 < pendingTiles.Count && item.data.depth != pendingTiles[i + 1].data.depth)
                    {
                        // Pauses for a full duration between depth levels, and only after an entry
                        // that had a graphic.
                        yield return new WaitForSeconds(duration);
                    }
                }
            }

            // After a multi-section frame, waits twice duration, returns to the current section,
            // waits once more and then raises TelegraphedNewZone.
            if (needsReframe)
            {
                yield return new WaitForSeconds(duration * 2);
                FrameSection(currentGraphIndex.Value);
                yield return new WaitForSeconds(duration);
                TelegraphedNewZone?.Invoke();
            }

            pendingTiles.Clear();
        }

        /// <summary>
        /// Only Map tiles are indexed; Dictionary.Add throws ArgumentException if two map tiles
        /// share a levelMd5.
        /// </summary>
        void RebuildTileLookup()
        {
            tileLookup.Clear();
            for (int i = 0; i < tileManager.Tiles.Count; i++)
            {
                var tile = tileManager.Tiles[i];
                if (tile.Kind != Tile.Types.Map){continue;}
                TileMapBehaviour tileBehaviour = tile.Behaviour as TileMapBehaviour;
                tileLookup.Add(tileBehaviour.levelMd5, tileBehaviour);                
            }
        }

        public bool IsReady => ready;

        public void FrameSection(int graphIndex)
        {
            // Out-of-range indices are pulled to the nearest graph; for example, with 3 graphs an
            // index of 5 frames graph 2. Framing a single section clears needsReframe.
            currentGraphIndex.Value = Mathf.Clamp(graphIndex, 0, progressManager.GraphCount - 1);
            needsReframe = false;
            var targetGroup = GetCurrentCamTargetGroup();
            cameraManager.FrameItems(false, targetGroup);
        }

        /// <summary>
        /// Reuses the shared cameraTargetGroup, replacing whatever GetCurrentCamTargetGroup
        /// returned earlier.
        /// </summary>
        public void FrameMultiSection(int indexA, int indexB)
        {
            cameraTargetGroup.Clear();
            AppendGraphToCameraTarget(indexA);
            AppendGraphToCameraTarget(indexB);
            cameraManager.FrameItems(false, cameraTargetGroup);
        }

        /// <summary>
        /// Returns the shared group itself, so a later FrameMultiSection or FrameSection call
        /// changes what the caller holds.
        /// </summary>
        public CameraTargetGroup GetCurrentCamTargetGroup()
        {
            cameraTargetGroup.Clear();
            AppendGraphToCameraTarget(currentGraphIndex.Value);
            return cameraTargetGroup;
        }

        /// <summary>
        /// Adds each tile of the graph that appears in tileLookup, with weight 1 and the radius
        /// from its CameraTargetGroupMember. An out-of-range index is logged and adds nothing.
        /// </summary>
        void AppendGraphToCameraTarget(int graphIndex)
        {
            if (graphIndex < 0 || graphIndex >= progressManager.GraphCount)
            {
                Debug.LogError($"Have a graph index {graphIndex}, which is out of range, can't frame items");
                return;
            }

            var graph = progressManager.GetGraph(graphIndex);

            for (int i = 0; i < graph.items.Count; i++)
            {
                var item = graph.items[i];
                TileMapBehaviour tile = null;
                if (tileLookup.TryGetValue(item.md5, out tile))
                {
                    float radius = tile.Tile.Instance.Transform.GetComponent<CameraTargetGroupMember>().radius;
                    cameraTargetGroup.AddMember(tile.Tile.Instance.Transform, 1, radius);
                }
            }
        }
            

        public void EndGameAnimStarted()
        {
            isInEndGameAnim.Value = true;
        }

        /// <summary>
        /// Clears the animation flag, then records the end game as seen, raises EndGameTriggered
        /// and opens the end-game view.
        /// </summary>
        public void EndGameAnimComplete()
        {
            isInEndGameAnim.Value = false;
            progressManager.SetHasSeenEndGame();
            EndGameTriggered?.Invoke();
            viewController.OpenEndGame();
        }
        
        public void PaywallActivated()
        {
            TelegraphedPaywall?.Invoke();
        }

        /// <summary>
        /// Level selection is ignored while the end-game animation runs.
        /// </summary>
        public void LoadLevel(LevelHeader level)
        {
            if (isInEndGameAnim)
            {
                return;
            }
            viewController.LoadLevelFromOverworld(level);
        }
    }
