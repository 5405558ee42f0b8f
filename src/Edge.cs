/*
 * Models a directed link between two hubs as a pair of edges. The hub constructor builds the
 * forward edge, then a mirror edge through the reverse constructor, which registers both edges
 * with their hubs. Callers add pulses to an edge's list, and Walk, called once per tick, drives
 * the playing property from those pulses or, for immediate types, from the last mark time.
 * CheckPulse reports whether a pulse sits at a hub end at a given tick. CheckShortCircuit compares
 * pulse positions before and after the latest update to find head-on meetings with the mirror edge
 * or overtaking on the same edge, and most shared settings are written to both edges of the pair.
 */
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;
using UnityEngine.Events;
using System;
using Debug = UnityEngine.Debug;

public class Edge : IEdgeGraphicProvider
{
    private List<Pulse> pulses;
    private EdgeInstance instance;
    /// <summary>
    /// Holds the edge type as a Kind; EdgeType casts values in and reads them back through
    /// kind.species.
    /// </summary>
    Kind kind;

    public event Action EdgeMarked;

    public bool triplet;
    public bool dotted;

    public event Action<Edge> Destroyed;
    public event Action<Edge> Changed;

    /// <summary>
    /// Forwards to the hub constructor using each node's Hub, so node and hub edges share one
    /// construction path.
    /// </summary>
    public Edge(Node from, Node to, Types edgeType = Types.Default)
        : this(from.Hub, to.Hub, edgeType)
    {
    }

    public enum Types
    {
        Default,
        Forward,
        AntiForward,
        Instant,
        Virtual,
        Kill,
        Map,
        MapMeta
    }

    public static float accuracy = Mathf.Epsilon;

    /// <summary>
    /// Ticked flag that Walk sets only when its computed value changes, then advances every tick.
    /// </summary>
    public TickedProperty<bool> playing = new TickedProperty<bool>(false);
    public PropertyStore<bool> locked = new PropertyStore<bool>(false);

    private bool marked;
    private bool shorted;
    private Vector3 shortCircuitPos;
    /// <summary>
    /// Shared with Reverse through BaseValue; the reverse constructor copies it so both edges start
    /// at the same value.
    /// </summary>
    private int baseValue = 4;

    /// <summary>
    /// HubA, HubB and kind must be set before Reverse is built, because the reverse constructor
    /// reads them to swap the ends and map the type. Hub registration and the hub Destroyed
    /// subscription happen there, with the reverse edge's handler, whose Destroy tears down both
    /// edges.
    /// </summary>
    public Edge(Hub from, Hub to, Types edgeType = Types.Default)
    {
        HubA = from;
        HubB = to;
        kind = (Kind)edgeType;

        Reverse = new Edge(this);
        pulses = new List<Pulse>();
    }

    /// <summary>
    /// Builds the mirror edge with its ends swapped and its type mapped by MapReverseKind, so
    /// Forward gives AntiForward. Each hub receives the edge that leaves it, since HubA here is the
    /// original's HubB.
    /// </summary>
    public Edge(Edge reverse)
    {
        Reverse = reverse;
        HubA = reverse.HubB;
        HubB = reverse.HubA;

        reverse.Reverse = this;
        kind = (Kind)MapReverseKind(reverse.EdgeType);

        HubA.AddEdge(this);
        HubB.AddEdge(Reverse);

        baseValue = reverse.baseValue;

        HubA.Destroyed += HandleNodeDestroyed;
        HubB.Destroyed += HandleNodeDestroyed;

        pulses = new List<Pulse>();
    }

    void HandleNodeDestroyed()
    {
        Destroy();
    }

    /// <summary>
    /// Tears down both directions in order: detach hub handlers, unregister from both hubs, drop
    /// pulses, notify each edge's Destroyed listeners, then clear the shared instance.
    /// </summary>
    public void Destroy()
    {
        RemoveHandlers();
        Reverse.RemoveHandlers();

        HubA.RemoveEdge(this);
        HubB.RemoveEdge(Reverse);

        RemoveAllPulses();
        Reverse.RemoveAllPulses();

        Destroyed.Dispatch(this);
        Reverse.Destroyed.Dispatch(Reverse);

        instance = null;
        Reverse.instance = null;
    }

    private void RemoveHandlers()
    {
        HubA.Destroyed -= HandleNodeDestroyed;
        HubB.Destroyed -= HandleNodeDestroyed;
    }

