/*
 * Drives the end-point cat's animation, particles, purring, head aim and behavior-graph variables
 * from the ticked properties of the attached TileOutBehaviour. OnAttach binds the behaviour's
 * real-time callbacks, and activation, playing and heartbeat changes are passed into a state
 * machine whose Sleeping, Ticking and Distract methods set the visuals; OnRemove unbinds them.
 * Each frame Update eases the head-look constraint toward targets set by SetLookWeight,
 * SetHeadTilt and RecalculateSeekTarget, reports cursor idleness and visibility to the agent, and
 * ends petting 0.4 s after the last OnRub. The speech bubble is shown only while the cat is out of
 * Sleeping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Unity.Behavior;
using UnityEngine.Animations.Rigging;
using Unity.Properties;
using Cadence.Tiles;
using Cadence.Tiles.TileGraphicOut;

/// <summary>
/// Does the visualization for sleep, awake and playing cat when the player has triggered the end state.
/// 
/// Has a fun "Idle" mode where it tries to follow the cursor while "playing" to be distracted.
/// 
/// Also interacts with touch screens.
/// 
/// </summary>

[Serializable]
[AddComponentMenu("Tiles/TileOutGraphic")]
public class TileOutGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider
{

    public GameObject particleZzzs;
    public GameObject particlesHearts;
    public GameObject fanfare;
    public Animator catAnimator;
    public ActorLocator actorLocator;
    public AudioSource sfxPurring;
    public TileOutProps props;

    [Space]
    [Header("Headlook")]
    public MultiAimConstraint headlook;
    public Transform headlookTargetMouse;
    public Transform headlookTargetSeek;

    [Space]
    [Header("Agent")]
    public BehaviorGraphAgent agent;
    public bool canSeeTarget;
    public bool cursorIsIdle;

    [Space]
    [Header("Cat Speech Bubble")]
    public CatSpeechBubble speechBubble;

    /// <summary>
    /// Animator parameter names; the VAR_ constants name variables set on the behavior-graph agent.
    /// </summary>
    const string SPEED                  = "Speed";
    const string AWAKE                  = "Awake";
    const string PLAYING                = "Playing";
    const string TICK_TOCK              = "TickTock";
    const string PETTING                = "Petting";
    const string FACE_TEX_ID            = "_DetailAlbedoMap";
    const string VAR_CAT_STATES_ID      = "CatStates";
    const string VAR_CAT_IDLE_STATES_ID = "CatIdleStates";
    const string VAR_PURRING_ID         = "IsPurring";
    const string VAR_CAN_SEE_TARGET_ID  = "CanSeeTarget";
    const string VAR_IS_CURSOR_IDLE_ID  = "IsCursorIdle";

    GraphManager graphManager;
    AudioManager audioManager;
    DrawManager drawManager;
    ViewController viewController;
    GospelPModel gospelPModel;
    Tile tile;

    /// <summary>
    /// Counts heartbeats while ticking; its parity picks the TickTock pose.
    /// </summary>
    int heartbeatCount;
    /// <summary>
    /// True from leaving Sleeping until re-entering it; OnRub does nothing while false.
    /// </summary>
    bool isActivated;
    bool isPetting;
    /// <summary>
    /// Time of the last OnRub; Update ends petting 0.4 s after it.
    /// </summary>
    float pettingStartTime;
    float sfxPurrFadeStartTime;
    /// <summary>
    /// Purring volume captured in Awake; each fade scales from it and restores it at the end.
    /// </summary>
    float sfxPurrStartVol;
    /// <summary>
    /// Running fade coroutine, or null; keeps Update from starting a second fade.
    /// </summary>
    Coroutine sfxPurrFade;

    new SkinnedMeshRenderer renderer;

    TileOutBehaviour behaviour;

    float headlookWeight;
    float headlookTargetWeight;
    float headlookTiltTarget;
    /// <summary>
    /// Target weight per head-look source, index-aligned with the constraint's sourceObjects and
    /// seeded from their weights in Awake.
    /// </summary>
    List<float> headlookSrcTargetWeights;
    /// <summary>
    /// Last time the cursor target moved by more than props.mouseMoveThres; MouseIdle measures from
    /// here.
    /// </summary>
    float mouseLastMovedTime;
    /// <summary>
    /// Raw targets that the smoothed headlook target transforms ease toward each frame.
    /// </summary>
    Vector3 headlookMouseTargetPos;
    Vector3 headlookSeekTargetPos;

    private enum States 
    { 
        Sleeping, 
        Ticking, 
        Awake,
        Distract,
    }

    /// <summary>
    /// Events the state machine routes to the current state's matching method, such as
    /// Ticking_OnHeartbeat.
    /// </summary>
    private class Driver
    {
        public MonsterLove.StateMachine.StateEvent<bool> OnActivated;
        public MonsterLove.StateMachine.StateEvent<bool> OnPlaying;
        public MonsterLove.StateMachine.StateEvent<int> OnHeartbeat;
    }

    MonsterLove.StateMachine.StateMachine<States, Driver> fsm;
    
    
    
    
    enum StrokeStates 
    { 
        StrokeIdle, 
        StrokePetting,
    }    
    MonsterLove.StateMachine.StateMachine<StrokeStates> strokFsm;




    // =================
    // === LifeCycle ===
    // =================

    void Awake()
    {
        renderer = catAnimator.GetComponentInChildren<SkinnedMeshRenderer>();
        // Created without a start state; OnAttach enters Sleeping before the behaviour's callbacks
        // are bound.
        fsm = new MonsterLove.StateMachine.StateMachine<States, Driver>(this);
        strokFsm = MonsterLove.StateMachine.StateMachine<StrokeStates>.Initialize(this, StrokeStates.StrokeIdle);
        sfxPurrStartVol = sfxPurring.volume;

        // Copies each source's initial weight, so Update holds the constraint at those values
        // until SetLookWeight changes them.
        var wta = headlook.data.sourceObjects;
        headlookSrcTargetWeights = new List<float>(wta.Count);

        for (int i = 0; i < wta.Count; i++)
        {
            headlookSrcTargetWeights.Add(wta[i].weight);
        }

        speechBubble.Triggered += OnSpeechBubbleTriggerd;
    }


    /// <summary>
    /// OnAttach uses audioManager, so the graphic must be enabled before it is attached.
    /// </summary>
    void OnEnable()
    {
        drawManager = Main.GetManager<DrawManager>();
        graphManager = Main.GetManager<GraphManager>();
        audioManager = Main.GetManager<AudioManager>();
        viewController = Main.GetView<ViewController>();
        gospelPModel = Main.GetView<GospelPModel>();
    }

    // ==================
    // === ITileGraphic ===
    // ==================

    /// <summary>
    /// The disaplyed tile
    /// </summary>
    public void OnAttach(Tile tile)
    {
        this.tile = tile;
        audioManager.BPMChaged += OnBPMChanged;
        // Applies the current BPM right away instead of waiting for the next change event.
        OnBPMChanged(audioManager.BPM);

        isActivated = false;
        heartbeatCount = 0;

        catAnimator.SetBool(AWAKE, false);
        catAnimator.SetBool(PLAYING, false);
        catAnimator.SetBool(TICK_TOCK, false);
        catAnimator.SetBool(PETTING, false);
        particlesHearts.SetActive(false);

        // Both look targets start 2 units along -forward, the direction Update treats as the cat's
        // view.
        headlookTargetMouse.position = transform.position + transform.forward * -2f;
        headlookMouseTargetPos = headlookTargetMouse.position;
        headlookTargetSeek.position = transform.position + transform.forward * -2f;
        headlookSeekTargetPos = headlookTargetSeek.position;

        // Entering Sleeping resets the awake visuals and zeroes head-look weight before any
        // behaviour events arrive.
        fsm.ChangeState(States.Sleeping);
        mouseLastMovedTime = Time.time;

        behaviour = tile.Behaviour as TileOutBehaviour;

        if (behaviour != null)
        {
            behaviour.complete.BindReal(OnCompleteChanged);
            behaviour.isOn.BindReal(OnIsOnChanged);
            behaviour.activated.BindReal(OnActivated);
            behaviour.heartbeat.BindReal(OnHeartbeat);
            behaviour.playing.BindReal(OnPlayingChanged);

            behaviour.activated.BindReal(complete => { });
            behaviour.playing.BindReal(playing => { });
            behaviour.heartbeat.BindReal(complete => { });
        }
    }

    public ITileBehaviour TileBehaviour => behaviour;

    /// <summary>
    /// Called when the graphic is detached from the tile or the tile is removed from the network.
    /// </summary>
    public void OnRemove(Tile tile)
    {
        audioManager.BPMChaged -= OnBPMChanged;

        if (behaviour != null)
        {
            behaviour.complete.UnbindReal(OnCompleteChanged);
            behaviour.isOn.UnbindReal(OnIsOnChanged);
            behaviour.activated.UnbindReal(OnActivated);
            behaviour.heartbeat.UnbindReal(OnHeartbeat);
            behaviour.playing.UnbindReal(OnPlayingChanged);
        }

        behaviour = null;

        // Stops any running purr fade and silences the purr so nothing keeps playing after detach.
        if (sfxPurrFade != null)
        {
            StopCoroutine(sfxPurrFade);
        }

        sfxPurrFade = null;
        sfxPurring.volume = 0f;
        sfxPurring.gameObject.SetActive(false);

        this.tile = null;
    }

    public void OnClicked()
    {
    }

    public void OnRub()
    {
        // Petting is only possible once the cat has left Sleeping; each rub restarts the 0.4 s
        // window checked in Update, cancels a fade in progress and restores full purr volume.
        if (isActivated)
        {
            pettingStartTime = Time.time;
            catAnimator.SetBool(PETTING, true);
            particlesHearts.SetActive(true);
            agent.SetVariableValue(VAR_PURRING_ID, true);

            if (sfxPurrFade != null)
            {
                StopCoroutine(sfxPurrFade);
                sfxPurrFade = null;
            }

            sfxPurring.gameObject.SetActive(true);
            sfxPurring.volume = sfxPurrStartVol;
        }
    }

    private void Update()
    {
        // Eases the constraint weight and each source weight toward their targets at a rate set by
        // props.headlookSmooth.
        headlookWeight = Mathf.Lerp(headlookWeight, headlookTargetWeight, Time.deltaTime * props.headlookSmooth);
        headlook.weight = headlookWeight;

        var wta = headlook.data.sourceObjects;

        for (int i = 0; i < wta.Count; i++)
        {
            WeightedTransform wt = wta[i];
            float tW = headlookSrcTargetWeights[i];
            wt.weight = Mathf.Lerp(wt.weight, tW, Time.deltaTime * props.headlookSmooth);
            // Entries are written back and the array is reassigned to the constraint data so the
            // blended weights take effect.
            wta[i] = wt;
        }

        headlook.data.sourceObjects = wta;

        Vector3 offset = headlook.data.offset;
        // Head tilt is a vertical offset eased toward up times headlookTiltTarget;
        // HeadTiltIsRunning compares its y with that target.
        offset = Vector3.Slerp(offset, Vector3.up * headlookTiltTarget, Time.deltaTime * props.headlookTiltSmooth);
        headlook.data.offset = offset;

        // Once 0.4 s pass without a rub while the purr object is active, petting visuals stop and
        // a single fade starts; the fade deactivates the object, which ends this check.
        if (Time.time - pettingStartTime > 0.4f && sfxPurring.gameObject.activeSelf)
        {
            catAnimator.SetBool(PETTING, false);
            particlesHearts.SetActive(false);
            agent.SetVariableValue(VAR_PURRING_ID, false);

            if (sfxPurrFade == null)
            {
                sfxPurrFade = StartCoroutine(FadeOutPurring());
            }
        }

        Vector3 prevHeadlookMouseTargetPos = headlookTargetMouse.position;
        Vector3 newHeadlookMouseTargetPos = drawManager.GetDebugPos() + props.idleTargetYOffset * Vector3.up;

        // Movement is measured against the smoothed target's current position as a squared
        // distance, so props.mouseMoveThres is a squared length.
        if ((newHeadlookMouseTargetPos - headlookTargetMouse.position).sqrMagnitude > props.mouseMoveThres)
        {
            mouseLastMovedTime = Time.time;
        }

        headlookMouseTargetPos = newHeadlookMouseTargetPos;
        headlookTargetMouse.position = Vector3.Lerp(prevHeadlookMouseTargetPos, headlookMouseTargetPos, Time.deltaTime * props.headlookMouseSmooth);
        
        cursorIsIdle = MouseIdle();
        agent.SetVariableValue(VAR_IS_CURSOR_IDLE_ID, cursorIsIdle);

        Vector3 prevHeadlookSeekTargetPos = headlookTargetSeek.position;
        headlookTargetSeek.position = Vector3.Lerp(prevHeadlookSeekTargetPos, headlookSeekTargetPos, Time.deltaTime * props.headlookSeekSmooth);

        Vector3 dirToMouseTarget = headlookMouseTargetPos - transform.position;

        // The cat counts as seeing the cursor target when it lies within props.lookFov degrees of
        // -forward.
        bool canSee = Vector3.Angle(transform.forward * -1f, dirToMouseTarget) < props.lookFov;
        agent.SetVariableValue(VAR_CAN_SEE_TARGET_ID, canSee);
        canSeeTarget = canSee;

        // Development shortcut: forces the current level and feeds an activation straight into the
        // state machine.
        if (Main.instance.devMode && Input.GetKeyDown(KeyCode.T))
        {
            Main.GetView<GospelPModel>().DebugForceCurrentLevel();
            OnActivated(true);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(headlookSeekTargetPos, 0.2f);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(headlookTargetSeek.position, 0.2f);
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(headlookMouseTargetPos, 0.2f);
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(headlookTargetMouse.position, 0.2f);
    }

    // ==========================
    // === IEdgeAnchorProvider ===
    // ==========================

    public Vector3 GetEdgeAnchor(Edge edge)
    {
        return TileManager.DefaultEdgeProvider(transform, edge, tile);
    }

    /// <summary>
    /// Gives the chosen source the clamped weight and every other source one minus it; with three
    /// sources, index 1 and weight 0.7 give targets 0.3, 0.7, 0.3, which Update then eases toward.
    /// </summary>
    public void SetLookWeight(int index, float weight)
    {
        if (index >= headlookSrcTargetWeights.Count)
        {
            Debug.LogError($"Index {index} is out of range of weigths, count {headlookSrcTargetWeights.Count}");
            return;
        }

        weight = Mathf.Clamp01(weight);

        for (int i = 0; i < headlookSrcTargetWeights.Count; i++)
        {
            if (i == index)
            {
                headlookSrcTargetWeights[i] = weight;
            }
            else
            {
                headlookSrcTargetWeights[i] = (1f - weight);
            }
        }
    }

    public bool IsLookWeightUpdating(int index)
    {
        if (index >= headlookSrcTargetWeights.Count)
        {
            Debug.LogError($"Index {index} is out of range of weigths, count {headlookSrcTargetWeights.Count}");
            return false;
        }

        var wta = headlook.data.sourceObjects;
        float c = wta[index].weight;
        float t = headlookSrcTargetWeights[index];

        // Reports true while the source's current weight is farther than
        // props.headlookCompleteThres from its target.
        return Mathf.Abs(c - t) > props.headlookCompleteThres;
    }

    public void SetHeadTilt(float angle)
    {
        headlookTiltTarget = angle;
    }

    public bool HeadTiltIsRunning()
    {
        float c = headlook.data.offset.y;

        return Mathf.Abs(headlookTiltTarget - c) > props.headlookTiltCompleteThres;
    }

    public void SwishTail()
    {
        // Tail swishing only toggles TickTock outside Sleeping and Ticking, where heartbeats drive
        // that parameter instead.
        if (fsm.State == States.Sleeping || fsm.State == States.Ticking)
        {
            return;
        }

        bool ticktock = catAnimator.GetBool(TICK_TOCK);
        catAnimator.SetBool(TICK_TOCK, !ticktock);
    }

    public void RecalculateSeekTarget()
    {
        // Picks a local point within ±seekBounds.x sideways, idleTargetYOffset plus up to 1 unit
        // high, and from 2 to 2 + seekBounds.z units along -forward, then converts it to world
        // space as the seek target.
        var nextTarget = new Vector3(
            UnityEngine.Random.Range(-props.seekBounds.x, props.seekBounds.x),
            props.idleTargetYOffset + UnityEngine.Random.value,
            UnityEngine.Random.Range(-2f, -2f + -props.seekBounds.z)
        );

        headlookSeekTargetPos = transform.TransformPoint(nextTarget);
    }

    public bool MouseIdle()
    {
        float timeout = props.mouseIdleTimeout;

        // On mobile the idle timeout is halved, so a 4 s setting becomes 2 s.
        if (Main.isMobile)
        {
            timeout /= 2f;
        }
        
        if (Time.time - mouseLastMovedTime > timeout)
        {
            return true;
        }

        return false;
    }

    // ==========================
    // === Tile state machine ===
    // ==========================

    void Sleeping_Enter()
    {
        // Restores the sleeping visuals, disables petting and the custom cursor, drops head-look
        // weight at once rather than easing it, and stops listening for and hides the speech
        // bubble.
        catAnimator.SetBool(AWAKE, false);
        particleZzzs.SetActive(true);
        fanfare.SetActive(false);
        isActivated = false;
        actorLocator.hasCustomCursor = false;

        headlookWeight = 0;
        headlookTargetWeight = 0;

        gospelPModel.renWantsToTalk.Unbind(OnWantsToTalk);
        OnWantsToTalk(false);

        agent.SetVariableValue(VAR_CAT_STATES_ID, CatStates.Sleeping);
    }


    void Sleeping_OnActivated(bool isActivated)
    {
        // Only an activation moves the sleeping cat on to Ticking; Sleeping_Exit then sets the
        // awake visuals.
        if (isActivated)
        {
            fsm.ChangeState(States.Ticking);
        }
    }

    void Sleeping_Exit()
    {
        catAnimator.SetBool(AWAKE, true);
        particleZzzs.SetActive(false);
        fanfare.SetActive(true);
        isActivated = true;
        actorLocator.hasCustomCursor = true;

        // Speech bubble visibility follows renWantsToTalk only while out of Sleeping;
        // Sleeping_Enter unbinds it again.
        gospelPModel.renWantsToTalk.Bind(OnWantsToTalk);
    }

    void Ticking_Enter()
    {
        catAnimator.SetBool(PLAYING, true);
        
        agent.SetVariableValue(VAR_CAT_STATES_ID, CatStates.Ticking);

        // Seeds the count so the heartbeat call below keeps the current pose: with TickTock true
        // the count goes from 0 to 1, odd, and TickTock stays true; with it false the count goes
        // from 1 to 2, even, and it stays false. Later beats alternate it.
        heartbeatCount = catAnimator.GetBool(TICK_TOCK) ? 0 : 1;
        Ticking_OnHeartbeat(0);
        headlookTargetWeight = props.headlookPlayingWeight;
        // While playing, the head looks fully at source 0 and not at the others.
        SetLookWeight(0, 1f);
    }

    void Ticking_OnHeartbeat(int beat)
    {
        heartbeatCount++;
        heartbeatCount = heartbeatCount;
        // Even counts set TickTock false, odd counts set it true.
        bool ticktock = (heartbeatCount % 2 == 0);
        catAnimator.SetBool(TICK_TOCK, !ticktock);
    }
    
    void Ticking_OnActivated(bool isActivated)
    {
        if (!isActivated)
        {
            fsm.ChangeState(States.Sleeping);
        }            
    }

    void Ticking_OnPlaying(bool isPlaying)
    {
        if (!isPlaying)
        {
            // Losing playback while active moves to Distract, which raises head-look weight to 1
            // and gives the agent the Idle state.
            fsm.ChangeState(States.Distract);
        }
    }

    void Ticking_Exit()
    {
        
    }

    void Distract_Enter()
    {
        agent.SetVariableValue(VAR_CAT_STATES_ID, CatStates.Idle);
        headlookTargetWeight = 1f;
    }

    void Distract_OnHeartbeat(int beat)
    {
        // Any heartbeat during Distract returns the cat to Ticking.
        fsm.ChangeState(States.Ticking);
    }

    void Distract_OnPlaying(bool isPlaying)
    {
        if (isPlaying)
        {
            fsm.ChangeState(States.Ticking);
        }
    }

    void Distract_OnActivated(bool isActivated)
    {
        if (!isActivated)
        {
            fsm.ChangeState(States.Sleeping);
        }
    }

    void Distract_Exit()
    {
        // Leaving Distract restores the playing head-look weight.
        headlookTargetWeight = props.headlookPlayingWeight;
    }

    private void OnBPMChanged(float bpm)
    {
        // Animator speed is beats per second: 120 BPM gives 2.
        float animSpeed = bpm / 60f;
        catAnimator.SetFloat(SPEED, animSpeed);
    }

    private void OnCompleteChanged(bool isComplete)
    {
        Refresh();
    }

    private void OnIsOnChanged(bool isOn)
    {
        
        Refresh();
    }

    private void OnPlayingChanged(bool isPlaying)
    {
        // These handlers forward behaviour changes to the state machine, which calls the current
        // state's handler for that event if it has one.
        fsm.Driver.OnPlaying.Invoke(isPlaying);
    }

    private void OnActivated(bool activated)
    {
        fsm.Driver.OnActivated.Invoke(activated);
    }

    private void OnHeartbeat(int beat)
    {
        fsm.Driver.OnHeartbeat.Invoke(beat);
    }

    void Refresh()
    {
        var behaviour = tile.Behaviour as TileOutBehaviour;
        if (behaviour != null)
        {
            bool isOn = behaviour.isOn.ValueReal;
        }
    }

    private void OnWantsToTalk(bool renWantsToTalk)
    {
        speechBubble.SetVisible(renWantsToTalk);
    }

    private void OnSpeechBubbleTriggerd()
    {
        viewController.ShowRenSpeech();
    }

    private IEnumerator FadeOutPurring()
    {
        // The fade waits one frame, then sets t to elapsed time over props.sfxPurrFadeDur and
        // scales the start volume by the ease curve, ending once t reaches 1.
        sfxPurrFadeStartTime = Time.time;
        yield return null;
        float t = 0f;

        while (t < 1f)
        {
            t = (Time.time - sfxPurrFadeStartTime) / props.sfxPurrFadeDur;
            sfxPurring.volume = sfxPurrStartVol * props.sfxPurrFadeOutEase.Evaluate(t);
            yield return null;
        }

        // The purr is deactivated and its volume restored for the next rub.
        sfxPurring.gameObject.SetActive(false);
        sfxPurring.volume = sfxPurrStartVol;
    }
}
