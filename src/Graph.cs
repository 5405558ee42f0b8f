/*
 * Builds a graph from hubs and the edges they list, then runs it tick by tick: pulses travel along
 * edges, hubs are marked in dependency order, and marked hubs trigger their actors. StartWalk must
 * come before WalkGraph, and WalkGraph does nothing once the walk has ended. Each tick, WalkGraph
 * calls ExecuteWalk to advance pulses and mark hubs, and EvaluateWalk then spawns pulses, triggers
 * hubs and retires finished pulses. StopWalk resets hubs, edges and pulses. ScoreGraph runs the
 * same cycle offline, storing each step's triggered nodes as a bitset in results and their actors
 * in timeline. It then uses Brent's cycle detection (power, lamda, tortoise, hare) to find the
 * loop length lamda and the loop start mu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class Graph {
    /// <summary>
    /// Hub indices serve as bit positions in the flag sets, and each timeline slot is created with
    /// this capacity; ScoreGraph only logs an error for an index at or above it.
    /// </summary>
    public const int NODE_LIMIT = 256;
    /// <summary>
    /// Cap on scoreNote, so a single ScoreWalk gives up after this many silent ticks.
    /// </summary>
    private const int SCORE_DEPTH_LIMIT = 1000;
    /// <summary>
    /// Bounds the outer search loop in ScoreGraph and each loop that extends results or walks mu
    /// back.
    /// </summary>
    private const int LOOP_LIMIT = 1000;
    /// <summary>
    /// Number of inner-loop starts recorded before StuckInInnerLoop ends the search.
    /// </summary>
    private const int INNER_LOOP_LIMIT = 4;

    public List<Hub> hubs;
    public List<Edge> edges;
    public List<Pulse> pulses;

    /// <summary>
    /// While a score walk runs, CountScoredActor is subscribed here, so every triggered actor goes
    /// straight into the current timeline slot.
    /// </summary>
    public event Action<IActor, int> ActorTriggered;
    public event Action<Node, int> NodeTriggered = (a, b) => { };
    public event Action<Edge, int> EdgeShorted = (a, b) => { };
    public event Action<Pulse, int> PulseBlocked;
    public event Action<Pulse> PulseCreated = (a) => { };
    public event Action<Graph> Destroyed;

    public MonsterLove.Data.PropertyStore<int> graphID = new MonsterLove.Data.PropertyStore<int>(-1);

    private HashSet<int> visitedIslands = new HashSet<int>();
    /// <summary>
    /// Set to auto only while ScoreWalkStart calls StartWalk, then set back.
    /// </summary>
    private MessageBusAutoStart busSyncScore = new MessageBusAutoStart();
    private MessageBus<int> busKillScore = new MessageBus<int>();

    private bool broadcast;

    /// <summary>
    /// lamda is the candidate loop length and mu the index in results where the loop starts.
    /// </summary>
    private int lamda;
    private int mu;
    /// <summary>
    /// power is Brent's current power of two; tortoise and hare are indices into results.
    /// </summary>
    private int power;
    private int tortoise, hare;

    /// <summary>
    /// Aliases timeline[results.Count], the slot for the score step in progress.
    /// </summary>
    private List<IActor> scoredActors;
    /// <summary>
    /// One list of triggered actors per score step; results[k] and timeline[k] describe the same
    /// step.
    /// </summary>
    private List<List<IActor>> timeline;
    /// <summary>
    /// Reused for every score step, with tickTime = scoreNote * beatIncrement.
    /// </summary>
    private Tick scoreTick;
    private int scoreNote;
    private int beatIncrement;

    private GraphScoreData scoreData;

    private readonly int bigIntLength;
    /// <summary>
    /// referenceFlags holds a bit for every hub index; iterationFlags holds the Node indices
    /// triggered in the current step.
    /// </summary>
    private BigInteger referenceFlags;
    private BigInteger iterationFlags;
    /// <summary>
    /// One bitset per score step; a step lasts until at least one actor triggers, so ticks where
    /// nothing triggers are not stored.
    /// </summary>
    private List<BigInteger> results;
    /// <summary>
    /// Values of hare - lamda where a repeating window did not cover every hub.
    /// </summary>
    private List<int> innerLoopMus;
    private StringBuilder referenceScore;
    private StringBuilder iterationScore;

    private bool hasShortCircuit;

    private Tick startTick;
    private Tick lastTick;
    private bool isPlaying;

    private bool dirty;

    public Graph(int id) {
        hubs = new List<Hub>();
        edges = new List<Edge>();
        pulses = new List<Pulse>();
        scoreData = new GraphScoreData();

        // Prefilled with 64 empty slots so timeline[results.Count] can be indexed without
        // extending at first.
        timeline = new List<List<IActor>>(64);
        for (int i = 0; i < timeline.Capacity; i++) {
            timeline.Add(new List<IActor>(Graph.NODE_LIMIT));
        }

        // maxLength is a static member of BigInteger, so every Graph construction sets it again
        // for all instances.
        BigInteger.maxLength = 8;
        referenceFlags = new BigInteger();
        iterationFlags = new BigInteger();
        results = new List<BigInteger>(100);
        referenceScore = new StringBuilder(100);
        iterationScore = new StringBuilder(100);
        innerLoopMus = new List<int>();

        Init(id);
    }


    /// <summary>
    /// Resets every collection in place and keeps the preallocated timeline slots, so a Graph can
    /// be reused; ClearGraph reuses it with id -1.
    /// </summary>
    public void Init(int id) {
        hubs.Clear();
        edges.Clear();
        pulses.Clear();
        // Update leaves perc, hasAllNodes and excludedNodes as they were.
        scoreData.Update(false, 0, 0, 0, false, false, null);
        for (int i = 0; i < timeline.Count; i++) {
            timeline[i].Clear();
        }
        innerLoopMus.Clear();

        broadcast = false;
        lamda = 0;
        mu = 0;
        power = 0;
        tortoise = 0;
        hare = 0;
        if (scoredActors != null) {
            scoredActors.Clear();
        }
        if (visitedIslands != null) {
            visitedIslands.Clear();
        }
        scoreTick = new Tick();
        scoreNote = 0;
        beatIncrement = 0;
        busSyncScore.Clear();
        busKillScore.Clear();

        // Flags are cleared bit by bit up to their current bitCount rather than replaced.
        int bitCount = referenceFlags.bitCount();
        for (uint i = 0; i < bitCount; i++) {
            referenceFlags.unsetBit(i);
        }
        bitCount = iterationFlags.bitCount();
        for (uint i = 0; i < bitCount; i++) {
            iterationFlags.unsetBit(i);
        }

        results.Clear();
        referenceScore.Remove(0, referenceScore.Length);
        iterationScore.Remove(0, iterationScore.Length);

        hasShortCircuit = false;

        startTick = new Tick();
        lastTick = new Tick();
        isPlaying = false;
        dirty = false;

        graphID.Value = id;
    }

    /// <summary>
    /// Init runs before Destroyed fires, so listeners see an emptied graph whose GraphID is already
    /// -1.
    /// </summary>
    public void Destroy() {
        ClearGraph();
        Destroyed.Dispatch(this);
    }

    /// <summary>
    /// A hub already in hubs is ignored, and each edge from EdgesAll is added only once even when
    /// two hubs share it.
    /// </summary>
    public void AddHub(Hub hub) {
        if (!hubs.Contains(hub)) {
            // beatIncrement starts at 0, takes the first non-zero hub Length, and is then only
            // lowered here.
            beatIncrement = beatIncrement == 0 ? hub.Length : Mathf.Min(hub.Length, beatIncrement);

            // Worked example: hubs of Length 480, 240 and 960 added in that order leave
            // beatIncrement at 480, then 240, then 240.
            hubs.Add(hub);
            for (int j = 0; j < hub.EdgesAll.Count; j++) {
                Edge edge = hub.EdgesAll[j];
                if (!edges.Contains(edge)) {
                    edges.Add(edge);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the cached pulses list from every edge's Pulses without duplicates; pulses are
    /// created and destroyed on the edges, so callers refresh this list before they read it.
    /// </summary>
    public void TraverseForPulses() {
        pulses.Clear();
        for (int i = 0; i < edges.Count; i++) {
            for (int j = 0; j < edges[i].Pulses.Count; j++) {
                if (!pulses.Contains(edges[i].Pulses[j])) {
                    pulses.Add(edges[i].Pulses[j]);
                }
            }
        }
    }

    public GraphScoreData ScoreGraph() {
        // With no hubs, the score data is zeroed and returned without walking, and isPlaying is
        // not touched.
        if (hubs.Count < 1) {
            scoreData.excludedNodes.Clear();
            scoreData.hasAllNodes = false;
            scoreData.hasInnerLoop = false;
            scoreData.hasLoop = false;
            scoreData.hasShortCircuit = false;
            scoreData.lamda = 0;
            scoreData.mu = 0;
            scoreData.nodeCount = 0;
            ClearNodeTimeline(timeline);
            scoreData.nodeTimeline = timeline;
            scoreData.perc = 0;

            return scoreData;
        }

        // Brent's setup: power and lamda both start at 1, so the first iteration moves tortoise to
        // 0 and doubles power to 2.
        power = lamda = 1;
        tortoise = 0;
        hare = tortoise;

        scoreData.perc = 0;

        ScoreWalkStart();

        // referenceFlags is rebuilt from every hub index; it is the set a loop must cover before
        // the search accepts it.
        referenceFlags = 0;
        referenceScore.Remove(0, referenceScore.Length);

        for (int i = 0; i < hubs.Count; i++) {
            // An index at or above NODE_LIMIT is only logged, and its bit is still set.
            if (hubs[i].index >= Graph.NODE_LIMIT) {
                Debug.LogError("Trying to play a node with an index above the node limit. This probably means the user has more than NODE_LIMIT of nodes in play");
            }
            referenceFlags.setBit(hubs[i].index);
        }

        bool hasLoop = false;
        bool hasInnerLoop = false;

        int loopCount = 0;

        // Trace: the iterations compare results[0] with [1], then [0] with [2], then move tortoise
        // to 2 and compare [2] with [3]. Each time lamda reaches power, tortoise jumps to hare and
        // power doubles.
        while (!hasLoop && (loopCount++) < LOOP_LIMIT) {
            if (power == lamda) {
                tortoise = hare;
                power *= 2;
                lamda = 0;
            }

            hare++;
            lamda++;


            bool foundNewNodes = false;
            // ScoreWalk adds one result per successful call. A failed call means the walk ended or
            // the depth limit was hit, so the search stops with hasLoop false.
            while (hare > (results.Count - 1)) {
                if (!ScoreWalk()) {
                    foundNewNodes = true;
                    break;
                }
            }
            if (foundNewNodes) {
                break;
            }

            // A match between the tortoise and hare snapshots is only a candidate; the next block
            // checks it against a whole window.
            hasLoop = results[tortoise] == results[hare];
            if (hasLoop) {
                // Confirms the candidate by extending results to hare + lamda entries and
                // comparing windows. For example, hare 6 and lamda 3 compare results[3..5] with
                // results[6..8].
                var reverseLoopTest = hare + lamda;
                var protectInfiniteTest = 0;
                bool walkEnded = false;
                while (results.Count < reverseLoopTest && protectInfiniteTest++ < LOOP_LIMIT) {
                    if (!ScoreWalk()) {
                        hasLoop = false;
                        walkEnded = true;
                        break;
                    }
                }
                if (walkEnded) {
                    break;
                }
                var left = results.GetRange(hare - lamda, lamda);
                var right = results.GetRange(reverseLoopTest - lamda, lamda);
                hasLoop = left.SequenceEqual(right);
            }


            // Takes the union of the loop window's snapshots and marks every hub that appears in
            // it as a loop member, even if the loop is rejected below.
            if (hasLoop) {
                var reverseLoopTestFlags = new BigInteger();
                for (int i = hare - lamda; i < hare; i++) {
                    reverseLoopTestFlags = reverseLoopTestFlags | results[i];
                }

                for (int i = 0; i < hubs.Count; i++) {
                    if (reverseLoopTestFlags.isBitSet(hubs[i].index)) {
                        hubs[i].isLoopMember = true;
                    }
                }

                // A non-zero XOR means the loop's union differs from the full hub set. The loop is
                // then treated as inner: its start is recorded and the search goes on. After four
                // starts, lamda becomes the first gap minus one, at least 1; for example, starts 4
                // and 10 give lamda 5.
                reverseLoopTestFlags = reverseLoopTestFlags ^ referenceFlags;
                if (reverseLoopTestFlags != 0) {
                    hasLoop = false;
                    hasInnerLoop = true;

                    innerLoopMus.Add(hare - lamda);

                    if (StuckInInnerLoop()) {
                        lamda = innerLoopMus[1] - innerLoopMus[0] - 1;
                        lamda = Mathf.Max(lamda, 1);
                        break;
                    }
                }

                // Only a loop that covers every hub ends the search with hasLoop true.
                if (hasLoop) {
                    break;
                }


            }
        }

        // Walks mu back from hare - lamda while each earlier snapshot equals the one lamda later.
        // For example, lamda 3 and hare 9 start mu at 6; if results[5]==results[8] and
        // results[4]==results[7] but results[3]!=results[6], mu ends at 4.
        if (hasLoop || hasInnerLoop) {
            bool existed = true;
            mu = hare - lamda;

            int protectInfiniteTest = 0;
            while (existed && protectInfiniteTest++ < LOOP_LIMIT) {
                if (mu - 1 < 0) {
                    break;
                }
                existed = results[mu - 1] == results[mu - 1 + lamda];
                if (existed) {
                    mu--;
                }
            }
        }

        PrintResults();

        Logger.Log("hasloop", hasLoop, "lamda", lamda, "mu", mu, "sequence length", hare);

        // ScoreWalkEnd must run after the loop search, because it unhooks CountScoredActor and
        // stops the walk.
        ScoreWalkEnd();

        // nodeCount receives hare, the length of the scored sequence, not a number of hubs.
        scoreData.Update(hasLoop, lamda, mu, hare, hasInnerLoop, hasShortCircuit, timeline);
        return scoreData;
    }

    /// <summary>
    /// Returns true once INNER_LOOP_LIMIT inner-loop starts have been recorded.
    /// </summary>
    private bool StuckInInnerLoop() {
        if (innerLoopMus.Count < INNER_LOOP_LIMIT) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// CountScoredActor is subscribed before the walk starts, so triggers are captured from the
    /// first step. StartWalk throws if the graph is already playing.
    /// </summary>
    private void ScoreWalkStart() {
        ActorTriggered += CountScoredActor;

        results.Clear();
        innerLoopMus.Clear();

        ClearNodeTimeline(timeline);
        scoredActors = timeline[0];
        scoreNote = 1;

        busSyncScore.SetAuto(true);

        GraphData graphData = GraphData.Create(new Tick(), false);
        StartWalk(graphData);

        TraverseForPulses();

        busSyncScore.SetAuto(false);
        busKillScore.Clear();
    }

    /// <summary>
    /// Walks one beatIncrement per tick until an actor triggers. With beatIncrement 240 and
    /// scoreNote 1, the ticks are 240, 480 and so on. Returns false if WalkGraph ends the walk or
    /// SCORE_DEPTH_LIMIT is reached.
    /// </summary>
    private bool ScoreWalk() {
        while (scoredActors.Count < 1 && scoreNote < SCORE_DEPTH_LIMIT) {
            TraverseForPulses();
            scoreTick.tickTime = (scoreNote++) * beatIncrement;
            scoreTick.deltaTicks = beatIncrement;

            GraphData graphData = GraphData.Create(scoreTick, false);
            if (!WalkGraph(graphData)) {
                /// Score walk might not work properly if the graph is waiting on async operations to return. It should timeout if the operations take longer than graph note depth.
                return false;
            }

            EvaluateWalk(scoreTick);
        }
        if (scoredActors.Count < 1) {
            Debug.LogWarning("Score walk exceeded Depth limit");
            return false;
        }

        // Only Node actors set bits; other actor types still end the wait but leave no trace in
        // the snapshot.
        iterationFlags = 0;

        // set flags
        for (int i = 0; i < scoredActors.Count; i++) {
            if (scoredActors[i].ActorType == ActorTypes.Node) {
                Node node = scoredActors[i].GetActorAs<Node>();
                iterationFlags.setBit((uint)node.index);
            }
        }

        // detect loops
        BigInteger newFlags = new BigInteger(iterationFlags);
        // The snapshot is stored as a separate instance because iterationFlags is reassigned on
        // the next call.
        results.Add(newFlags);
        // Adds a slot before timeline[results.Count] is indexed; for example, the 64th result adds
        // slot 64.
        if (results.Count >= timeline.Count) {
            ExtendNodeTimeline();
        }
        scoredActors = timeline[results.Count];

        return true;
    }

    private void CountScoredActor(IActor actor, int tick) {
        scoredActors.Add(actor);
    }

    /// <summary>
    /// CountScoredActor is removed first, so nothing triggered during teardown lands in the
    /// timeline.
    /// </summary>
    private void ScoreWalkEnd() {
        ActorTriggered -= CountScoredActor;

        TraverseForPulses();
        for (int i = 0; i < pulses.Count; i++) {
            pulses[i].Destroy();
        }

        GraphData graphData = GraphData.Create(scoreTick, false);
        StopWalk(graphData);

        scoreData.perc = 0;

        isPlaying = false;
    }

    /// <summary>
    /// Throws if a walk is already running. lastTick starts at tickTime -1 so it can never equal a
    /// real tick.
    /// </summary>
    public void StartWalk(GraphData graphData) {
        if (IsPlaying) {
            throw new Exception("Trying to start walk on a graph that's already playing");
        }

        hasShortCircuit = false;

        isPlaying = true;
        startTick = graphData.tick;
        lastTick = new Tick {
            tickTime = -1,
            deltaTicks = 0,
            ahead = 0
        };
    }

    /// <summary>
    /// Uses 960 ticks per measure. If the target falls in a later measure, the result is that
    /// measure's first tick: prev 900 and target 1000 give 960, while prev 1000 and target 1100
    /// give 1100.
    /// </summary>
    public int PredictNextEvent(int prevTick, int targetTick) {
        int prevMeasure = Mathf.FloorToInt(prevTick / 960);
        int tickMeasure = Mathf.FloorToInt(targetTick / 960);

        if (prevMeasure != tickMeasure) {
            return tickMeasure * 960;
        }

        return targetTick;
    }

    /// <summary>
    /// Does nothing while not playing. Once ExecuteWalk reports that nothing is left to do,
    /// isPlaying becomes false and later calls return false until StartWalk runs again.
    /// </summary>
    public bool WalkGraph(GraphData data) {
        if (!isPlaying) {
            return false;
        }

        bool nextTickValid = true;

        // The first tick of a walk is the one equal to startTick; at that tick ExecuteWalk resets
        // every hub behaviour.
        bool isStart = data.tick.tickTime == (startTick.tickTime);
        data.isStart = isStart;

        nextTickValid = nextTickValid && ExecuteWalk(data);

        // perc is the beat index's progress through the loop. With beatIncrement 240 and tick
        // 1920, the beat is 8; with mu 2 and lamda 4 that gives 1.5, clamped to 1.
        float tickValue = Mathf.Floor(data.tick.tickTime / (float)beatIncrement);
        scoreData.perc = Mathf.Clamp01((tickValue - scoreData.mu) / scoreData.lamda);

        lastTick = data.tick;

        isPlaying = nextTickValid;

        return nextTickValid;
    }

    /// <summary>
    /// Advances pulses before marking, so hubs see pulse positions for this tick. The walk
    /// continues while any hub is marked, any timed behaviour is armed, or any pulse remains.
    /// </summary>
    private bool ExecuteWalk(GraphData data) {
        bool anyMarked = false;
        bool anyDelayed = false;

        if (data.isStart) {
            for (int i = 0; i < hubs.Count; i++) {
                hubs[i].Behaviour.Reset(data);
            }
        }

        TraverseForPulses();

        for (int i = 0; i < (pulses.Count); i++) {
            Pulse pulse = pulses[i];
            
            pulse.Walk(data.tick);
            
            if (Main.DebugGraph && !pulse.IsGhost) {
                Debug.LogFormat("{0}_PULSE WALKED islandID {1} t {2} tick {3} edge {4} ", data.tick.tickTime, GraphID, pulse.t, pulse.t * pulse.edge.Distance, pulse.edge.Instance.name);
            }
        }

        for (int i = 0; i < hubs.Count; i++) {
            Hub hub = hubs[i];
            
            anyMarked |= ExecuteMark(hub, data);
        }

        anyDelayed = false;
        for (int i = 0; i < hubs.Count; i++) {
            if (hubs[i].Behaviour is INodeBehaviourTimed && ((INodeBehaviourTimed)hubs[i].Behaviour).TicksRemaining().armed) {
                anyDelayed = true;
                break;
            }
        }
        
        hasShortCircuit = false;
        if (!hasShortCircuit) {
            if (anyMarked || anyDelayed || pulses.Count > 0) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Marks upstream hubs (HubA of each DependenciesIn edge) before this hub. A visited hub
    /// returns its cached Marked, so its Mark runs at most once while Visited stays set.
    /// </summary>
    private bool ExecuteMark(Hub hub, GraphData data) {
        if (hub.Visited) {
            return hub.Behaviour.Marked;
        }

        for (int i = 0; i < hub.DependenciesIn.Count; i++) {
            Edge edge = hub.DependenciesIn[i];
            ExecuteMark(edge.HubA, data);
        }

        hub.Visited = true;
        return hub.Behaviour.Mark(data);
    }

    /// <summary>
    /// For each hub's edges: a shorted edge raises EdgeShorted and is cleared. A marked edge that
    /// is not immediate spawns a pulse unless MurderTest holds, and a marked immediate edge records
    /// the instant. Marked is cleared after the first visit, so an edge shared by two hubs spawns
    /// only from the first one in hubs order.
    /// </summary>
    public void EvaluateWalk(Tick tick) {
        for (int i = 0; i < hubs.Count; i++) {
            Hub hub = hubs[i];

            int incomingInstant = 0;
            int incomingPulse = 0;
            for (int j = 0; j < hub.EdgesAll.Count; j++) {
                Edge edge = hub.EdgesAll[j];

                if (edge.Shorted) {
                    EdgeShorted?.Invoke(edge, tick.tickTime);
                    edge.Shorted = false;
                } else if (edge.Marked) {
                    if (!edge.IsImmediate())
                    {
                        if (hub.MurderTest()) {
                            /// do nothing
                        } else {
                            CreatePulse(edge, tick);
                            incomingPulse++;
                        }
                
                    } else {
                        edge.SetLastMarkedInstant(tick);
                        incomingInstant++;
                    }
                }

                edge.Walk(tick);
                edge.Marked = false;
            }

            hub.Walk(tick);

            // A marked hub triggers when it has no instant inputs, or has instant inputs plus a
            // pulse. Two instant inputs and no pulse do not trigger it; one instant input and one
            // pulse do.
            if (hub.Behaviour.Marked && !hub.MurderTest()) {
                if (incomingInstant == 0 || incomingInstant > 0 && incomingPulse > 0) {
                    hub.SetPlayingTrue(tick);
                    BroadcastHubTriggered(hub, tick.tickTime);
                }
            }
        }

        // Marks are cleared only after every hub has been evaluated, so they never carry over into
        // the next tick.
        for (int i = 0; i < hubs.Count; i++) {
            hubs[i].Behaviour.Marked = false;
        }

        // Refreshed so the new pulses are included. A pulse reaching t 1 becomes a ghost once, and
        // PulseBlocked fires if it was blocked; it is destroyed at RealT 1. The final refresh
        // keeps the list matching the edges.
        TraverseForPulses();
        for (int i = 0; i < pulses.Count; i++) {
            if (pulses[i].t >= 1f && !pulses[i].IsGhost) {
                pulses[i].IsGhost = true;
                if (Main.DebugGraph)
                {
                    Debug.LogFormat("{0}_PULSE COMPLETE islandID {1} t {2} tick {3} edge {4} ", tick.tickTime, GraphID, pulses[i].t, pulses[i].t * pulses[i].edge.Distance, pulses[i].edge.Instance.name);
                }
                if (pulses[i].Blocked) {
                    PulseBlocked?.Invoke(pulses[i], tick.tickTime);

                    if (Main.DebugGraph)
                    {
                        Debug.LogFormat("{0}_PULSE BLOCKED islandID {1} t {2} tick {3} edge {4} ", tick.tickTime, GraphID, pulses[i].t, pulses[i].t * pulses[i].edge.Distance, pulses[i].edge.Instance.name);
                    }
                }
            }
            if (pulses[i].RealT >= 1f) {
                pulses[i].Destroy();
            }
        }
        TraverseForPulses();
    }

    /// <summary>
    /// Destroys the pulses in the list as last refreshed. Each edge is reset once per hub that
    /// lists it, so shared edges are reset twice.
    /// </summary>
    public void StopWalk(GraphData graphData) {
        for (int i = 0; i < hubs.Count; i++) {
            hubs[i].Behaviour.StopWalk(graphData);
            hubs[i].Reset(graphData);
        }

        for (int i = 0; i < pulses.Count; i++) {
            pulses[i].Destroy();
        }

        for (int i = 0; i < hubs.Count; i++) {
            Hub hub = hubs[i];
            for (int j = 0; j < hub.EdgesAll.Count; j++) {
                hub.EdgesAll[j].Reset(graphData);
            }
        }

        isPlaying = false;
    }

    /// <summary>
    /// PulseCreated fires before StartWalk, so listeners receive the pulse before it has started
    /// walking.
    /// </summary>
    private Pulse CreatePulse(Edge edge, Tick t) {
        Pulse pulse = new Pulse(edge);
        PulseCreated?.Invoke(pulse);
        pulse.StartWalk(t, 0);
        
        if (Main.DebugGraph) {
            Debug.LogFormat("{0}_PULSE TRIGGER islandID {1} t {2} tick {3} edge {4} ", t.tickTime, GraphID, pulse.t, pulse.t * pulse.edge.Distance, pulse.edge.Instance.name);
        }
        return pulse;
    }

    /// <summary>
    /// Hubs without an Actor are skipped; Node actors also raise NodeTriggered.
    /// </summary>
    private void BroadcastHubTriggered(Hub hub, int tick) {
        if (hub.Actor != null) {
            ActorTriggered.Dispatch(hub.Actor, tick);
            if (hub.Actor.ActorType == ActorTypes.Node) {
                NodeTriggered.Dispatch(hub.Actor.GetActorAs<Node>(), tick);
            }
        }
    }

    public void ClearGraph() {
        Init(-1);
    }

    public void ExtendNodeTimeline() {
        timeline.Add(new List<IActor>(NODE_LIMIT));
    }

    public bool HasShortCircuit {
        get { return hasShortCircuit; }
    }

    public int GraphID {
        get { return graphID.Value; }
    }

    public bool IsPlaying {
        get { return isPlaying; }
    }

    public GraphScoreData ScoreData {
        get { return scoreData; }
    }

    /// <summary>
    /// Stops at the first empty slot, relying on slots being filled in order; slots after an empty
    /// one are left as they are.
    /// </summary>
    private void ClearNodeTimeline(List<List<IActor>> target) {
        for (int i = 0; i < target.Count; i++) {
            if (target[i].Count <= 0) {
                break;
            }
            target[i].Clear();
        }
    }

    /// <summary>
    /// Logs each snapshot as a list of hub indices; empty snapshots are left out.
    /// </summary>
    private void PrintResults() {
        string flagString = string.Empty;
        for (int i = 0; i < results.Count; i++) {
            string res = FlagsToString(results[i]);
            if (res.Length > 0) {
                flagString = flagString + res + ", ";
            }
        }
        Debug.Log(flagString);
    }

    /// <summary>
    /// Only indices of hubs in this graph are listed, so stray bits do not appear.
    /// </summary>
    private string FlagsToString(BigInteger flags) {
        string contents = string.Empty;
        for (int i = 0; i < hubs.Count; i++) {
            if (flags.isBitSet(hubs[i].index)) {
                contents = contents + hubs[i].index.ToString() + " ";
            }
        }
        return contents;
    }

    private void PrintGraph() {
        string output = "nodes";
        for (int i = 0; i < hubs.Count; i++) {
            IActor actor = hubs[i].Actor;
            if (actor.ActorType == ActorTypes.Node) {
                Node node = hubs[i].Actor.GetActorAs<Node>();
                output += "\n\t node " + i.ToString() + " " + node.NodeType.ToString();
            }
            if (actor.ActorType == ActorTypes.Tile) {
                Tile tile = hubs[i].Actor.GetActorAs<Tile>();
                output += "\n\t tile " + i.ToString() + " " + tile.TileType.ToString();
            }

            for (int j = 0; j < hubs[i].EdgesAll.Count; j++) {
                // IndexOf gives -1 when HubB is not in this graph's hubs.
                output += "\n\t\t edge, target node " + hubs.IndexOf(hubs[i].EdgesAll[j].HubB).ToString();
                List<Pulse> pulses = hubs[i].EdgesAll[j].Pulses;
                for (int k = 0; k < pulses.Count; k++) {
                    Pulse pulse = pulses[k];
                    output += "\n\t\t\t pulse:"
                        + " t " + pulse.t
                        + " realT " + pulse.RealT
                        + " isGhost " + pulse.IsGhost;
                }
            }
        }
        Debug.Log(output);
    }

    public int AggregateCount() {
        return -1;
    }
}
