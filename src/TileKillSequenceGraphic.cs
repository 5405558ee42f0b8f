/*
 * Scene view of a kill-sequence tile. It shows a column of segments, one per sequence entry, that
 * ratchets down as the behaviour counts down, together with a ring fill, a background colour and a
 * label. A state machine with Idle, Running, Failed and Completed states is driven by two inputs:
 * value changes from the behaviour's dataVO, forwarded by OnDataChanged, and Unity's per-frame
 * Update. OnAttach binds to the behaviour and builds the segments through Redraw, which runs again
 * whenever the sequence changes. Running binds count and perc only while it lasts, and Completed
 * replays the remaining ratchet motion from the last percentage seen while Running.
 */
using Cadence.Tiles;
using MonsterLove.StateMachine;
using System;
using System.Collections.Generic;
using Febucci.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TileKillSequenceGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider
{
    public TileKillSequenceProps props;

    /// <summary>
    /// Redraw spawns copies of this prefab from the pool under movingColumn and releases them back
    /// to it.
    /// </summary>
    public TileKillSequenceSegment segmentPrefab;
    public Transform movingColumn;
    public Transform cap;
    public Image skull;

    public TextMeshProUGUI label;
    public Image labelEmpty;
    public Image ringCountdown;
    public Image bgImage;


    [InspectorButton("TriggerFailFX")]
    public bool _debugParticles;

    private Tile tile;
    private TileKillSequenceBehaviour behaviour;

    private KeyCode[] keyCodeValues;
    /// <summary>
    /// Rest height of the column, captured in Awake. Every ratchet offset and the Idle reset are
    /// measured from it.
    /// </summary>
    private float movingStartY;
    private StateMachine<States, Driver> fsm;

    /// <summary>
    /// The last perc applied while Running. Completed_Update counts down from this value.
    /// </summary>
    private float runningLastSeenPerc;
    private float completedStartTime;
    private float failStartTime;
    /// <summary>
    /// Set when cooldown arrives before completion, so Completed still has ratchet motion left to
    /// play.
    /// </summary>
    private bool hasPendingAnim;

    private StateDispatcher<States, TileKillSequenceBehaviour.Values> aotStub1;

    private enum States {
        Idle,
        Running,
        Failed,
        Completed
    }

    /// <summary>
    /// Event slots that the state machine routes to the handler of the active state with the
    /// matching suffix, such as Running_OnValuesChanged.
    /// </summary>
    private class Driver {
        public StateEvent<TileKillSequenceBehaviour.Values> OnValuesChanged;
        public StateEvent Update;
    }

    private void Awake() {
        keyCodeValues = ( KeyCode[] )Enum.GetValues(typeof( KeyCode ));

        movingStartY = movingColumn.localPosition.y;
        labelEmpty.gameObject.SetActive( false );
        
        fsm = new StateMachine<States, Driver>(this);       
        // Entering Idle runs Idle_Enter, which puts the column at its start height.
        fsm.ChangeState( States.Idle );
    }

    public void OnAttach( Tile tile ) {
        this.tile = tile;
        if( behaviour == null ) {
            behaviour = tile.Behaviour as TileKillSequenceBehaviour;
            behaviour.dataVO.BindReal( OnDataChanged );
            behaviour.detectedGraphID.BindReal( OnGraphIDChanged );
            behaviour.SequenceChanged += OnSequenceChanged;
        }

        // Redraw runs on every attach, even when the bindings already exist, so the segments match
        // the current sequence.
        Redraw();
    }


    void OnDataChanged( TileKillSequenceBehaviour.Values dataVO ) {
        // Every data change goes through the state machine, so only the handler of the current
        // state reacts.
        fsm.Driver.OnValuesChanged.Invoke( dataVO );
    }

    //
    // State: Idle
    //
    void Idle_Enter() {
        bgImage.color = props.colors.bgIdle;

        skull.gameObject.SetActive( true );
        label.gameObject.SetActive( false );
        ringCountdown.gameObject.SetActive( false );

        // reset m column
        movingColumn.transform.localPosition = new Vector3( 0, movingStartY, 0 );
        // reset all segments
        for( int i = 0; i < segments.Count; i++ ) {
            // A duration of 0 snaps each segment open with no crossfade.
            segments[ i ].AnimOpen( 0 );
        }
    }

    private void Idle_OnValuesChanged( TileKillSequenceBehaviour.Values dataVO ) {
        // triggered is checked first, so data with both triggered and activated set starts Running
        // rather than Failed.
        if( dataVO.triggered ) {
            fsm.ChangeState( States.Running );
        }
        else if( dataVO.activated ) {
            fsm.ChangeState( States.Failed );
        }
    }
    //
    // State: Running
    //
    void Running_Enter() {
        bgImage.color                = props.colors.bgRunning;
        skull.gameObject.SetActive( false );
        label.gameObject.SetActive( true );
        ringCountdown.gameObject.SetActive( true );
        ringCountdown.color          = props.colors.ringRunning;
        // These bindings last only while Running; Running_Exit removes both.
        behaviour.count.BindReal( Running_OnCountChanged );
        behaviour.perc.BindReal( Running_OnPercChanged );
        hasPendingAnim = false;
    }

    void Running_OnCountChanged( int count ) {

        // Counts out of range are ignored, so segments[count] never reads past the list.
        if( count < 0 || count >= segments.Count ) {
            return;
        }

        // A count of 0 marks a new pass: every segment reopens before the first one closes.
        if( count == 0 ) {
            for( int i = 0; i < segments.Count; i++ ) {
                segments[ i ].AnimOpen( GetSixteenthDuration() );
            }
        }

        segments[ count ].AnimClosed( GetSixteenthDuration() );
    }

    void Running_OnPercChanged( float t ) {
        // ring
        ringCountdown.fillAmount = t;

        // rachet
        int count = behaviour.count.ValueReal;
        // segT is the progress through the current segment. With 4 entries, t 0.6 and count 1, it
        // is 4 × 0.4 − 1 = 0.6. The clamp keeps it within 0 to 1.
        float segT = Mathf.Clamp01((behaviour.GetSequence().Count * (1 - t)) - count);

        // bg flash for last one
        if( segT < 0.25f ) {
            bgImage.color = props.colors.bgPulsed;
        }
        else {
            bgImage.color = props.colors.bgRunning;
        }

        // The column moves only between ratchetStartT and ratchetEndT of each segment. The curve
        // blends from this segment's height to the next one, and LerpUnclamped lets the curve
        // overshoot.
        float rachetT = Mathf.InverseLerp( props.ratchetStartT, props.ratchetEndT, segT );
        // Each count steps the column down by one increment. With an increment of 0.2 and count 2,
        // aY is start − 0.4 and bY is start − 0.6.
        float aY        = movingStartY + ( count * -props.segmentYIncrement );
        float bY        = movingStartY + ( ( count + 1 ) * -props.segmentYIncrement );
        float newY      = Mathf.LerpUnclamped( aY, bY, props.rachetDown.Evaluate( rachetT ) );
        movingColumn.transform.localPosition = new Vector3( 0, newY, 0 );

        runningLastSeenPerc = behaviour.perc.ValueReal;
    }

    private void Running_OnValuesChanged( TileKillSequenceBehaviour.Values dataVO ) {
        // activated takes precedence over cooldown, and cooldown takes precedence over a dropped
        // trigger.
        if( dataVO.activated ) {
            fsm.ChangeState( States.Failed );
        }
        else if( dataVO.cooldown ) {
            // Only when cooldown arrives before completion does Completed play out the remaining
            // ratchet. Otherwise the column stays where it is.
            hasPendingAnim = !dataVO.completed;
            fsm.ChangeState( States.Completed );
        }
        else if( !dataVO.triggered ) {
            fsm.ChangeState( States.Idle );
        }
    }

    void Running_Exit() {
        behaviour.count.UnbindReal( Running_OnCountChanged );
        behaviour.perc.UnbindReal( Running_OnPercChanged );
    }

    //
    // State: Failed
    void Failed_Enter() {
        bgImage.color = props.colors.bgFailed;
        skull.gameObject.SetActive( false );
        label.gameObject.SetActive( true );
        ringCountdown.gameObject.SetActive( false );

        // Start time of the flash cycle used by Failed_Update.
        failStartTime = Time.time;

        // segment fail anim
        int count = behaviour.count.ValueReal;
        // count comes straight from the behaviour; out-of-range values skip the segment anim only.
        if( count >= 0 && count < segments.Count ) {
            segments[ count ].AnimExplode();
        }

        // trigger a pulse change in the main audio bus
        Main.GetManager<AudioManager>().PlayError();

        // VFX
        PoolManager.SpawnObject(
            props.killFxPrefab, 
            transform.position + Vector3.up * props.killFxYOffset, 
            Quaternion.identity
        );
    }

    public void TriggerFailFX()
    {
        PoolManager.SpawnObject(
            props.killFxPrefab, 
            transform.position + Vector3.up * props.killFxYOffset, 
            Quaternion.identity
        );
    }


    void Failed_Update() {
        
        // The modulo repeats the cycle. With failFlashDuration 0.5 and 1.2 s elapsed, elapsedTime
        // is 0.2 and t is 0.4.
        float elapsedTime = ( Time.time - failStartTime ) % props.failFlashDuration;
        float t           = Mathf.InverseLerp( 0, props.failFlashDuration, elapsedTime );

        // For the first failFlashHigh fraction of each cycle, the failed colour shows. For the
        // rest of the cycle, the colours swap and the label turns white.
        if( t < props.failFlashHigh ) {
            bgImage.color    = props.colors.bgFailed;
            label.color      = props.colors.bgRunning;
        }
        else {
            bgImage.color          = props.colors.bgRunning;
            label.color            = Color.white;
        }
    }
    private void Failed_OnValuesChanged( TileKillSequenceBehaviour.Values dataVO ) {
        // A new trigger restarts Running. Failed persists while either activated or cooldown
        // holds.
        if( dataVO.triggered ) {
            fsm.ChangeState( States.Running );
        }
        else if( !dataVO.activated && !dataVO.cooldown ) {
            fsm.ChangeState( States.Idle );
        }
    }

    void Failed_Exit() {
        // Every segment is reset, not only the one that exploded.
        for( int i = 0; i < segments.Count; i++ ) {
            segments[ i ].AnimExplodeReset();
        }
        label.color = Color.white;
    }

    void Completed_Enter() {
        completedStartTime = Time.time;
        // count and perc are no longer bound here, so Completed_Update drives any remaining motion
        // itself.
        ringCountdown.color = props.colors.ringIdle;
    }

    void Completed_Update() {
        if( !hasPendingAnim ) {
            return;
        }

        int seqCount = behaviour.GetSequence().Count;
        // The replay runs at one beat per segment. With BPM 120 and 4 entries, it lasts 0.5 × 4 =
        // 2 s, so t falls by 0.5 each second.
        float duration = ( 60f / (float)Metronome.BPM ) * seqCount;
        float t = runningLastSeenPerc - (( Time.time - completedStartTime ) / duration );
        t = Mathf.Clamp01( t );

        float segDinominator = 1f / seqCount;
        // finalT is the perc at the end of the current segment. For count 1 of 4 it is 1 − 2 ×
        // 0.25 = 0.5, and t is held there once it gets that low.
        float finalT = 1f - (( behaviour.count.ValueReal + 1 ) * segDinominator );

        if( t > finalT ) {
            Running_OnPercChanged( t );
        }
        else {
            Running_OnPercChanged(finalT);
        }

    }

    void Completed_OnPercChanged( float t ) {
        Running_OnPercChanged( t );
    }

    void Completed_OnValuesChanged( TileKillSequenceBehaviour.Values dataVO ) {
        // activated takes precedence over a new trigger, and Completed holds while cooldown stays
        // on.
        if( dataVO.activated ) {
            fsm.ChangeState( States.Failed );
        }
        else if( dataVO.triggered ) {
            fsm.ChangeState( States.Running );
        }
        else if( !dataVO.cooldown ) {
            fsm.ChangeState( States.Idle );
        }
    }

    private float GetSixteenthDuration()
    {
        // A sixteenth is a quarter of a beat: at BPM 120 it is 60 / 480 = 0.125 s.
        return 60f / ( Metronome.BPM * 4f );
    }

    public ITileBehaviour TileBehaviour { get { return behaviour; } }

    public void OnRemove( Tile tile ) {
        // This undoes the three bindings made in OnAttach. The state machine and the segments are
        // left as they are.
        if( behaviour != null ) {
            behaviour.dataVO.UnbindReal( OnDataChanged );
            behaviour.SequenceChanged -= OnSequenceChanged;
            behaviour.detectedGraphID.UnbindReal( OnGraphIDChanged );
        }
        behaviour = null;
        this.tile = null;
    }

    public void OnClicked() {
    }


    public void OnRub() {
        throw new NotImplementedException();
    }

    void Update() {
        // Only Failed and Completed define an Update handler.
        fsm.Driver.Update.Invoke();
    }

    private void OnSequenceChanged() {
        Redraw();
    }

    void Redraw() {
        List<string> sequence = behaviour.GetSequence();

        int segCount = sequence.Count;

        // Step 1: Remove excess segments (in reverse to avoid index issues)
        for( int i = segments.Count - 1; i >= segCount; i-- ) {
            TileKillSequenceSegment removed = segments[ i ];
            segments.RemoveAt( i );
            // Removed segments go back to the pool rather than being destroyed.
            PoolManager.ReleaseObject( removed.gameObject );
        }

        // Step 2: Add or update remaining segments
        for( int i = 0; i < segCount; i++ ) {
            if( i >= segments.Count ) {
                GameObject newObj = PoolManager.SpawnObject( segmentPrefab.gameObject );
                TileKillSequenceSegment newSeg = newObj.GetComponent<TileKillSequenceSegment>();
                // Parenting with worldPositionStays false keeps the prefab's local layout, so the
                // segment moves with the column.
                newObj.transform.SetParent( movingColumn, false );
                segments.Add( newSeg );
            }

            var seg = segments[ i ];
            seg.SetTrigger( sequence[ i ] );

            // Segments stack upward from the column origin, one increment apart.
            var newPos = new Vector3( 0, props.segmentYIncrement * i, 0 );
            seg.transform.localPosition = newPos;
        }

        // cap
        var capPos = cap.localPosition;
        // The cap sits one increment above the top segment.
        capPos.y = props.segmentYIncrement * segCount;
        cap.localPosition = capPos;

        // ring
        ringCountdown.sprite =
        props.ringImages[ Mathf.Clamp( sequence.Count - 1, 0, props.ringImages.Length - 1 ) ];
    }

    private void OnGraphIDChanged( string id ) {
        label.text = id;
        // The empty-label marker shows when no graph id is detected.
        labelEmpty.gameObject.SetActive( string.IsNullOrEmpty( id ) );
    }

    /// <summary>
    /// Segment views in sequence order, so index i matches count i in the behaviour.
    /// </summary>
    readonly List<TileKillSequenceSegment> segments = new List<TileKillSequenceSegment>( 4 );

    public Vector3 GetEdgeAnchor( Edge edge ) {
        return TileManager.DefaultEdgeProvider( transform, edge, tile );
    }
}
