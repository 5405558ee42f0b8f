/*
 * Runs the in-game tutorial as a MonsterLove state machine whose Enter, Exit and Finally methods
 * are found by their State_ name prefixes. Each view-mode change re-runs OnLevelLoad, which starts
 * the OneStart path only in Play mode on one recognised level and otherwise drops to Nil. From
 * there the flow goes OneStart, then OneTapNode, then OnePlaying, which branches to OneDragNode
 * (then OneIdle) or OneComplete. Nil instead waits for overworld telegraph events that lead to
 * NewZoneAvail or DifficultLevel. Most states subscribe their handlers in Enter and remove them in
 * Exit, so a handler only reacts while its state is current. The drag lesson shares one
 * DrawInstructionProps between its start, mask and edge handlers.
 */
using UnityEngine;
using MonsterLove.StateMachine;
using System.Collections;
using System;
using System.Collections.Generic;
using MonsterLove.Data;
using I2.Loc;

public class TutorialController : MonoBehaviour {

    public TutorialView tutorialView;
    public MaskController maskController;

    public GameObject tooltipInGamePrefab;

    public bool debugLevel = false;
    public bool resetPlayerPrefs = false;

    public float shortTransitionDelay;

    public NodeIDProps nodeIDs;

    public TimeoutProps timeouts;

    public DialogRequest dialogOneStart;
    public DialogRequest dialogDifficultLevels;

    public TooltipTutConfig tooltipTwoDraw;

    /// <summary>
    /// Set to true when OneStart is entered, and cleared when the player draws an edge during
    /// OneTapNode or when OneDragNode exits; OnePlaying reads it to decide whether a stopped graph
    /// should lead to the drag lesson.
    /// </summary>
    private bool oneShowDrag = false;

    private States nextState;

    public enum States {
        Nil = 0,
        OneStart = 100,
        OneTapNode = 200,
        OnePlaying = 250,
        OneDragNode = 400,
        OneIdle = 500,
        OneComplete = 600,
        NewZoneAvail = 700,
        DifficultLevel = 800,
    }

    /// <summary>
    /// Holds the current draw instruction's tooltip config once the mask reaches Focus, and is set
    /// back to null when the target edge is drawn.
    /// </summary>
    public PropertyStore<TooltipTutConfig> tooltipMaskConfig = new PropertyStore<TooltipTutConfig>(null);

    private StateMachine<States> fsm;

    private LevelManager levelManager;
    private DrawManager drawManager;
    private GraphManager graphManager;
    private UserManager userManager;
    private ProgressManager progressManager;
    private NodeManager nodeManager;
    private EdgeManager edgeManager;
    private GhostManager ghostManager;
    private TrackManager trackManager;
    private OverworldController overworldController;
    private Orbit camOrbit;

    private ViewController viewController;
    private DialogPModel dialogPModel;
    private TooltipContainer tooltips;

    private TooltipPModel drawTooltipInstance;

    public float transitionDelay = 0.6f;
    public float timeout = 3f;
    public float dragViewThreshold = 75f;

    /// <summary>
    /// Filled by OneDragNode_Enter before DrawInstructionStart runs; nextDelay is never assigned
    /// here, so it keeps its default of -1.
    /// </summary>
    private DrawInstructionProps drawProps;

    void Start() {

        // debugLevel only takes effect in the editor; in a build it is forced to false before
        // anything reads it.
        if (!Application.isEditor) {
            debugLevel = false;
        }

        levelManager = Main.GetManager<LevelManager>();
        drawManager = Main.GetManager<DrawManager>();
        userManager = Main.GetManager<UserManager>();
        graphManager = Main.GetManager<GraphManager>();
        nodeManager = Main.GetManager<NodeManager>();
        edgeManager = Main.GetManager<EdgeManager>();
        ghostManager = Main.GetManager<GhostManager>();
        trackManager = Main.GetManager<TrackManager>();
        progressManager = Main.GetManager<ProgressManager>();

        camOrbit = Camera.main.GetComponent<Orbit>();

        dialogPModel = Main.GetView<DialogPModel>();
        viewController = Main.GetView<ViewController>();
        overworldController = Main.GetView<OverworldController>();
        tooltips = Main.GetView<TooltipContainer>();

        drawProps = new DrawInstructionProps();

        // Fix buggy PlayerPrefs.
        if (resetPlayerPrefs) {
            ResetGame();
        }

        // ========================================================================================================
        // Build the state machine =========================================================================================
        fsm = StateMachine<States>.Initialize(this);
        fsm.Changed += OnStateMachineChanged;

        viewController.mode.Bind(OnViewModeChanged);
    }

