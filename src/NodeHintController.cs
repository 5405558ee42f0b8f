/*
 * Shows in-game tooltip hints, one per kind of node or tile in the loaded level. During a tutorial
 * it shows hints only for kinds the current user hasn't seen yet; ToggleAllHints shows hints for
 * every hintable kind on demand. A level load gathers unseen actors from NodeManager and
 * TileManager into candidateActors. FilterTooltips reduces them to one actor per Kind, and
 * SpawnTooltips replaces any shown tooltips with pooled ones attached to those actors. When a
 * level is completed successfully, the collected kinds are marked as seen in the user's progress
 * and the list is cleared. ToggleAllHints refills the same list.
 */
using System;
using System.Collections.Generic;
using Cadence.Tiles;
using DG.Tweening;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;

public class NodeHintController : MonoBehaviour
{
    public NodeDefinitionCollection nodeDatabase;
    public TileDefinitionCollection tileDatabase;

    public GameObject tooltipInGamePrefab;

    /// <summary>
    /// Localized hints shorter than this many characters have their line breaks replaced with
    /// spaces in SpawnTooltip.
    /// </summary>
    public float textMinCharsForMultiLine;
    
    private NodeManager nodeManager;
    private TileManager tileManager;
    private TrackManager trackManager;
    private LevelManager levelManager;
    private UserManager userManager;
    private TutorialController tutorialController;
    
    /// <summary>
    /// Actors collected by the last level load or toggle. RecordSolvedHints reads this list to
    /// decide which kinds become seen.
    /// </summary>
    private List<IActor> candidateActors;
    /// <summary>
    /// Scratch list reused by FilterTooltips. It holds at most one actor per Kind.
    /// </summary>
    private List<IActor> filteredActors;
    /// <summary>
    /// Models of the tooltips currently shown. An entry is removed when its tooltip is disabled or
    /// when ClearAll runs.
    /// </summary>
    private List<TooltipPModel> spawnedTooltips;

    /// <summary>
    /// Holds the same dictionary object as the user's progress.seenHints, so writes here change the
    /// progress data directly. It is null when there is no user or no progress.
    /// </summary>
    private Dictionary<Kind, bool> hasSeenLookup;
    /// <summary>
    /// Callback taken from the user's progress. It is invoked after changes to the seen-hints data.
    /// </summary>
    private Action invalidator;

    private void Awake()
    {
        nodeManager = Main.GetManager<NodeManager>();
        tileManager = Main.GetManager<TileManager>();
        trackManager = Main.GetManager<TrackManager>();
        levelManager = Main.GetManager<LevelManager>();
        userManager = Main.GetManager<UserManager>();
        tutorialController = Main.GetView<TutorialController>();
        spawnedTooltips = new List<TooltipPModel>();
        candidateActors = new List<IActor>();
        filteredActors = new List<IActor>();
    }

    private void Start()
    {
        levelManager.LevelLoaded += OnLevelHasLoaded;
        levelManager.LevelCompleted += RecordSolvedHints;
        userManager.currentUser.Bind(OnUserChanged);
    }

    private void OnUserChanged(UserData user)
    {
        // Without a user or progress, both fields are cleared. Level loads, completions and resets
        // then do nothing until a user with progress is set.
        if (user != null && user.progress != null)
        {
            invalidator = user.progress.GetInvalidator();
            hasSeenLookup = user.progress.seenHints;
            return;
        }
        hasSeenLookup = null;
        invalidator = null;
    }

    private void OnLevelHasLoaded()
    {
        // Automatic hints appear only while a tutorial is running and a seen-hints lookup exists.
        if (!tutorialController.TutorialActive)
        {
            return;
        }

        if (hasSeenLookup == null)
        {
            return;
        }
        
        candidateActors.Clear();
        
        var nodes = nodeManager.Nodes;
        for (int i = 0; i < nodes.Count; i++)
        {
            var current = nodes[i];
            // NodeType is cast to Kind to index the lookup. A node is a candidate only while its
            // kind is marked unseen.
            if (!hasSeenLookup[((Kind)current.NodeType)])
            {
                candidateActors.Add(current);
            }
        }

        var tiles = tileManager.Tiles;
        for (int i = 0; i < tiles.Count; i++)
        {
            var current = tiles[i];
            if (!hasSeenLookup[current.kind])
            {
                candidateActors.Add(current);
            }
        }

        FilterAndSpawnTooltips(candidateActors);
    }
    
