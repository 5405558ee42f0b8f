/*
 * Draws one overworld map tile and handles taps on it, driven by the TileMapBehaviour of the tile
 * it is attached to. OnAttach binds handlers to the behaviour's property stores, and changes to
 * lock, availability, completion or special call Redraw. Redraw picks a resting state of a
 * StateMachine whose Enter methods switch the locked, available, paywalled, solved and special
 * objects on or off. The Ping methods run animated variants that play a TweenInstance and then
 * move to the matching resting state. Lines for the hub's outgoing map edges are pooled, rebuilt
 * on every hub change and drawn in by a tween after completion. OnRemove reverses OnAttach.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MonsterLove;
using MonsterLove.StateMachine;
using Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TileMapGraphic : MonoBehaviour, ITileGraphic, IPointerDownHandler
{
    public TextMeshProUGUI textSolved;
    public TextMeshProUGUI textUnsolved;
    public Image invalidImage;
    public GameObject locked;
    public GameObject available;
    public GameObject solved;
    public GameObject paywalled;
    public Image solvedBgImage;
    public GameObject linePrefab;
    public GameObject linePrefabLocked;
    public GameObject linePrefabMeta;
    public GameObject star;
    public GameObject special;
    public GameObject specialRing;
    public Cadence.Tiles.TileMapGraphic.TileMapGraphicSpecial specialItem;
    public AudioManager.SfxKeys sfxOnClick;
    public TextMeshPro textLabel;

    public TweenInstance tweenAvail;
    public TweenInstance tweenPaywall;
    public TweenInstance tweenSolved;
    public TweenInstance tweenDrawLines;
    public TweenInstance tweenSpecial;

    LevelManager levelManager;
    AudioManager audioManager;
    ViewController viewController;
    OverworldController overworldController;
    ProgressManager progressManager;
    TileMapBehaviour behaviour;
    Tile tile;

    /// <summary>
    /// The 90 degree turn about X lays each line flat on the map, and the 0.01 lift keeps it just
    /// above the ground; SpawnLine writes world x and z into the line's x and y to match.
    /// </summary>
    Quaternion lineRotation = Quaternion.Euler(90f, 0, 0);
    Vector3 linePosition = new Vector3(0, 0.01f, 0);
    List<LineInstance> lineInstances = new List<LineInstance>();
    List<LineInstance> lineInstancesLocked = new List<LineInstance>();
    /// <summary>
    /// Makes the solved tween start the line-drawing tween once per CompletedAnim run; it is reset
    /// when CompletedAnim is entered.
    /// </summary>
    bool linesPinged;

    /// <summary>
    /// Keeps the full start and end of a line so the animations can collapse line.End to posA and
    /// grow it back to posB.
    /// </summary>
    struct LineInstance
    {
        public GameObject go;
        public Line line;
        public Vector3 posA;
        public Vector3 posB;
    }

    /// <summary>
    /// The states without Anim are resting looks chosen by Redraw. The Anim states have coroutine
    /// Enter methods that play a tween and then change to a resting state. Nil is entered on
    /// removal and makes the Ping methods do nothing.
    /// </summary>
    enum States
    {
        Nil,
        Locked,
        AvailableAnim,
        Available,
        PaywalledAnim,
        Paywalled,
        CompletedAnim,
        Completed,
        Special,
        SpecialAnim
    }

    StateMachine<States> fsm;

    private void Awake()
    {
        viewController = Main.GetView<ViewController>();
        overworldController = Main.GetView<OverworldController>();
        progressManager = Main.GetManager<ProgressManager>();
        audioManager = Main.GetManager<AudioManager>();
        // Passing this lets the state machine find the methods below named after each state, such
        // as Locked_Enter and CompletedAnim_Exit; the tile starts out looking locked.
        fsm = StateMachine<States>.Initialize(this, States.Locked);

        // The tween callbacks are added once for the component's lifetime and read behaviour,
        // which holds a tile only between OnAttach and OnRemove.
        InitTweens();
    }

    public void OnAttach(Tile tile)
    {
        this.tile = tile;
        // The tile's behaviour has to be a TileMapBehaviour; any other type throws
        // InvalidCastException here.
        behaviour = (TileMapBehaviour)tile.Behaviour;
        specialItem.OnAttach(behaviour);
        // Each Bind here has a matching Unbind in OnRemove; keep the two lists in step so that a
        // reused graphic does not react to the previous tile's stores.
        behaviour.id.Bind(OnIDChanged);
        behaviour.complete.Bind(OnCompleteChanged);
        behaviour.available.Bind(OnAvailableChanged);
        behaviour.locked.Bind(OnLockedChanged);
        behaviour.invalid.Bind(OnInvalidChanged);
        behaviour.isDifficult.Bind(OnDifficultyChanged);
        behaviour.localisationID.Bind(OnLocIDChanged);
        behaviour.special.Bind(OnSpecialChanged);
        tile.Hub.Changed += OnHubChanged;
    }

    public ITileBehaviour TileBehaviour { get { return behaviour; } }

    void OnHubChanged()
    {
        // Rebuilds from scratch: it releases all lines, then for each outgoing edge spawns a shown
        // line and a locked copy. Map edges use linePrefab, MapMeta edges use linePrefabMeta but
        // only in edit mode, and other edge types are skipped.
        ClearAllLines();

        List<Edge> connections = tile.Hub.DependenciesOut;
        for (int i = 0; i < connections.Count; ++i)
        {
            var edge = connections[i];

            if (edge.EdgeType != Edge.Types.Map && edge.EdgeType != Edge.Types.MapMeta)
                continue;

            var prefab = edge.EdgeType != Edge.Types.MapMeta ? linePrefab : linePrefabMeta;
            if (edge.EdgeType == Edge.Types.MapMeta && !viewController.IsInEditMode)
                continue;

            var instance = SpawnLine(prefab, edge);
            lineInstances.Add(instance);
            // In resting states that are not solved, the shown line is hidden until
            // Completed_Enter or CompletedAnim turns it on; the locked copy is left as spawned.
            if (fsm.State == States.Locked || fsm.State == States.Available || fsm.State == States.Paywalled)
                instance.go.SetActive(false);

            var instanceLocked = SpawnLine(linePrefabLocked, edge);
            lineInstancesLocked.Add(instanceLocked);
        }
    }

    LineInstance SpawnLine(GameObject prefab, Edge edge)
    {
        Line line = PoolManager.SpawnObject(prefab, linePosition, lineRotation).GetComponent<Line>();

        Vector3 start = edge.HubA.WorldPosition;
        Vector3 end = edge.HubB.WorldPosition;
        start = Vector3.MoveTowards(start, end, 1.25f);
        end = Vector3.MoveTowards(end, start, 1.25f);

        line.Start = new Vector3(start.x, start.z, 0);
        line.End = new Vector3(end.x, end.z, 0);

        return new LineInstance() { go = line.gameObject, line = line, posA = line.Start, posB = line.End };
    }

    public void OnRemove(Tile tile)
    {
        ClearAllLines();
        // Entering Nil stops the running tweens before behaviour is cleared, so their callbacks do
        // not read a null behaviour.
        fsm.ChangeState(States.Nil);

        behaviour.id.Unbind(OnIDChanged);
        behaviour.complete.Unbind(OnCompleteChanged);
        behaviour.available.Unbind(OnAvailableChanged);
        behaviour.locked.Unbind(OnLockedChanged);
        behaviour.invalid.Unbind(OnInvalidChanged);
        behaviour.isDifficult.Unbind(OnDifficultyChanged);
        behaviour.localisationID.Unbind(OnLocIDChanged);
        behaviour.special.Unbind(OnSpecialChanged);
        specialItem.OnRemove();
        behaviour = null;
        tile.Hub.Changed -= OnHubChanged;
        this.tile = null;
    }

    public void OnClicked()
    {
        // Handled like a tap; OnPointerDown never reads its event data, so null is accepted.
        OnPointerDown(null);
    }

    public void OnRub()
    {

    }

    void OnIDChanged(int id)
    {
        textSolved.text = id.ToString();
        textUnsolved.text = textSolved.text;
    }

    void OnLocIDChanged(string locID)
    {
        if (string.IsNullOrEmpty(locID))
        {
            textLabel.gameObject.SetActive(false);
            return;
        }
        textLabel.gameObject.SetActive(true);
        textLabel.GetComponent<I2.Loc.Localize>().SetTerm(locID);
    }

    void OnLockedChanged(bool isLocked)
    {
        Redraw();
        specialItem.OnLockedChanged(isLocked);
    }

    void OnAvailableChanged(bool isAvailable)
    {
        Redraw();
    }

    void OnDifficultyChanged(bool isShown)
    {
        star.SetActive(isShown);
    }

    void OnCompleteChanged(bool isComplete)
    {
        Redraw();
    }

    void OnSpecialChanged(bool isSpecial)
    {
        Redraw();
    }

    void OnInvalidChanged(bool isInvalid)
    {
        invalidImage.gameObject.SetActive(isInvalid);
    }

    /// <summary>
    /// Priority is special, then locked, then complete, then paywalled, then available; if none
    /// holds, the state is left unchanged. A complete tile that is also paywalled shows Completed.
    /// Paywalled has no binding of its own, so a paywall change shows only when another bound
    /// store, such as available, calls Redraw.
    /// </summary>
    void Redraw()
    {
        if (behaviour.special.Value)
        {
            fsm.ChangeState(States.Special);
            return;
        }
        if (behaviour.locked.Value)
        {
            fsm.ChangeState(States.Locked);
            return;
        }

        else if (behaviour.complete.Value)
        {
            fsm.ChangeState(States.Completed);
            return;
        }
        
        else if (behaviour.paywalled.Value)
        {
            fsm.ChangeState(States.Paywalled);
            return;
        }

        else if (behaviour.available.Value)
        {

            fsm.ChangeState(States.Available);
            return;
        }
    }

    /// <summary>
    /// Each attribute names the public method that its inspector button calls.
    /// </summary>
    [InspectorButton("PingAvailable")]
    public bool _pingAvail;
    [InspectorButton("PingCompleted")]
    public bool _pingCompleted;
    [InspectorButton("PingPaywall")]
    public bool _pingPaywalled;
    [InspectorButton("PingDrawLines")]
    public bool _pingLines;

    [InspectorButton("PingSpecial")]
    public bool _pingSpecial;

    /// <summary>
    /// Tap routing: a special tile passes the tap to specialItem, a locked tile ignores it, and a
    /// paywalled tile plays an acknowledgement sound and opens the paywall. Any other tile plays
    /// its click sound and loads its level after a short delay.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (behaviour == null)
        {
            Debug.LogError("Something has gone wrong, no valid reference");
            return;
        }

        if (behaviour.special.Value)
        {
            specialItem.OnPointerDown();
            return;
        }
        
        if (behaviour.locked.Value)
        {
            return;
        }

        if (behaviour.paywalled.Value)
        {
            audioManager.PlaySFX(AudioManager.SfxKeys.Acknowledgement1);
            overworldController.PaywallActivated();
            return;
        }

        audioManager.PlaySFX(sfxOnClick);
        StartCoroutine(CompletePointerDown());
    }

    /// <summary>
    /// Loads the level three frames after the tap, reading behaviour at that point.
    /// </summary>
    IEnumerator CompletePointerDown()
    {
            yield return null;
            yield return null;
            yield return null;
            overworldController.LoadLevel(behaviour.level);
    }

    void ClearAllLines()
    {
        // Walks backward so RemoveAt does not shift entries not yet visited; objects go back to
        // the pool and are not destroyed.
        for (int i = lineInstances.Count - 1; i >= 0; --i)
        {
            PoolManager.ReleaseObject(lineInstances[i].go);
            lineInstances.RemoveAt(i);
        }
        for (int i = lineInstancesLocked.Count - 1; i >= 0; --i)
        {
            PoolManager.ReleaseObject(lineInstancesLocked[i].go);
            lineInstancesLocked.RemoveAt(i);
        }
    }

    public void PingAvailable()
    {
        // A removed graphic sits in Nil, so the Ping methods leave it still.
        if (fsm.State == States.Nil)
            return;
            
        fsm.ChangeState(States.AvailableAnim);
    }

    public void PingPaywall()
    {
        if (fsm.State == States.Nil)
            return;
            
        fsm.ChangeState(States.PaywalledAnim);
    }

    public void PingCompleted()
    {
        if (fsm.State == States.Nil)
            return;
            
        fsm.ChangeState(States.CompletedAnim);
    }

    public void PingSpecial()
    {
        if (fsm.State == States.Nil)
            return;
            
        fsm.ChangeState(States.Special);
    }
    
    /// <summary>
    /// Sets the starting look before an animation: Locked before PingAvailable, and Available
    /// before PingCompleted, so the tween begins from the previous look.
    /// </summary>
    public void PrepareForAvailalbeAnimation()
    {
        fsm.ChangeState(States.Locked);
    }

    public void PrepareForCompletedAnimation()
    {
        fsm.ChangeState(States.Available);
    }

    public void PingDrawLines()
    {
        // With no lines, neither the tween nor its sound plays.
        if (lineInstances.Count < 1)
            return;
            
        tweenDrawLines.Play();
    }

    void Nil_Enter()
    {
        tweenAvail.Stop(false);
        tweenSolved.Stop(false);
        tweenDrawLines.Stop(false);
    }

    void Locked_Enter()
    {
        locked.SetActive(true);
        available.SetActive(false);
        paywalled.SetActive(false);
        solved.SetActive(false);
        special.gameObject.SetActive(false);
        locked.transform.localScale = Vector3.one;
        for (int i = 0; i < lineInstances.Count; ++i)
            lineInstances[i].go.SetActive(false);
    }

    void Available_Enter()
    {
        locked.SetActive(false);
        available.SetActive(true);
        paywalled.SetActive(false);
        solved.SetActive(false);
        textUnsolved.gameObject.SetActive(true);
        special.gameObject.SetActive(false);
        available.transform.localScale = Vector3.one;
        for (int i = 0; i < lineInstances.Count; ++i)
            lineInstances[i].go.SetActive(false);
    }

    /// <summary>
    /// Shows the locked and available objects together. The tween shrinks locked away and grows
    /// available, and the coroutine then moves to Available.
    /// </summary>
    IEnumerator AvailableAnim_Enter()
    {
        Locked_Enter();
        available.SetActive(true);
        paywalled.SetActive(false);
        textUnsolved.gameObject.SetActive(true);
        special.gameObject.SetActive(false);

        tweenAvail.Play();

        // Polled once per frame until the tween stops running.
        while (tweenAvail.Running)
            yield return null;

        fsm.ChangeState(States.Available);
    }

    void Paywalled_Enter()
    {
        locked.SetActive(false);
        available.SetActive(false);
        paywalled.SetActive(true);
        solved.SetActive(false);
        for (int i = 0; i < lineInstances.Count; ++i)
            lineInstances[i].go.SetActive(false);
    }

    IEnumerator PaywalledAnim_Enter()
    {
        // Same pattern as AvailableAnim_Enter, with the paywalled object growing in place of
        // available and Paywalled as the final state.
        Locked_Enter();
        available.SetActive(false);
        paywalled.SetActive(true);
        solved.SetActive(false);
        special.gameObject.SetActive(false);

        tweenPaywall.Play();

        while (tweenPaywall.Running)
            yield return null;

        fsm.ChangeState(States.Paywalled);
    }

    void Completed_Enter()
    {
        locked.SetActive(false);
        available.SetActive(false);
        paywalled.SetActive(false);
        solved.SetActive(true);
        textUnsolved.gameObject.SetActive(false);
        textSolved.gameObject.SetActive(true);
        special.gameObject.SetActive(false);

        solvedBgImage.transform.localScale = Vector3.one;
        solved.transform.localScale = Vector3.one;
        // Both ends are reset because CompletedAnim and the line tween may have left line.End
        // short of posB.
        for (int i = 0; i < lineInstances.Count; ++i)
        {
            var instance = lineInstances[i];
            instance.go.SetActive(true);
            instance.line.Start = instance.posA;
            instance.line.End = instance.posB;
        }
    }

    /// <summary>
    /// Starts from the Available look with solved shown, and collapses every line to zero length at
    /// posA. The solved tween then grows the background and, past 0.8, starts the line tween; the
    /// coroutine waits until both tweens have stopped.
    /// </summary>
    IEnumerator CompletedAnim_Enter()
    {
        Available_Enter();
        solved.SetActive(true);
        textSolved.gameObject.SetActive(false);
        special.gameObject.SetActive(false);

        for (int i = 0; i < lineInstances.Count; ++i)
        {
            var instance = lineInstances[i];
            instance.go.SetActive(true);
            instance.line.Start = instance.posA;
            instance.line.End = instance.posA;
        }

        linesPinged = false;
        tweenSolved.Play();
        audioManager.PlaySFX(AudioManager.SfxKeys.OverworldCompleted);

        while (tweenSolved.Running || tweenDrawLines.Running)
            yield return null;
    }

    /// <summary>
    /// Requests the resting Completed state from the state machine's per-frame update; when this
    /// runs relative to the Enter coroutine is decided by the state machine library.
    /// </summary>
    void CompletedAnim_Update()
    {
        fsm.ChangeState(States.Completed);
    }

    /// <summary>
    /// Stops the solved tween so it does not keep scaling after an early exit.
    /// </summary>
    void CompletedAnim_Exit()
    {
        tweenSolved.Stop(false);
    }
    
    void Special_Enter()
    {
        locked.SetActive(false);
        available.SetActive(false);
        paywalled.SetActive(false);
        solved.SetActive(false);
        textUnsolved.gameObject.SetActive(false);
        textSolved.gameObject.SetActive(false);
        special.gameObject.SetActive(true);

        // Removing the handlers before adding them keeps re-entries into Special from subscribing
        // the same handler twice.
        specialItem.RevealStarted -= Special_OnRevealStarted;
        specialItem.RevealStarted += Special_OnRevealStarted;

        specialItem.RevealCompeleted -= Special_OnRevealCompleted;
        specialItem.RevealCompeleted += Special_OnRevealCompleted;
        // Once the end game has been seen, the item opens at once; otherwise it plays its reveal,
        // which raises RevealStarted and RevealCompeleted.
        if (progressManager.GetHasSeenEndGame())
            specialItem.SetOpened();
        else
            specialItem.Reveal();
    }

    void Special_OnRevealStarted()
    {
        // Frames the graph section that holds this tile's level, found through the stored md5.
        var gi = progressManager.GetItem((string)behaviour.levelMd5).graphIndex;
        overworldController.FrameSection(gi);
        overworldController.EndGameAnimStarted();
    }

    void Special_OnRevealCompleted()
    {
        overworldController.EndGameAnimComplete();
    }

    /// <summary>
    /// Drops the handlers so reveal events raised after leaving Special do not reach the overworld.
    /// </summary>
    void Special_Exit()
    {
        specialItem.RevealStarted -= Special_OnRevealStarted;
        specialItem.RevealCompeleted -= Special_OnRevealCompleted;
    }

    IEnumerator SpecialAnim_Enter()
    {
        Special_Enter();
        tweenSpecial.Play();

        while (tweenSpecial.Running)
            yield return null;

        fsm.ChangeState(States.Special);
    }

    void SpecialAnim_Exit()
    {
        tweenSpecial.Stop(false);
    }

    void InitTweens()
    {
        tweenAvail.Started += () =>
        {
            // The level with id 1 gets its own availability sound.
            var id = behaviour.id.Value == 1 ? AudioManager.SfxKeys.OverworldAvailableFirst : AudioManager.SfxKeys.OverworldAvailable;
            audioManager.PlaySFX(id);
        };
        tweenAvail.Updated += (t) =>
        {
            // The locked object shrinks over the first fifth of the tween: at t = 0.1, InverseLerp
            // gives 0.5 and the scale is half, and from t = 0.2 on it is zero. Available grows
            // with t.
            locked.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, Mathf.InverseLerp(0f, 0.2f, t));
            available.transform.localScale = Vector3.one * t;
        };

        tweenPaywall.Started += () =>
        {
            audioManager.PlaySFX(AudioManager.SfxKeys.Acknowledgement3);
        };
        tweenPaywall.Updated += (t) =>
        {
            locked.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, Mathf.InverseLerp(0f, 0.2f, t));
            paywalled.transform.localScale = Vector3.one * t;
        };
        tweenPaywall.Completed += () =>
        {
            // The paywall opens 0.8 seconds after the animation completes.
            MonsterTween.SetTimeout(overworldController.PaywallActivated, 0.8f);
        };

        tweenSolved.Updated += (t) =>
        {
            // Below t = 1 only the background grows. From t = 1 on, the available object is hidden
            // and solved is scaled by t, which is 1 at the end.
            if (t < 1f)
                solvedBgImage.transform.localScale = Vector3.one * t;
            else
            {
                available.SetActive(false);
                solvedBgImage.transform.localScale = Vector3.one;
                solved.transform.localScale = Vector3.one * t;
            }
            // The first update past 0.8 calls PingDrawLines, which plays the line tween once.
            if (t > 0.8f)
            {
                textUnsolved.gameObject.SetActive(false);
                textSolved.gameObject.SetActive(true);
                if (!linesPinged)
                {
                    linesPinged = true;
                    PingDrawLines();
                }
            }
        };

        tweenDrawLines.Started += () =>
        {
            audioManager.PlaySFX(AudioManager.SfxKeys.OverworldLineAnim);
        };
        tweenDrawLines.Updated += (t) =>
        {
            for (int i = 0; i < lineInstances.Count; ++i)
            {
                var instance = lineInstances[i];
                // Only End moves, so each line extends from posA toward posB; at t = 0.5 it is
                // half length.
                instance.line.End = Vector3.Lerp(instance.posA, instance.posB, t);
            }
        };

        tweenSpecial.Started += () =>
        {
            audioManager.PlaySFX(AudioManager.SfxKeys.OverworldSpecial);
            specialItem.Reveal();
        };
        tweenSpecial.Updated += (t) =>
        {
            // The ring scales with t, from nothing to full size.
            specialRing.transform.localScale = Vector3.one * t;
        };
    }
}