    void OnStateMachineChanged(States newState) {

    }

    /// <summary>
    /// When no level is loaded, the current state is left as it is. Otherwise the mask is reset
    /// first, then the state is chosen, and the ChangeState call runs the old state's Exit so its
    /// handlers are removed.
    /// </summary>
    void OnLevelLoad() {
        if(levelManager.CurrentLevel == null) {
            return;
        }

        maskController.Reset();

        // Simple detection for levels that will use tutorial MIDI. Basic but functioning filter as we only have a few tutorial levels to apply to.
        if(viewController.IsInPlayMode) {
            if(levelManager.CurrentLevel.md5 == "9444a07f07541bbe8066efdc9da3bb45") {
                // debugLevel skips the tutorial even on the tutorial level by going to Nil instead
                // of OneStart.
                fsm.ChangeState(debugLevel ? States.Nil : States.OneStart);
            } else {
                fsm.ChangeState(States.Nil);
            }
        } else {
            fsm.ChangeState(States.Nil);
        }
    }

    /// <summary>
    /// Any mode change re-evaluates the level, so leaving Play mode during the tutorial sends the
    /// machine back to Nil.
    /// </summary>
    void OnViewModeChanged(ViewController.Modes mode) {
        OnLevelLoad();
    }

    /// <summary>
    /// Depends only on the debug flag and the view mode, not on which tutorial state is current.
    /// </summary>
    public bool TutorialActive{
        get { return !debugLevel && viewController.mode.Value == ViewController.Modes.Play; }
    }

    /// <summary>
    /// False when no level is loaded or when the level is named "Tutorial 1", and true for every
    /// other level.
    /// </summary>
    bool ShowAdvancedTopics {
        get {
            if(levelManager.CurrentLevel == null) {
                return false;
            }
            else if(levelManager.CurrentLevel.name == "Tutorial 1") {
                return false;
            }

            return true;
        }
    }

    // ============================================================================
    // ============================================================================
    // ============================================================================
    // Nil State =============================================================


    void Nil_Enter() {
        // Input is re-enabled and the draw props' transforms are cleared; the IDs stored in
        // drawProps are kept.
        drawManager.InputActive = true;
        drawProps.Destroy();

        if(!progressManager.GetHasUserSeenNextSection()) {
            // Each telegraph event is subscribed only while its seen flag is unset; Nil_Exit
            // removes both handlers, and removing one that was never added does nothing.
            overworldController.TelegraphedNewZone += Nil_OnTeleNewZone;
        }

        if(!progressManager.GetHasSeenDifficultLevel()) {
            overworldController.TelegraphedDifficultTile += Nil_OnTeleDiffTile;
        }
    }

    void Nil_OnTeleNewZone() {
        fsm.ChangeState(States.NewZoneAvail);
    }

    /// <summary>
    /// The tile argument is ignored, so any difficult-tile telegraph opens the same dialog.
    /// </summary>
    void Nil_OnTeleDiffTile(Tile tile) {
        fsm.ChangeState(States.DifficultLevel);
    }

    void Nil_Exit() {
        overworldController.TelegraphedNewZone -= Nil_OnTeleNewZone;
        overworldController.TelegraphedDifficultTile -= Nil_OnTeleDiffTile;
    }