    public void RecordSolvedHints(bool success)
    {
        if (!success)
        {
            return;
        }
        
        if (hasSeenLookup == null)
        {
            return;
        }
        
        // Only a successful completion marks each collected kind as seen. A failed completion
        // leaves candidateActors untouched, so the hints can still be recorded later.
        for (int i = 0; i < candidateActors.Count; i++)
        {
            var kind = candidateActors[i].Kind;
            hasSeenLookup[kind] = true;
            invalidator?.Invoke();
        }
        candidateActors.Clear();
    }

    /// <summary>
    /// Collects every node and tile whose kind isn't in ignoreList, whatever its seen state, then
    /// acts as a toggle. If the number of tooltips shown equals the number of distinct kinds, all
    /// tooltips are cleared; otherwise the full set is respawned. Example: with 4 hintable kinds
    /// and 4 tooltips shown, the call clears them. With only 1 still shown because the others were
    /// dismissed, all 4 appear again.
    /// </summary>
    public void ToggleAllHints()
    {
        candidateActors.Clear();
        var nodes = nodeManager.Nodes;
        for (int i = 0; i < nodes.Count; i++)
        {
            var current = nodes[i];
            if (!ignoreList.Contains((Kind)current.NodeType))
            {
                candidateActors.Add(current);
            }
        }

        var tiles = tileManager.Tiles;
        for (int i = 0; i < tiles.Count; i++)
        {
            var current = tiles[i];
            if (!ignoreList.Contains((Kind)current.TileType))
            {
                candidateActors.Add(current);
            }
        }

        FilterTooltips(candidateActors, filteredActors);

        if (filteredActors.Count == spawnedTooltips.Count)
        {
            ClearAll();
        }
        else
        {
            SpawnTooltips(filteredActors);
        }
    }

    private void FilterAndSpawnTooltips(List<IActor> actors)
    {
        FilterTooltips(actors, filteredActors);
        SpawnTooltips(filteredActors);
    }

    /// <summary>
    /// Keeps one actor per Kind, in order of first appearance. A later actor of the same Kind
    /// replaces the kept one when Compare finds its x+z position larger. Example: two actors of one
    /// kind with x+z sums of 3 and 5 leave only the one at 5. With equal sums, the first one stays.
    /// </summary>
    private void FilterTooltips(List<IActor> candidates, List<IActor> filtered)
    {
        filtered.Clear();
        
        for (int i = 0; i < candidates.Count; i++)
        {
            var current = candidates[i];
            var requiresAdding = true;
            for (int j = 0; j < filtered.Count; j++)
            {
                if (current.Kind == filtered[j].Kind)
                {
                    requiresAdding = false;
                    if (Compare(current, filtered[j]))
                    {
                         filtered[j] = current;
                    }
                }
            }
            
            if (requiresAdding)
            {
                filtered.Add(current);
            }
        }
    }

    private void SpawnTooltips(List<IActor> actors)
    {
        // Shown tooltips are removed first, so repeated calls don't stack duplicates.
        ClearAll();

        for (int i = 0; i < actors.Count; i++)
        {
            SpawnTooltip(actors[i]);
        }
    }

    /// <summary>
    /// True when item's cell lies further along the x+z diagonal than the cell of to.
    /// </summary>
    private bool Compare(IActor item, IActor to)
    {
        if ((item.Cell.WorldPosition.x + item.Cell.WorldPosition.z) > (to.Cell.WorldPosition.x + to.Cell.WorldPosition.z))
        {
            return true;
        }

        return false;
    }

    private void ClearAll()
    {
        // Walks backwards because entries are removed inside the loop. Unbinding before disabling
        // means OnTooltipEnabledChanged doesn't also react to these tooltips.
        for (int i = spawnedTooltips.Count - 1; i >= 0; i--)
        {
            var potential = spawnedTooltips[i];
            spawnedTooltips.Remove(potential);
            potential.tooltipEnabled.Unbind(OnTooltipEnabledChanged);
            potential.SetTooltipEnabled(false);
        }
    }