    /// <summary>
    /// With this default, a tick at time 0 gives 0 - (-3840) = 3840, which is not below 960, so a
    /// freshly reset immediate edge does not play.
    /// </summary>
    private const int LAST_MARKED_DEFAULT = -3840;
    private int lastMarkedInstant = LAST_MARKED_DEFAULT;
    /// <summary>
    /// Immediate edges play for 960 ticks after SetLastMarkedInstant, so an edge marked at 1000
    /// plays through tick 1959. Other edges play while they are not shorted and hold at least one
    /// non-ghost pulse.
    /// </summary>
    public void Walk(Tick tick)
    {
        bool walking = false;

        if (this.IsImmediate())
        {
            walking = (tick.tickTime - lastMarkedInstant < 960);
        }
        else
        {
            walking = (!shorted && Walking);
        }

        if (playing.Value != walking)
        {
            playing.SetValue(walking, tick);
        }
        playing.Update(tick);
    }

    /// <summary>
    /// Resets only playing and the mark time; pulses, Marked and Shorted keep their values.
    /// </summary>
    public void Reset(GraphData graphData)
    {
        playing.Reset(false);
        lastMarkedInstant = LAST_MARKED_DEFAULT;
    }

    public bool Marked
    {
        get { return marked; }
        // Dispatches EdgeMarked on every assignment of true, even if the edge is already marked;
        // this setter does not mirror to Reverse.
        set
        {
            marked = value;
            if (marked)
                EdgeMarked.Dispatch();
        }
    }

    public bool Denied { get; set; }

    public bool Shorted
    {
        get { return shorted; }
        // Writes the field on both edges directly, so a short seen from either direction stops
        // both from walking.
        set
        {
            shorted = value;
            Reverse.shorted = value;
        }
    }

    public Vector3 ShortCircuitPos { get { return shortCircuitPos; } }

    /// <summary>
    /// A pulse already in the list is ignored.
    /// </summary>
    public void AddPulse(Pulse p)
    {
        if (!pulses.Contains(p))
        {
            pulses.Add(p);
        }
    }

    public bool CheckPulse(Node node, bool realTime = false)
    {
        return CheckPulse(node.Hub, realTime);
    }

    /// <summary>
    /// Maps the hub to a tick: HubA means tick 0 and HubB means Distance. Any other hub throws.
    /// </summary>
    public bool CheckPulse(Hub hub, bool realTime = false)
    {
        Pulse stub;

        if (hub == HubA)
        {
            return CheckPulse(0, out stub, realTime);
        }
        else if (hub == HubB)
        {
            return CheckPulse(Distance, out stub, realTime);
        }
        else
        {
            throw new Exception("That node does not reference this edge. Check pulse will always be false");
        }
    }

    /// <summary>
    /// Uses the same hub mapping in audio time and also returns the matched pulse.
    /// </summary>
    public bool CheckPulse(Hub hub, out Pulse pulse)
    {
        if (hub == HubA)
        {
            return CheckPulse(0, out pulse);
        }
        else if (hub == HubB)
        {
            return CheckPulse(Distance, out pulse);
        }
        else
        {
            throw new Exception("That node does not reference this edge. Check pulse will always be false");
        }
    }

    public bool CheckPulse(int destTick)
    {
        Pulse stub;
        return CheckPulse(destTick, out stub);
    }