    /// <summary>
    /// Requires drawProps.StartID and EndID to be set. It focuses the mask on both actors and then
    /// waits for edge creation and mask state changes; DrawInstructionStop must undo both
    /// subscriptions.
    /// </summary>
    void DrawInstructionStart() {
        maskController.FocusTwoActors(Identity.FindItemByID<IActor>(drawProps.StartID), Identity.FindItemByID<IActor>(drawProps.EndID));
        edgeManager.EdgeCreated += DrawInstruction_OnEdgeCreated;
        maskController.state.Bind(DrawInstruction_HandleMaskFocused);
    }

    /// <summary>
    /// On Focus it publishes the tooltip config. On Attract it spawns a pooled in-game tooltip,
    /// parents it under the mask overlay, anchors it to the end actor and shows the localized text
    /// with the close button disabled.
    /// </summary>
    void DrawInstruction_HandleMaskFocused(MaskController.MaskState state) {
        if(state == MaskController.MaskState.Focus) {
            tooltipMaskConfig.Value = drawProps.tooltipConfig;
        }

        if(state == MaskController.MaskState.Attract) {
            GameObject newTip = PoolManager.SpawnObject(tooltipInGamePrefab);
            Transform overlay = Camera.main.transform.GetComponentInChildren<MaskOverlayView>().transform;
            newTip.transform.SetParent(overlay);
            IActor targetActor = Identity.FindItemByID<IActor>(drawProps.EndID);
            newTip.GetComponentInChildren<TooltipRecycler>(true).Actor = targetActor;
            newTip.GetComponent<TooltipActorAnchor>().SetActor(targetActor, Vector3.zero);
            drawTooltipInstance = newTip.GetComponent<TooltipPModel>();
            
            string tipText = LocalizationManager.GetTermTranslation(drawProps.tooltipConfig.textID, true);              
            drawTooltipInstance.closeEnabled.Value = false;
            drawTooltipInstance.SetHardcodedText(tipText);
            drawTooltipInstance.SetVisible(true);
            drawTooltipInstance.SetTooltipEnabled(true);
        }

    }

    /// <summary>
    /// The sound plays for every edge, and the first edge hides the mask. Only an edge whose HubB
    /// actor has EndID finishes the lesson, so an edge drawn toward the other node leaves the state
    /// unchanged.
    /// </summary>
    void DrawInstruction_OnEdgeCreated(Edge edge) {
        Main.GetManager<AudioManager>().PlaySFX(AudioManager.SfxKeys.TutorialLineDrawn);
        
        if(maskController.maskVisible.Value) {
            maskController.state.Unbind(DrawInstruction_HandleMaskFocused);
            maskController.HideMask();
        }

        if(edge.HubB.Actor.Identity.UID == drawProps.EndID) {
            tooltipMaskConfig.Value = null;

            if(drawTooltipInstance != null) {
                drawTooltipInstance.SetVisible(false);
                PoolManager.ReleaseObject(drawTooltipInstance.gameObject);
            }

            drawTooltipInstance = null;

            // With the default nextDelay of -1, the delay loop's condition is false on its first
            // check, so the state changes at once, inside this edge event.
            ChangeStateWithDelay(drawProps.nextState, drawProps.nextDelay);
        }
    }

    /// <summary>
    /// This only removes subscriptions; hiding the mask and releasing the tooltip happen in the
    /// edge handler.
    /// </summary>
    void DrawInstructionStop() {
        edgeManager.EdgeCreated -= DrawInstruction_OnEdgeCreated;
        maskController.state.Unbind(DrawInstruction_HandleMaskFocused);
    }
    /// <summary>
    /// Returns null when no actor has the given UID.
    /// </summary>
    Transform DrawFindTransformByID(string uid) {
        IActor actor = Identity.FindItemByID<IActor>(uid);
        if(actor != null) {
            return actor.Instance.Transform;
        }

        return null;
    }

    // ============================================================================
    // ============================================================================
    // ============================================================================
    // OneStart State =============================================================
    /// <summary>
    /// Explains that we need to teach them to connect nodes
    /// </summary>
    void OneStart_Enter() {
        // Input stays off while the dialog is shown. Assigning onCompleted with = replaces any
        // earlier handler, so re-entering this state does not stack callbacks.
        drawManager.InputActive = false;
        dialogOneStart.onCompleted = OneStart_DialogComplete;
        dialogPModel.ShowAlert(dialogOneStart);
        oneShowDrag = true;
    }