    private void SpawnTooltip(IActor actor)
    {
        var localized = string.Empty;
        Vector3 extraOffsetY = Vector3.zero;
        
        // Get the definition
        if (actor.Kind.genus == Genus.Node)
        {
            var nodeType = (Node.Types)actor.Kind.species;
            var nodeDefinition = nodeDatabase.GetDefinition(nodeType);
            // A definition whose kind doesn't match the requested type is treated as missing, and
            // no tooltip is spawned.
            if (nodeType != nodeDefinition.kind)
            {
                return;
            }
            localized = nodeDefinition.tooltipHint;
        }

        if (actor.Kind.genus == Genus.Tile)
        {
            var tileType = (Tile.Types)actor.Kind.species;
            var tileDefinition = tileDatabase.GetDefinition(tileType);
            if (tileType != tileDefinition.type)
            {
                return;
            }
            localized = tileDefinition.tooltipHint;
            
            // Count tiles raise the tooltip by 0.5 for each start count above 2. A start count of
            // 4 adds 1.0 on y; a count of 2 or less adds nothing.
            if (tileType == Tile.Types.Count)
            {
                var countTile = actor.Hub.Behaviour as TileCountBehaviour;
                var startCount = countTile.StartCount.Value;
                if (startCount > 2)
                {
                    extraOffsetY.y = (startCount - 2) * 0.5f;
                }
            }

            // Kill-sequence tiles raise the tooltip by 0.75 for each start count above 1. A start
            // count of 3 adds 1.5.
            if (tileType == Tile.Types.KillSequence)
            {
                var sequenceTile = actor.Hub.Behaviour as TileKillSequenceBehaviour;
                var startCount = sequenceTile.StartCount.Value;
                extraOffsetY.y = (startCount - 1) * 0.75f;
            }
        }

        // The tooltip comes from the pool and is parented under the dynamic root. The recycler and
        // the anchor are both given the actor, and the anchor also gets the extra y offset.
        var newTooltipGo = PoolManager.SpawnObject(tooltipInGamePrefab);
        newTooltipGo.transform.SetParent(Main.instance.DynamicRoot.transform);
        newTooltipGo.GetComponentInChildren<TooltipRecycler>(true).Actor = actor;
        newTooltipGo.GetComponent<TooltipActorAnchor>().SetActor(actor, extraOffsetY);
        var model = newTooltipGo.GetComponent<TooltipPModel>();
        var trans = LocalizationManager.GetTermTranslation(localized);
        // Example: with a threshold of 40, a 30-character translation becomes one line, while a
        // 60-character one keeps its line breaks.
        if (trans.Length < textMinCharsForMultiLine)
        {
            trans = trans.Replace('\n', ' ');
        }
        model.SetHardcodedText(trans);
        model.SetVisible(true);
        model.SetTooltipEnabled(true);
        spawnedTooltips.Add(model);
        // Bound after the tooltip is added, so disabling it later drops it from spawnedTooltips.
        model.tooltipEnabled.Bind(OnTooltipEnabledChanged);
    }

    private void OnTooltipEnabledChanged(bool isEnabled)
    {
        // The callback doesn't say which tooltip changed, so every tooltip whose enabled flag is
        // now false is dropped and unbound.
        if (!isEnabled)
        {
            for (int i = spawnedTooltips.Count - 1; i >= 0; i--)
            {
                var potential = spawnedTooltips[i];
                if (!potential.tooltipEnabled.Value)
                {
                    spawnedTooltips.Remove(potential);
                    potential.tooltipEnabled.Unbind(OnTooltipEnabledChanged);
                }
            }
        }
    }

    private void InitHasSeenLookup()
    {
        if (hasSeenLookup == null)
        {
            return;
        }

        // Resets the user's own dictionary in place, so the progress data gets the defaults, then
        // signals the change.
        GetDefaultSeenHints(hasSeenLookup);
        invalidator?.Invoke();
    }

    public void ResetSeenHints()
    {
        InitHasSeenLookup();
    }

    /// <summary>
    /// Kinds that never get hints. ToggleAllHints excludes them, and default seen hints start them
    /// as already seen.
    /// </summary>
    private static List<Kind> ignoreList = new List<Kind>
    {
        (Kind)Node.Types.Relay,
        (Kind)Node.Types.Direction,
        (Kind)Tile.Types.Blank,
        (Kind)Tile.Types.Relay,
        (Kind)Tile.Types.Out,
        (Kind)Tile.Types.Sync
    };
    
    /// <summary>
    /// Clears the dictionary, sets every node and tile enum value to unseen, then marks the ignored
    /// kinds as seen. Clearing first drops any key not rebuilt here.
    /// </summary>
    public static void GetDefaultSeenHints(Dictionary<Kind, bool> seenHints)
    {
        seenHints.Clear();
        
        var values = Enum.GetValues(typeof(Node.Types));
        for (int i = 0; i < values.Length; i++)
        {
            var key = (Node.Types)values.GetValue(i);
            seenHints[(Kind)key] = false;
        }
            
        values = Enum.GetValues(typeof(Tile.Types));
        for (int i = 0; i < values.Length; i++)
        {
            var key = (Tile.Types)values.GetValue(i);
            seenHints[(Kind)key] = false;
        }

        for (int i = 0; i < ignoreList.Count; i++)
        {
            var current = ignoreList[i];
            seenHints[current] = true;
        }
    }
}
