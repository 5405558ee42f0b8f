/*
 * Tracks, for every node, tile and edge type, whether the loaded level has that kind enabled and
 * whether it should be visible in the current view mode. Awake gathers all kinds and subscribes to
 * level loads and view mode changes. Each level load resets the enabled flags from the level's
 * KindsList, moves the KindsChanged subscription to the new level, reapplies visibility and raises
 * KindOnLevelReady. Per-kind stores are created lazily and cached, so every caller of the getters
 * shares one store per kind.
 */
using UnityEngine;
using System.Collections.Generic;
using MonsterLove.Data;
using System;

public class KindsPModel : MonoBehaviour
{
    public event System.Action KindOnLevelReady;

    public PropertyStore<bool> hasAnyKinds = new PropertyStore<bool>(false);

    private LevelManager levelManager;
    private ViewController viewController;
    private LevelMetaData currentLevel;

    private List<Kind> allKinds = new List<Kind>();
    /// <summary>
    /// Keyed with KindsComparer, which decides when two Kind values count as the same entry.
    /// </summary>
    private Dictionary<Kind, PropertyStore<bool>> kindsEnabled = new Dictionary<Kind, PropertyStore<bool>>(new KindsComparer());
    private Dictionary<Kind, PropertyStore<bool>> kindsVisible = new Dictionary<Kind, PropertyStore<bool>>(new KindsComparer());

    private void Awake()
    {
        levelManager = Main.GetManager<LevelManager>();
        levelManager.LevelLoaded += OnLevelLoaded;

        // Node, tile and edge enum values all go into one list of Kind. That list is the full set
        // the reset and visibility loops walk.
        var nodeTypes = EnumUtils.GetEnumList<Node.Types>();
        var tileTypes = EnumUtils.GetEnumList<Tile.Types>();
        var edgeTypes = EnumUtils.GetEnumList<Edge.Types>();

        for (int i = 0; i < nodeTypes.Count; i++)
        {
            allKinds.Add(nodeTypes[i]);
        }

        for (int i = 0; i < tileTypes.Count; i++)
        {
            allKinds.Add(tileTypes[i]);
        }

        for (int i = 0; i < edgeTypes.Count; i++)
        {
            allKinds.Add(edgeTypes[i]);
        }

        viewController = Main.GetView<ViewController>();
        viewController.mode.Bind(OnViewModeChanaged);
    }

    public PropertyStore<bool> GetKindEnabledProp(Kind kind)
    {
        PropertyStore<bool> store;

        // Created on first request with a default of false and then cached. Repeated calls for one
        // kind return the same store, so bindings made on it stay live.
        if (!kindsEnabled.TryGetValue(kind, out store))
        {
            store = new PropertyStore<bool>(false);
            kindsEnabled.Add(kind, store);
        }

        return store;

    }

    public PropertyStore<bool> GetKindVisibleProp(Kind kind)
    {
        PropertyStore<bool> store;

        if (!kindsVisible.TryGetValue(kind, out store))
        {
            store = new PropertyStore<bool>(false);
            kindsVisible.Add(kind, store);
        }

        return store;
    }


    /// <summary>
    /// Flips the kind's membership in the current level, which must already be loaded. hasAnyKinds
    /// then reflects whether the level lists at least one kind.
    /// </summary>
    public void ToggleKindEnabled(Kind kind)
    {
        var level = levelManager.CurrentLevel;

        if (level.HasKind(kind))
        {
            level.RemoveKind(kind);
        }
        else
        {
            level.AddKind(kind);
        }

        hasAnyKinds.Value = (level.KindsList.Count > 0);
    }

    private void OnViewModeChanaged(ViewController.Modes viewMode)
    {
        switch (viewMode)
        {
            // Play shows only the kinds the loaded level contains. Before any level is loaded,
            // currentLevel is null and every kind is hidden.
            case ViewController.Modes.Play:

                for (int i = 0; i < allKinds.Count; i++)
                {
                    var kind = allKinds[i];

                    if ((currentLevel != null) && currentLevel.HasKind(kind))
                    {
                        GetKindVisibleProp(kind).Value = true;
                    }
                    else
                    {
                        GetKindVisibleProp(kind).Value = false;
                    }
                }
                break;

            case ViewController.Modes.Edit:

                // show all kinds in edit mode
                for (int i = 0; i < allKinds.Count; i++)
                {
                    var kind = allKinds[i];
                    GetKindVisibleProp(kind).Value = true;
                }
                break;

            // Other modes leave visibility unchanged.
            default:
                break;
        }
    }

    private void OnLevelLoaded()
    {
        // default status of all kinds
        for (int i = 0; i < allKinds.Count; i++)
        {
            // Clear every flag first so kinds from the previous level do not stay enabled.
            GetKindEnabledProp(allKinds[i]).Value = false;
        }

        if (currentLevel != null)
        {
            // Detach from the old level so its later kind changes no longer reach this model.
            currentLevel.KindsChanged -= OnKindsEnabledChanged;
        }

        currentLevel = levelManager.CurrentLevel;
        currentLevel.KindsChanged += OnKindsEnabledChanged;

        var kindsList = currentLevel.KindsList;

        for (int i = 0; i < kindsList.Count; i++)
        {
            var kind = kindsList[i];
            // current level enabled kinds
            GetKindEnabledProp(kind).Value = true;
        }

        // In Play mode, visibility depends on the new level, so it is recomputed with the current
        // view mode.
        OnViewModeChanaged(viewController.mode.Value);

        KindOnLevelReady.Dispatch();
    }

    private void OnKindsEnabledChanged(Kind kind, bool isEnabled)
    {
        // Edits to a level's kinds update the enabled flags only while in Edit mode.
        if (viewController.mode.Value != ViewController.Modes.Edit) return;

        GetKindEnabledProp(kind).Value = isEnabled;
    }
}