    /// <summary>
    /// The confirmed flag is ignored; either answer moves on to OneTapNode after oneStartDelay
    /// seconds.
    /// </summary>
    void OneStart_DialogComplete(bool confirmed)  {
        ChangeStateWithDelay(States.OneTapNode, timeouts.oneStartDelay);
    }

    /// <summary>
    /// Runs when the state is left, whatever the next state is: it cancels the dialog if it is
    /// still open and restores input.
    /// </summary>
    void OneStart_Finally() {
        dialogPModel.Cancel();
        drawManager.InputActive = true;
    }

    /// <summary>
    /// Shows the tap hint. Starting the graph moves to OnePlaying, and drawing any edge first
    /// clears oneShowDrag so the drag lesson is skipped.
    /// </summary>
    void OneTapNode_Enter() {
        tooltips.oneTapNode.SetVisible(true);
        graphManager.Started += OneTapNode_GraphPlaying;
        edgeManager.EdgeCreated += OneTapNode_EdgeCreated;
    }

    void OneTapNode_EdgeCreated(Edge edge) {
        oneShowDrag = false;
    }

    void OneTapNode_GraphPlaying(GraphScoreData scoreData)  {
        fsm.ChangeState(States.OnePlaying);
    }

    void OneTapNode_Exit() {
        tooltips.oneTapNode.SetVisible(false);
        graphManager.Started -= OneTapNode_GraphPlaying;
        edgeManager.EdgeCreated -= OneTapNode_EdgeCreated;

    }

    void OnePlaying_Enter() {
        graphManager.Stopped += OnePlaying_HandleGraphStopped;
        levelManager.LevelCompleted += OnePlaying_HandleComplete;
    }

    void OnePlaying_HandleGraphStopped() {
        // If the graph stops while oneShowDrag is still true, the drag lesson starts. Once
        // OneDragNode has exited the flag is false, so later stops keep the machine in OnePlaying.
        if(oneShowDrag) {
            fsm.ChangeState(States.OneDragNode);
        }
    }

    void OnePlaying_HandleComplete(bool success) {
        // A failed completion is ignored and the machine stays in OnePlaying.
        if(success) {
            fsm.ChangeState(States.OneComplete);
        }
    }

    void OnePlaying_Exit() {
        graphManager.Stopped -= OnePlaying_HandleGraphStopped;
        levelManager.LevelCompleted -= OnePlaying_HandleComplete;
    }

    // ============================================================================
    // ============================================================================
    // ============================================================================
    // OneDragNode State =============================================================
    void OneDragNode_Enter() {
        // Assigning the ID properties switches drawProps into ID mode; nextDelay is left at -1, so
        // the switch to OneIdle is immediate.
        drawProps.StartID = nodeIDs.oneDragID_A;
        drawProps.EndID = nodeIDs.oneDragID_B;
        drawProps.nextState = States.OneIdle;
        drawProps.tooltipConfig = tooltipTwoDraw;
        DrawInstructionStart();
    }

    void OneDragNode_Exit() {
        // Clearing the flag here means the drag lesson runs at most once per pass through
        // OneStart.
        oneShowDrag = false;
        DrawInstructionStop();
    }

    // ============================================================================
    // ============================================================================
    // ============================================================================
    // OneIdle State =============================================================
    void OneIdle_Enter() {
        // OneIdle only waits for the next graph start and then returns to OnePlaying.
        graphManager.Started += OneIdle_GraphStarted;
    }

    void OneIdle_GraphStarted(GraphScoreData score) {
        fsm.ChangeState(States.OnePlaying);
    }

    void OneIdle_Exit() {
        graphManager.Started -= OneIdle_GraphStarted;
    }

    /// <summary>
    /// Waits oneCompleteDelay seconds (4 by default) each frame, then shows the next-level tooltip
    /// only if the same level object is still loaded.
    /// </summary>
    IEnumerator OneComplete_Enter() {
        LevelMetaData currentLevel = levelManager.CurrentLevel;

        float start = Time.time;

        while (Time.time - start < timeouts.oneCompleteDelay) {
            yield return null;
        }

        if(currentLevel != levelManager.CurrentLevel) {
            yield break;
        }
        tooltips.oneNextLevel.SetVisible(true);
    }

