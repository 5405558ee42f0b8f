/*
 * Animates a node's core up and down with the notes of its timeline, and spawns a particle effect
 * while it plays. A state machine with Resting, Playing and Cooldown states receives play, stop
 * and timeline events through Driver. Each state's handlers move the core between heights derived
 * from note pitch. OnAttach subscribes only for actors whose behaviour has a timeline; OnRemove
 * undoes those subscriptions and returns the particle object to the pool.
 */
using MonsterLove.StateMachine;
using UnityEngine;

public class NodeCore : MonoBehaviour, IActorGraphic {
    private enum States {
        Resting,
        Playing,
        Cooldown
    }

    public NodeCoreParams config;

    private StateMachine<States, Driver> _fsm;
    private StateDispatcher<States, float> aotStub1;
    private Vector3 debugPos = Vector3.zero;
    private float debugT;

    private Transform trans;
    private Node node;
    private ParticleSheetAnimator particles;
    private Transform particlesTrans;
    private int currNoteIndex, prevNoteIndex;

    void Awake() {
        trans = transform;
        _fsm = new StateMachine<States, Driver>(this);
    }

    public void Reset() {
        _fsm.ChangeState(States.Resting);
    }

    public void OnAttach(IActor actor) {
        // Actors without a timeline get no subscriptions, so their core only rests.
        if(actor.Hub.Behaviour is INodeBehaviourTimeline) {
            node = actor.GetActorAs<Node>();
            actor.Hub.playing.BindReal(OnPlayingChanged);
            (actor.Hub.Behaviour as INodeBehaviourTimeline)?.Timeline.valPerc.BindReal(OnTimelineUpdated);
        }

        // Resetting to Resting puts the core at rest height whatever state it was in before.
        Reset();
    }

    public void OnRemove(IActor actor) {
        if (actor.Hub.Behaviour is INodeBehaviourTimeline) {
            node = null;
            actor.Hub.playing.UnbindReal(OnPlayingChanged);
            (actor.Hub.Behaviour as INodeBehaviourTimeline)?.Timeline.valPerc.UnbindReal(OnTimelineUpdated);
        }

        if(particlesTrans != null) {
            // Returns the pooled particle object spawned in Playing_Enter, if it is still
            // referenced.
            PoolManager.ReleaseObject(particlesTrans.gameObject);
        }
    }

    /// <summary>
    /// Forwarded through Driver so the handler of the current state runs; for example, Resting
    /// defines no OnStop handler here.
    /// </summary>
    void OnPlayingChanged(bool isPlaying) {
        if(isPlaying) {
            _fsm.Driver.OnPlay.Invoke();
        }
        else {
            _fsm.Driver.OnStop.Invoke();
        }
    }

    void OnTimelineUpdated(float t) {
        _fsm.Driver.OnTimeline.Invoke(t);
    }

    #region Resting
    /// <summary>
    /// Places the core at rest height and forgets the particle references.
    /// </summary>
    void Resting_Enter() {
        trans.localPosition = new Vector3(0f, config.restHeight, 0f);
        particlesTrans = null;
        particles = null;
    }

    void Resting_OnPlay() {
        _fsm.ChangeState(States.Playing);
    }
    #endregion

    #region Playing
    void Playing_Enter() {
        // Spawned at the core's position; Playing_OnTimeline then moves it along with the core.
        var particleInstance = PoolManager.SpawnObject(config.particlePrefab, trans.position, Quaternion.identity);
        particlesTrans = particleInstance.transform;
        particles = particlesTrans.GetComponent<ParticleSheetAnimator>();

        // -1 means no note yet, so the first note found counts as a change and the start height
        // falls back to rest height.
        currNoteIndex = -1;
        prevNoteIndex = -1;
    }

    void Playing_OnStop() {
        _fsm.ChangeState(States.Cooldown);
    }

    void Playing_OnTimeline(float t) {
        int noteIndex = GetNoteIndex(t, node);

        // A new note index pings the particles at the current tempo and shifts the old note into
        // prevNoteIndex. The core then eases from the previous note's height to the new one.
        if(noteIndex != currNoteIndex) {
            particles.Ping(Metronome.BPM);
            prevNoteIndex = currNoteIndex;
            currNoteIndex = noteIndex;
        }

        var startPos = trans.localPosition;
        var endPos = trans.localPosition;
        startPos.y = prevNoteIndex > -1 ? GetY(node.GetNote(prevNoteIndex), config.startHeight, config.endHeight) : config.restHeight;
        endPos.y = noteIndex >= 0 ? GetY(node.GetNote(noteIndex), config.startHeight, config.endHeight) : config.restHeight;

        debugT = t;
        // The ease is evaluated at t itself; for example, t 0.5 gives the curve value at 0.5 as
        // the blend between the two heights.
        trans.localPosition = Vector3.Lerp(startPos, endPos, config.ease.Evaluate(t));

        if (particlesTrans != null) {
            particlesTrans.transform.position = trans.position;
        }
    }
    #endregion

    #region Cooldown
    void Cooldown_Enter() { }

    /// <summary>
    /// Eases from rest height toward the current note's height.
    /// </summary>
    void Cooldown_OnTimeline(float t) {
        int noteIndex = GetNoteIndex(t, node);

        var startPos = trans.localPosition;
        var endPos = trans.localPosition;
        startPos.y = config.restHeight;
        endPos.y = noteIndex >= 0 ? GetY(node.GetNote(noteIndex), config.startHeight, config.endHeight) : config.restHeight;

        debugT = t;
        trans.localPosition = Vector3.Lerp(startPos, endPos, config.ease.Evaluate(t));

        // Returns to Resting once the timeline value passes 1.9.
        if(t > 1.9f) {
            _fsm.ChangeState(States.Resting);
        }
    }

    /// <summary>
    /// Playing again during cooldown re-enters Playing, which spawns a new particle object.
    /// </summary>
    void Cooldown_OnPlay() {
        _fsm.ChangeState(States.Playing);
    }
    #endregion


    /// <summary>
    /// Maps note 36 to startHeight and note 96 to endHeight, clamping outside that range; for
    /// example, note 66 gives the midpoint.
    /// </summary>
    private static float GetY(int note, float startHeight, float endHeight) {
        float noteT = Mathf.InverseLerp(36f, 96f, note);
        return Mathf.Lerp(startHeight, endHeight, noteT);
    }

    /// <summary>
    /// Finds the note that started most recently at or before t, with each start taken as a
    /// fraction of node.Length, and returns -1 if none has started. For example, with Length 16 and
    /// notes starting at 0, 4 and 8, t 0.4 gives start fractions 0, 0.25 and 0.5, so the note at 4
    /// (index 1) wins.
    /// </summary>
    public static int GetNoteIndex(float t, Node node) {
        float nearest = 10;
        int nearestIndex = -1;

        for(int i = 0; i < node.notes.Count; i++) {
            var note = node.notes[i];
            var diff = (float)note.start / (float)node.Length;
            if(diff <= t) {
                var loopt = t - diff;
                // Using <= means that among notes with the same start, the later index wins.
                if(loopt <= nearest) {
                    nearest = loopt;
                    nearestIndex = i;
                }
            }
        }

        return nearestIndex;
    }

    /// <summary>
    /// Holds the events the state machine routes to the current state's handlers.
    /// </summary>
    private class Driver {
        public StateEvent OnPlay;
        public StateEvent OnStop;
        public StateEvent<float> OnTimeline;
    }
}