    /// <summary>
    /// Check whether a pulse is at <param name="destTick"/>
    /// </summary>
    /// <param name="destTick"> the tick we want to check.</param>
    /// <param name="pulse"> the pulse retrieved.</param>
    /// <param name="realTime"> whether <param name="destTick"/> is in AudioTime or RealTimeTime.</param>
    /// <returns></returns>
    private bool CheckPulse(int destTick, out Pulse pulse, bool realTime = false)
    {
        pulse = null;
                
        // Immediate edges ignore the tick and report Marked.
        if (IsImmediate())
        {
            return Marked;
        }
        // WalkingReal counts ghost pulses too, so an edge holding only ghosts is still scanned.
        if (!WalkingReal)
        {
            return false;
        }


        for (int i = 0; i < pulses.Count; i++)
        {
            var tmpPulse = pulses[i];
            if (!realTime)
            {
                // In audio time, ghosts are skipped and the first pulse whose walkedTicks equals
                // the tick exactly is returned.
                if (!tmpPulse.IsGhost && pulses[i].walkedTicks == destTick)
                {
                    pulse = tmpPulse;
                    return true;
                }
            }
            else
            {
                // In real time, realTicks is compared, ghosts are included and pulse stays null.
                if (pulses[i].realTicks == destTick)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Base length is 4f/4*960 = 960 ticks. Triplet gives round(960*2/3) = 640, dotted gives
    /// round(960*1.5) = 1440, and both give 640*1.5 = 960. The triplet and dotted flags belong to
    /// each edge and are not copied to Reverse.
    /// </summary>
    public int Distance
    {
        get
        {
            int arbitraryMeasurement = 4;

            int distance = Mathf.RoundToInt(4f / arbitraryMeasurement * 960f);

            if (triplet)
                distance = Mathf.RoundToInt((float)distance * 2f / 3);
            if (dotted)
                distance = Mathf.RoundToInt((float)distance * 1.5f);

            return distance;
        }
    }

    public int BaseValue
    {
        get { return baseValue; }
        set
        {
            baseValue = value;
            Reverse.baseValue = value;
        }
    }

    /// <summary>
    /// Shared by both edges; Destroy clears it on both.
    /// </summary>
    public EdgeInstance Instance
    {
        get { return instance; }
        set
        {
            instance = value;
            Reverse.instance = value;
        }
    }

    /// <summary>
    /// Setting the type derives the reverse kind from the new value and raises Changed on both
    /// edges.
    /// </summary>
    public Types EdgeType
    {
        get { return (Types)kind.species; }
        set
        {
            kind = (Kind)value;
            Reverse.kind = (Kind)MapReverseKind(EdgeType);

            Changed.Dispatch(this);
            Reverse.Changed.Dispatch(Reverse);
        }
    }

    public bool IsNodeEdge
    {
        get { return HubA.Kind == (Kind)Genus.Node && HubB.Kind == (Kind)Genus.Node; }
    }

    public bool IsImmediate()
    {
        return IsImmediate(EdgeType);
    }

    /// <summary>
    /// Default, Forward and AntiForward play out over time, while the other listed types act at
    /// once. An unlisted value logs an error and counts as not immediate.
    /// </summary>
    public static bool IsImmediate(Types edgeType)
    {
        switch (edgeType)
        {
            case Types.Default:
            case Types.Forward:
            case Types.AntiForward:
                return false;
            case Types.Instant:
            case Types.Virtual:
            case Types.Kill:
            case Types.Map:
            case Types.MapMeta:
                return true;
        }

        Debug.LogError("No IsImmediate definition found for " + edgeType);
        return false;
    }

    /// <summary>
    /// Writes the value into both edges' stores.
    /// </summary>
    public bool Locked
    {
        get { return locked; }
        set
        {
            locked.Value = value;
            Reverse.locked.Value = value;
        }
    }

    public TickedProperty<bool> Playing
    {
        get { return playing; }
    }

    public List<Pulse> Pulses
    {
        get { return pulses; }
    }

    public void RemovePulse(Pulse p)
    {
        pulses.Remove(p);
    }

    public void RemoveAllPulses()
    {
        pulses.Clear();
    }

    /// <summary>
    /// True when any pulse is not a ghost; Walk relies on this, while WalkingReal counts every
    /// pulse.
    /// </summary>
    public bool Walking
    {
        get
        {
            for (int i = 0; i < pulses.Count; i++)
            {
                if (!pulses[i].IsGhost)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool WalkingReal
    {
        get { return pulses.Count > 0; }
    }

    /// <summary>
    /// Check for a discontinuity between two pulses (one on this edge, another opposite or parallel).
    /// </summary>
    /// <returns>True if it finds a short-circuit.</returns>
    public bool CheckShortCircuit()
    {
        // An existing short is reported until Shorted is cleared.
        if (Shorted) return Shorted;
        //Check for crossing pulses in opposing directions
        for (var i = 0; i < Pulses.Count; i++)
        {
            var pulseA = Pulses[i];

            // Newborn and ghost pulses on this edge never start a check.
            if (pulseA.Newborn || pulseA.IsGhost) continue;


            // Head-on case against the mirror edge, where newborn and ghost pulses are skipped on
            // both sides.
            for (var j = 0; j < Reverse.Pulses.Count; j++)
            {
                var pulseB = Reverse.Pulses[j];
                if (pulseB.Newborn || pulseB.IsGhost) continue;
                if (ArePulsesOverlapping(pulseA, pulseB))
                {
                    SetShortCircuit(pulseA, pulseB);
                    return true;
                }
            }
            // Overtaking case: each unordered pair on this edge is compared once, and only newborn
            // pulses are skipped.
            for (var j = i + 1; j < Pulses.Count; j++)
            {
                var pulseB = Pulses[j];
                if (pulseB.Newborn) continue;
                if (ArePulsesOverlapping(pulseA, pulseB))
                {
                    SetShortCircuit(pulseA, pulseB);
                    return true;
                }
            }
        }

        return false;
    }

    private void SetShortCircuit(Pulse pulseA, Pulse pulseB)
    {

        // Uses the live actor transforms when both exist, otherwise the cells' world positions,
        // interpolated by pulseA.t.
        if (HubA.Actor.Instance != null && HubB.Actor.Instance != null)
            shortCircuitPos = Vector3.Lerp(HubA.Actor.Instance.Transform.position, HubB.Actor.Instance.Transform.position, pulseA.t);
        else
            shortCircuitPos = Vector3.Lerp(HubA.Actor.Cell.WorldPosition, HubB.Actor.Cell.WorldPosition, pulseA.t);

        // Copied to Reverse; the Shorted setter then flags both edges.
        Reverse.shortCircuitPos = ShortCircuitPos;
        Shorted = true;
    }

    private bool ArePulsesOverlapping(Pulse pulseA, Pulse pulseB)
    {
        var sameEdge = pulseA.edge == pulseB.edge;
        var distance = pulseA.edge.Distance;
        if (!sameEdge)
        {
            if (pulseA.edge != pulseB.edge.Reverse)
            {
                throw new ArgumentException("The two pulses are not on the same edge");
            }
            // On this edge's scale pulseB sits at distance - walkedTicks. They met if pulseA is
            // now at or past that point and was at or before it before the update. With distance
            // 960 and both pulses moving from 400 to 500, B maps from 560 to 460, and 500 >= 460
            // with 400 <= 560 gives true.
            if (pulseA.walkedTicks >= distance - pulseB.walkedTicks
                && pulseA.walkedTicks - pulseA.walkedSinceUpdate <= distance - (pulseB.walkedTicks - pulseB.walkedSinceUpdate))
            {
                // The two pulses are traveling towards each other in the "current" instant.
                return true;
            }
        }
        else
        {
            // Equal speeds keep a constant gap, so neither pulse can pass the other.
            if (Math.Abs(pulseA.speed - pulseB.speed) < Mathf.Epsilon)
                return false;
            var pulseFast = pulseA.speed > pulseB.speed ? pulseA : pulseB; //A > B or B > A
            var pulseSlow = pulseA.speed < pulseB.speed ? pulseA : pulseB; //A < B or B < A

            //We check the *past* position with walkedTicks vs walkedSinceUpdate, because otherwise
            //the check would pass for any pulse while playing.
            //Think about it, at one *current* tick, a faster pulse will *always* be ahead of a slower pulse.
            if (pulseFast.walkedTicks - pulseFast.walkedSinceUpdate < pulseSlow.walkedTicks - pulseSlow.walkedSinceUpdate && pulseFast.walkedTicks >= pulseSlow.walkedTicks)
            {
                // A fast pulse moving 300 to 420 and a slow one moving 350 to 400 give 300 < 350
                // and 420 >= 400, so the fast pulse passed.
                return true;
            }
        }

        return false;
    }

    public Hub HubA { get; set; }

    public Hub HubB { get; set; }

    public Edge Reverse { get; set; }

    /// <summary>
    /// The local string shadows the field, hence this.pulses; the output keeps a trailing
    /// separator.
    /// </summary>
    public string PrintPulses()
    {
        var pulses = "Pulses: ";
        for (int i = 0; i < this.pulses.Count; i++)
        {
            pulses += this.pulses[i].ToString() + ", ";
        }
        return pulses;
    }

    /// <summary>
    /// Raises Changed for this edge only, unlike the EdgeType setter.
    /// </summary>
    public void SetDirty()
    {
        Changed?.Invoke(this);
    }

    /// <summary>
    /// Only immediate types may record a mark time, and others throw. The stored tick opens Walk's
    /// 960-tick window.
    /// </summary>
    public void SetLastMarkedInstant(Tick tick)
    {
        if (!IsImmediate())
        {
            throw new Exception(string.Format("Should not be calling SetLastMarked on edge type {0}", EdgeType));
        }
        lastMarkedInstant = tick.tickTime;
    }

    /// <summary>
    /// Default maps to itself, AntiForward to Forward, and Forward plus every immediate type to
    /// AntiForward, so the mirror of an immediate edge is not immediate. An unknown value logs an
    /// error and gives Default.
    /// </summary>
    private Types MapReverseKind(Types edgeType)
    {
        switch (edgeType)
        {
            case Types.Default:
                return Types.Default;
            case Types.Forward:
            case Types.Instant:
            case Types.Virtual:
            case Types.Kill:
            case Types.Map:
            case Types.MapMeta:
                return Types.AntiForward;
            case Types.AntiForward:
                return Types.Forward;
            default:
                Debug.LogError("No mapping exists for edge: " + edgeType);
                return Types.Default;
        }
    }
}