    /// <summary>
    /// Hides the next-level tooltip whenever the state is left, whether or not it was shown.
    /// </summary>
    void OneComplete_Finally() {
        tooltips.oneNextLevel.SetVisible(false);
    }

    // ============================================================================
    // ============================================================================
    // ============================================================================
    // NewZoneAvail State =============================================================
    private int newZoneAvailStartIndex = -1;

    /// <summary>
    /// Records the overworld graph index at entry. Leaving the overworld or changing that index
    /// returns the machine to Nil.
    /// </summary>
    void NewZoneAvail_Enter() {
        tooltips.nextSection.SetVisible(true);

        viewController.mode.Bind(NewZoneAvail_OnModeChanged);
        newZoneAvailStartIndex = overworldController.currentGraphIndex.Value;
        overworldController.currentGraphIndex.Bind(NewZoneAvail_OnGraphIndexChanged);
    }

    void NewZoneAvail_OnModeChanged(ViewController.Modes mode) {
        //If they arrive at the level, cancel.
        if(mode != ViewController.Modes.Overworld) {
            fsm.ChangeState(States.Nil);
        }
    }

    void NewZoneAvail_OnGraphIndexChanged(int graphIndex) {
        //If they advance to the next tutorial MIDI, cancel.
        if(graphIndex != newZoneAvailStartIndex) {
            fsm.ChangeState(States.Nil);
        }
    }

    void NewZoneAvail_Exit() {
        viewController.mode.Unbind(NewZoneAvail_OnModeChanged);
        overworldController.currentGraphIndex.Unbind(NewZoneAvail_OnGraphIndexChanged);
        // The section is marked as seen whatever the reason for leaving, so Nil_Enter will not
        // subscribe to this telegraph again.
        progressManager.SetHasUserSeenNextSection(true);
        newZoneAvailStartIndex = -1;
        tooltips.nextSection.SetVisible(false);
    }

    /// <summary>
    /// Shows the dialog after a 0.5 s wait; the handler is added with +=, and DifficultLevel_Exit
    /// removes it.
    /// </summary>
    IEnumerator DifficultLevel_Enter() {
        yield return new WaitForSeconds(0.5f);
        dialogDifficultLevels.onCompleted += DifficultLevel_OnAccepted;
        dialogPModel.ShowAlert(dialogDifficultLevels);
    }

    /// <summary>
    /// The result is ignored; closing the dialog in any way marks the topic as seen.
    /// </summary>
    void DifficultLevel_OnAccepted(bool success) {
        progressManager.SetHasSeenDifficultLevel(true);
        fsm.ChangeState(States.Nil);
    }

    void DifficultLevel_Exit() {
        dialogDifficultLevels.onCompleted -= DifficultLevel_OnAccepted;
    }

    /// <summary>
    /// Writes 0 to the three PlayerPrefs keys through the properties below.
    /// </summary>
    public void ResetGame() {
        HasSeenShortCircuit = false;
        HasSeenTools = false;
        HasSeenTracks = false;
    }

    /// <summary>
    /// Stored as 1 or 0; a missing key reads as 0, which is false, and any positive value reads as
    /// true.
    /// </summary>
    private bool HasSeenShortCircuit {
        get {
            return PlayerPrefs.GetInt("hasSeenShortCircuit", 0) > 0;
        }
        set {
            int newValue = value ? 1 : 0;
            PlayerPrefs.SetInt("hasSeenShortCircuit", newValue);
        }
    }

    private bool HasSeenTools {
        get {
            return PlayerPrefs.GetInt("hasSeenTools", 0) > 0;
        }
        set {
            int newValue = value ? 1 : 0;
            PlayerPrefs.SetInt("hasSeenTools", newValue);
        }
    }

