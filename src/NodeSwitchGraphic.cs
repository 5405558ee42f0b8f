/*
 * Draws a switch node: signposts on its four sides number the outgoing edges, and an arrow turns
 * toward the behaviour's target actor. While the metronome is stopped, the arrow points straight
 * at the target. While it plays, target changes are queued with their tick and applied at bar
 * starts. The arrow then turns from the current to the next target during the middle half of a
 * bar. OnSpawn wires up the node, behaviour and edge events, and OnNodeDestroyed unhooks them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Utils;

public class NodeSwitchGraphic : MonoBehaviour {
    public Transform arrow;
    public NodeSwitchSignpost signNorth;
    public NodeSwitchSignpost signEast;
    public NodeSwitchSignpost signSouth;
    public NodeSwitchSignpost signWest;

    private Node node;
    private NodeSwitchBehvaiour behaviour;
    private Metronome metronome;
    private GraphManager graphManager;
    private Coroutine lookRoutine;
    private List<NodeSwitchNextTarget> futureTargets;
    private IActor currentTarget;
    private IActor nextTarget;
    private Quaternion arrowStartRot;

    void Awake() {
        // Arrow rotations are applied on top of this starting rotation, so the model's own
        // orientation is kept.
        arrowStartRot = arrow.rotation;
    }

    public IActor CurrentTarget {
        get => currentTarget;
        set {
            currentTarget = value;
        }
    }

    public IActor NextTarget {
        get => nextTarget;
        set {
            nextTarget = value;
        }
    }

    public void OnSpawn(NodeInstance nodeInstance) {
        metronome = Main.GetManager<Metronome>();
        graphManager = Main.GetManager<GraphManager>();

        futureTargets = new List<NodeSwitchNextTarget>();

        // Unhooks the previously assigned node, if any, before taking the new one.
        OnNodeDestroyed(null);
        node = nodeInstance.node;
        behaviour = (NodeSwitchBehvaiour)node.Behaviour;
        behaviour.TargetChanged += OnNodeTargetChanged;
        // Both targets start as the behaviour's target, so the arrow starts without a turn
        // pending.
        CurrentTarget = NextTarget = behaviour.TargetActor;

        node.Hub.Changed += OnEdgesUpdated;
        // Called once so the signposts match the edges already present.
        OnEdgesUpdated();
    }

    private void Update() {
        LookToTarget();
    }

    public void OnNodeDestroyed(NodeInstance nodeInstance) {
        futureTargets.Clear();

        if (node != null) {
            node.Hub.Changed -= OnEdgesUpdated;
            behaviour.TargetChanged -= OnNodeTargetChanged;
        }
    }

    void OnEdgesUpdated() {
        var activeN = false;
        var activeE = false;
        var activeS = false;
        var activeW = false;

        // A sign's label is the edge's position in the output list plus one, so the third output
        // edge shows 3. Edges of other types, or edges not going to a neighbouring cell, get no
        // sign.
        for(int i = 0; i < node.Hub.EdgesOutput.Count; i++) {
            var edge = node.Hub.EdgesOutput[i];

            switch (edge.EdgeType) {
                case Edge.Types.Default:
                case Edge.Types.Forward:
                case Edge.Types.Instant:
                    // The neighbouring cells of the source actor are compared with the end hub's
                    // cell.
                    var a = edge.HubA.Actor.Cell;
                    var b = edge.HubB.CellPosition;

                    if (CompareCellPos(a.North, b)) {
                        signNorth.text.text = (i + 1).ToString();
                        activeN = true;
                    }
                    else if (CompareCellPos(a.East, b)) {
                        signEast.text.text = (i + 1).ToString();
                        activeE = true;
                    }
                    else if (CompareCellPos(a.South, b)) {
                        signSouth.text.text = (i + 1).ToString();
                        activeS = true;
                    }
                    else if (CompareCellPos(a.West, b)) {
                        signWest.text.text = (i + 1).ToString();
                        activeW = true;
                    }

                    break;
            }
        }

        // Sides without a matching edge are hidden; if two edges point to the same side, the later
        // number is shown.
        signNorth.gameObject.SetActive(activeN);
        signEast.gameObject.SetActive(activeE);
        signSouth.gameObject.SetActive(activeS);
        signWest.gameObject.SetActive(activeW);
    }

    /// <summary>
    /// A null target is ignored. When the metronome is stopped, the change shows at once; during
    /// playback, it is queued with its tick for LookToTarget.
    /// </summary>
    void OnNodeTargetChanged(int tickTime) {
        if(behaviour.TargetActor != null) {
            if (!metronome.playing) {
                CurrentTarget = NextTarget = behaviour.TargetActor;
            }
            else {
                futureTargets.Add(new NodeSwitchNextTarget() {
                    target = behaviour.TargetActor,
                    tick = tickTime
                });
            }
        }
    }

    void LookToTarget() {
        var ticks = Mathf.Max(0f, Metronome.CurrentTick.RealTick);
        float meter = Metronome.MeterToTicks(node.Track.meter.Value);
        // The tick rounded down to the start of its bar; for example, with a bar of 16 ticks, tick
        // 37 gives 32.
        float currentStart = Mathf.FloorToInt(ticks / meter) * meter;

        var nextStart = 0f;

        // When playback is stopped, queued changes are dropped and the arrow follows the behaviour
        // directly.
        if (!metronome.playing) {
            CurrentTarget = NextTarget = behaviour.TargetActor;
            futureTargets.Clear();
            nextStart = 0f;
        }     
        else {
            // A change whose tick has been reached becomes the next target from that bar, and one
            // bar later the current target. For example, with 16-tick bars, a change at tick 32 is
            // next during the bar starting at 32 and current from the bar starting at 48.
            for (int i = 0; i < futureTargets.Count; i++) {
                var next = futureTargets[i];
                if (currentStart >= next.tick) {
                    NextTarget = next.target;
                    nextStart = currentStart;
                }

                if (currentStart >= next.tick + meter) {
                    CurrentTarget = next.target;
                }
            }

            // Changes that are already current are removed, walking backwards so that removal
            // doesn't skip entries.
            for (int i = futureTargets.Count - 1; i >= 0; i--) {
                var next = futureTargets[i];
                if (currentStart >= next.tick + meter) {
                    futureTargets.RemoveAt(i);
                }
            }
        }

        // With no current target, the arrow faces world right.
        var curLookAtWP = Vector3.right;
        if (currentTarget != null) {
            curLookAtWP = currentTarget.Cell.WorldPosition - transform.position;
        }
        var curLookAt = Quaternion.LookRotation(curLookAtWP);

        var nextLookAtWP = curLookAtWP;
        if (nextTarget != null) {
            nextLookAtWP = nextTarget.Cell.WorldPosition - transform.position;
        }
        var nextLookAt = Quaternion.LookRotation(nextLookAtWP);

        var a = 0.25f;
        var b = 0.75f;

        // t is the fraction of a bar since nextStart. The arrow holds the current heading for the
        // first quarter, turns during the middle half, and holds the next heading after three
        // quarters. For example, in a 16-tick bar at 10 ticks in, t is 0.625 and lerpT is 0.75.
        var t = (ticks - nextStart) / meter;
        var lerpT = (t - a) / (b - a);

        if (t < a ) {
            arrow.rotation = curLookAt * arrowStartRot;
        }
        else if(t > b) {
            arrow.rotation = nextLookAt * arrowStartRot;
        }
        else {
            arrow.rotation = (Quaternion.Slerp(curLookAt, nextLookAt, lerpT)) * arrowStartRot;
        }
    }

    /// <summary>
    /// Only rounded x and z count, so height is ignored; for example, (2.4, 5, 3.6) matches (2, 0,
    /// 4).
    /// </summary>
    bool CompareCellPos(Vector3 a, Vector3 b) {
        var ax = Mathf.RoundToInt(a.x);
        var az = Mathf.RoundToInt(a.z);
        var bx = Mathf.RoundToInt(b.x);
        var bz = Mathf.RoundToInt(b.z);

        return ax == bx && az == bz;
    }

    /// <summary>
    /// A queued target together with the tick at which the change was reported.
    /// </summary>
    private class NodeSwitchNextTarget {
        public int tick;
        public IActor target;
    }
}