    private bool HasSeenTracks {
        get {
            return PlayerPrefs.GetInt("hasSeenTracks", 0) > 0;
        }
        set {
            int newValue = value ? 1 : 0;
            PlayerPrefs.SetInt("hasSeenTracks", newValue);
        }
    }

    /// <summary>
    /// Each call starts its own coroutine on this component; a later call or a state change does
    /// not cancel an earlier pending change.
    /// </summary>
    public void ChangeStateWithDelay(States newState, float delay) {
        StartCoroutine(ChangeStateWithDelayRoutine(newState, delay));
    }

    IEnumerator ChangeStateWithDelayRoutine(States newState, float delay) {
        float startTime = Time.time;

        // The loop waits until Time.time passes startTime + delay. For example, starting at 10.0
        // with a delay of 0.4, it resumes on the first frame after 10.4. A delay of 0 still waits
        // one frame, and a negative delay changes the state at once.
        while(startTime + delay >= Time.time) {
            yield return null;
        }

        fsm.ChangeState(newState);
    }
}

/// <summary>
/// UIDs of the drag lesson's nodes: A is the start and B is the end the edge must reach.
/// </summary>
[Serializable]
public class NodeIDProps {
    public string oneDragID_A;
    public string oneDragID_B;

}

/// <summary>
/// Delays in seconds, editable in the Inspector; the initializers give defaults for new instances.
/// </summary>
[Serializable]
public class TimeoutProps {
    public float zeroKillNode;
    public float oneStartDelay = 0.4f;
    public float oneCompleteDelay = 4f;
    public float twoDragDelay = 0.4f;

    public float threeIdle;
    public float threeHintDelay;
    public float threeMaskFade;
}

/// <summary>
/// The transforms are hidden from the Inspector and are set only by FindTranforms.
/// </summary>
[Serializable]
public class NodeIDPair {
    public string nodeA_ID;
    public string nodeB_ID;
    [HideInInspector]
    public Transform nodeATransform;
    [HideInInspector]
    public Transform nodeBTransform;
    /// <summary>
    /// This will not work until the transforms are spawned in (probably scene start).
    /// </summary>
    /// <param name="nodeManager"></param>
    public void FindTranforms(NodeManager nodeManager) {
        nodeATransform = nodeManager.FindNodeByUID(nodeA_ID).instance.transform;
        nodeBTransform = nodeManager.FindNodeByUID(nodeB_ID).instance.transform;
    }
}


/// <summary>
/// Holds the endpoints of a draw instruction, given either as transforms or as UIDs; whichever
/// setter ran last decides the mode. For example, setting StartID and then EndTransform leaves it
/// in transform mode, with startTransform possibly null.
/// </summary>
public class DrawInstructionProps {
    public TutorialController.States nextState;
    public float nextDelay = -1f;
    bool useIDs = false;
    Transform startTransform;
    Transform endTransform;
    string startID;
    string endID;

    public TooltipTutConfig tooltipConfig;

    /// <summary>
    /// In ID mode the node is looked up on every call rather than cached.
    /// </summary>
    public Transform GetStartTransform(NodeManager nodeManager) {
        if(useIDs) {
            return nodeManager.FindNodeByUID(StartID).instance.transform;
        } else {
            return startTransform;
        }
    }

    public Transform GetEndTransform(NodeManager nodeManager) {
        if(useIDs) {
            return nodeManager.FindNodeByUID(EndID).instance.transform;
        } else {
            return endTransform;
        }
    }
    public Transform StartTransform {
        get { return startTransform; }
        set { useIDs = false; startTransform = value; }
    }

    public string StartID {
        get { return startID; }
        set { useIDs = true; startID = value; }
    }

    public Transform EndTransform {
        get { return endTransform; }
        set { useIDs = false; endTransform = value; }
    }

    public string EndID {
        get { return endID; }
        set { useIDs = true; endID = value; }
    }

    public bool UseIDs {
        get { return useIDs; }
    }

    /// <summary>
    /// Only the transforms are cleared; the IDs, mode flag, nextState, nextDelay and tooltip config
    /// are kept.
    /// </summary>
    public void Destroy() {
        startTransform = null;
        endTransform = null;
    }
}
