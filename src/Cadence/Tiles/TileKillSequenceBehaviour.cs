/*
 * Runs a timed ID-matching sequence on a tile. A pulse on a physical input edge starts a run, and
 * then once per beat the IDs on the sync bus are checked against the next entry of the sequence.
 * Mark drives everything and caches its answer per tick: each match schedules the next check
 * BEAT_TICKS later, a mismatch posts a kill message on the kill bus, and a match on the last entry
 * marks the tile's physical output edges. Flags, progress, count and detected ID are published
 * through ticked properties that UpdateTick advances and that Reset or StopWalk rewind. The
 * sequence is edited through SetTriggers, SetCount, Deserialize or the triggerID store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonsterLove.Data;
using UnityEngine;

namespace Cadence.Tiles
{
    public class TileKillSequenceBehaviour : INodeBehaviour, ITileBehaviour, ISerializable, INodeBehaviourNumeric, INodeBehaviourTrigger
    {
        public event Action SequenceChanged;

        /// <summary>
        /// Upper bound enforced by SetTriggers and SetCount.
        /// </summary>
        public const int MAX_SEQUENCE_LENGTH = 4;

        /// <summary>
        /// Ticks between two sequence checks; perc spreads sequence.Count of these over the run,
        /// and the kill message is posted a quarter of this (240 ticks) ahead.
        /// </summary>
        private const int BEAT_TICKS = 960;
        
        /// <summary>
        /// Ordered IDs to match, one per beat; starts as a single "A" and can be emptied by
        /// SetCount(0) or Deserialize, in which case Mark never triggers or marks.
        /// </summary>
        private List<string> sequence = new List<string> { "A" };

        /// <summary>
        /// Combined snapshot of the four state flags, written as one struct on each state
        /// transition.
        /// </summary>
        public TickedProperty<Values> dataVO = new TickedProperty<Values>(new Values
        {
            triggered = false,
            activated = false,
            cooldown = false,
            completed = false
        });
        
        /// <summary>
        /// Entry being checked; -1 means no check yet since the trigger, and it runs one past the
        /// end once the last entry's beat is over.
        /// </summary>
        private int sequenceIndex = -1;
        
        /// <summary>
        /// Copy of the sync bus messages from the latest check, read by CurrentGraphId.
        /// </summary>
        private List<string> recorded = new List<string>();

        private Func<Hub, Hub, Edge.Types, Edge> addEdgeFunc;
        private Action<Hub, Hub> deleteEdgeFunc;
        private LevelManager levelManager;

        private MessageBus<int> busKill;
        private MessageBusSync busSync;

        /// <summary>
        /// Ticks left before the next check; a match adds BEAT_TICKS rather than setting it, so an
        /// overshoot carries over: if a frame leaves it at -20, the next wait is 940 ticks.
        /// </summary>
        private int ticksRemaining;
        /// <summary>
        /// Ticks since the trigger or the last restart, used only to compute perc.
        /// </summary>
        private int elapsedTicks;
        
        // These are inherited from the Tile behaviour, which we killed as it was shared with alot of other tiles!
        public TickedProperty<string> detectedGraphID = new TickedProperty<string>(string.Empty);
        /// <summary>
        /// Remaining fraction of the run, from 1 down toward 0 over sequence.Count beats.
        /// </summary>
        public TickedProperty<float> perc = new TickedProperty<float>(1f);
        
        /// <summary>
        /// Mirrors the first sequence entry; its bound handler OnTriggerChanged copies a new value
        /// into every entry.
        /// </summary>
        public PropertyStore<string> triggerID = new PropertyStore<string>("A");
        public TickedProperty<bool> activated = new TickedProperty<bool>(false);
        public TickedProperty<bool> triggered = new TickedProperty<bool>(false);
        public TickedProperty<bool> cooldown = new TickedProperty<bool>(false);
        /// <summary>
        /// Index of the entry last processed: -1 when idle, Count-1 after a completed run.
        /// </summary>
        public TickedProperty<int> count = new TickedProperty<int>(-1);

        /// <summary>
        /// Sequence length as last set by SetTriggers, SetCount or Deserialize.
        /// </summary>
        public PropertyStore<int> startCount = new PropertyStore<int>(1);
        
        /// <summary>
        /// Adds a Virtual edge from the sync bus hub to the tile and a Kill edge from the tile to
        /// the kill bus hub, but only when addEdgeFunc is given; OnTileDestoryed removes the same
        /// two pairs, so the directions here and there must match.
        /// </summary>
        public TileKillSequenceBehaviour(Tile tile, MessageBus<int> busKill, MessageBusSync busSync, Func<Hub, Hub, Edge.Types, Edge> addEdgeFunc, Action<Hub, Hub> deleteEdgeFunc)
        {
            this.Tile = tile;
            this.addEdgeFunc = addEdgeFunc;
            this.deleteEdgeFunc = deleteEdgeFunc;
            this.busKill = busKill;
            this.busSync = busSync;
            
            if (addEdgeFunc != null)
            {
                addEdgeFunc(this.busSync.Hub, tile.Hub, Edge.Types.Virtual);
                addEdgeFunc(tile.Hub, busKill.Hub, Edge.Types.Kill);
            }

            tile.TileDestroyed += OnTileDestoryed;
            
            this.levelManager = Main.GetManager<LevelManager>();

            triggerID.Bind(OnTriggerChanged);
        }

        /// <summary>
        /// Removes the two edges added in the constructor, in the same directions; skipped when no
        /// delete function was given.
        /// </summary>
        private void OnTileDestoryed(Tile tile)
        {
            if (deleteEdgeFunc != null)
            {
                deleteEdgeFunc(busSync.Hub, tile.Hub);
                deleteEdgeFunc(tile.Hub, busKill.Hub);
            }
        }

        public Tile Tile { get; set; }

        public Node Node
        {
            get
            {
                return null;
            }
            set
            {
                
            }
        }

        public bool Marked { get; set; }

        /// <summary>
        /// Returns every runtime value to idle, including prevTick, so the next Mark is not
        /// mistaken for a repeat call within the same tick.
        /// </summary>
        public void Reset(GraphData data)
        {
            activated.Reset(false);
            triggered.Reset(false);
            cooldown.Reset(false);
            this.dataVO.Reset(new Values());
            perc.Reset(1f);
            detectedGraphID.Reset(string.Empty);
            count.Reset(-1);
            
            ticksRemaining = 0;
            elapsedTicks = 0;
            sequenceIndex = -1;
            prevTick = -1;
        }

        public bool StartWalk(GraphData data)
        {
            return false;
        }

        private int prevTick = -1;

        /// <summary>
        /// Advances the sequence for the current tick and reports whether the tile is marked, which
        /// is true only on the call where the last entry matches.
        /// </summary>
        public bool Mark(GraphData data)
        {
            // Repeat calls within one tick return the cached result without advancing timers or
            // rechecking, so every caller in that tick gets the same answer.
            if (prevTick == data.tick.tickTime) return Marked;
            
            prevTick = data.tick.tickTime;

            Marked = false;

            if (sequence.Count == 0) return Marked;

            // A mismatch on the previous check set activated; clearing it here sends the tile back
            // to waiting for a new pulse, with cooldown shown.
            if (activated.Value)
            {
                triggered.SetValue(false, data.tick);
                activated.SetValue(false, data.tick);
                dataVO.SetValue(new Values {activated = false, triggered = false, cooldown = true, completed = false}, data.tick);
                sequenceIndex = -1;
            }

            Hub hub = Tile.Hub;
    
            bool justTriggered = false;
        
            // While idle, only a pulse on a physical input edge starts a run; because
            // ticksRemaining is reset to 0 and the timers are not advanced, the first check
            // happens in this same call.
            if (!triggered.Value)
            {            
                if (EvaluateInputs())
                {
                    triggered.SetValue(true, data.tick);
                    cooldown.SetValue(false, data.tick);
                    dataVO.SetValue(new Values {triggered = true, activated = false, cooldown = false, completed = false}, data.tick);
                    ticksRemaining = 0;
                    elapsedTicks = 0;
                    perc.SetValue(1f, data.tick);
                    sequenceIndex = -1;
                    justTriggered = true;
                }
                else return Marked; // wait for trigger (input pulse)
            }
        
            // Example: with two entries and 960 elapsed ticks, perc is 1 - 960/1920 = 0.5.
            if (!justTriggered)
            {
                ticksRemaining -= data.tick.deltaTicks;
                elapsedTicks += data.tick.deltaTicks;
                perc.SetValue(1f - (float)elapsedTicks / (sequence.Count * BEAT_TICKS), data.tick);
            }
        
            // Still inside the current beat; the next check waits until the remaining ticks reach
            // zero or below.
            if (ticksRemaining > 0) return Marked; // not yet time for next id
        
            sequenceIndex++;

            bool forceRecheck = false;
            // Every entry has matched and the last beat has passed: a fresh pulse restarts at the
            // first entry within this call, and otherwise the run completes and the tile waits for
            // a new trigger.
            if (sequenceIndex >= sequence.Count)
            {
                if (EvaluateInputs())
                {
                    forceRecheck = true;
                    sequenceIndex = 0;
                    count.SetValue(0, data.tick);
                    elapsedTicks = 0;
                    perc.SetValue(1f, data.tick);
                }
                else
                {
                    cooldown.SetValue(true, data.tick);
                    triggered.SetValue(false, data.tick);
                    dataVO.SetValue(new Values {triggered = false, activated = false, cooldown = true, completed = true}, data.tick);
                
                    sequenceIndex = -1;
                    // Completion leaves count at the last index, e.g. 1 for a two-entry sequence,
                    // instead of the idle -1.
                    count.SetValue(sequence.Count-1, data.tick);
                    return Marked; // terminate
                }
            }
        
            if (!Marked || forceRecheck)
            {
                var expectedId = sequence[sequenceIndex];
                

                // Succeeds only when exactly one mask-filtered ID is present and it equals the
                // expected entry; on failure the first other filtered ID is reported as detected.
                bool isTriggered = EvaluateCurrentSeq(expectedId, busSync, out string foundGraphID);
                detectedGraphID.SetValue(foundGraphID, data.tick);
                
                recorded.Clear();
                recorded.AddRange(busSync.LastMessages);
                
                if (isTriggered)
                {
                    // Only the final entry marks the tile; earlier matches just schedule the next
                    // check.
                    if (sequenceIndex == sequence.Count-1) Marked = true;
                    
                    ticksRemaining += BEAT_TICKS;
                }
                else
                {
                    // A wrong, missing or extra ID ends the run; activated makes the next Mark
                    // clear triggered and return to waiting.
                    activated.SetValue(true, data.tick);
                    cooldown.SetValue(true, data.tick);
                    dataVO.SetValue(new Values {triggered = false, activated = true, cooldown = false, completed = false}, data.tick);
                    // Scheduled for tickTime + 240, a quarter of BEAT_TICKS.
                    busKill.AddMessage(0, data.tick.tickTime + (int)(BEAT_TICKS * 0.25f));    // tell everything to cooldown
                }
            }
        
            if (Marked)
            {
                // Toggle all edges away
                var edges = Tile.Hub.EdgesOutput;
                for (int i = 0; i < edges.Count; i++)
                {
                    var e = edges[i];
                    
                    // CRITICAL: Trigger tiles use Virtual edges for ID checking and Kill edges for killing.
                    // If we mark virtual edges, they block ID propagation! Only mark physical edges.
                    if (IsPhysicalEdge(e.EdgeType))
                    {
                        e.Marked = true;    // There is no way back
                    }
                }
            }
            
            // Publishes the index just checked, which is within 0..Count-1 here because the
            // past-the-end case either reset it to 0 or returned.
            count.SetValue(sequenceIndex, data.tick);
        
            return Marked;
        }

        /// <summary>
        /// Check each input edge if it has a pulse
        /// </summary>
        /// <returns></returns>
        private bool EvaluateInputs()
        {
            var edges = Tile.Hub.EdgesInput;        // Should be one or more trigger
            for (int i = 0; i < edges.Count; i++)
            {
                var edge = edges[i];
                
                // CRITICAL: Skip non-physical edges. Virtual edges are used only for ID checking
                // and should never count as pulse edges that can trigger the sequence.
                if (!IsPhysicalEdge(edge.EdgeType))
                    continue;
                
                // One pulsing physical input is enough; the scan stops at the first one.
                if (edge.CheckPulse(Tile.Hub)) return true;
            }

            return false;
        }

        /// <summary>
        /// Check all incoming entities and see if we find the provided ID.
        /// The ID should, at least for now, be the only ID in the path otherwise it will kill Cadence.
        /// </summary>
        /// <param name="expectedId"></param>
        /// <param name="bus"></param>
        /// <returns></returns>
        private bool EvaluateCurrentSeq(string expectedId, MessageBusSync bus, out string foundId)
        {
            // cnt counts only IDs that pass the bus mask, so unfiltered messages neither help nor
            // spoil a match.
            int cnt = 0;
            bool found = false;
            
            string detectedBeat = string.Empty;
            for (int i = 0; i < bus.LastMessages.Count; i++)
            {
                string id = bus.LastMessages[i];
                
                if (bus.Mask.HasFilter(id))
                {
                    cnt++;
                    if (id == expectedId) found = true;
                    else if (string.IsNullOrEmpty(detectedBeat)) detectedBeat = id;
                }
            }

            // Example: messages [A] with A expected give true; [A, B], both filtered, give cnt 2
            // and false, with B reported as found.
            var result = found && cnt <= 1;

            if (result)
            {
                foundId = expectedId;
                return result;// Must have exactly 1 id that we expected, if more ids come at the same time it will kill.
            }
            
            // Empty when no filtered ID other than the expected one arrived.
            foundId = detectedBeat;
            return result;
        }

        /// <summary>
        /// Ends a walk without a full Reset: count, perc, detectedGraphID and the index keep their
        /// values, and any running or triggered state is folded into dataVO's cooldown flag.
        /// </summary>
        public void StopWalk(GraphData data)
        {
            activated.Reset(false);
            triggered.Reset(false);
            // Values is a struct, so vo is a copy and the edits only take effect through SetValue
            // below.
            var vo = dataVO.Value;
            vo.cooldown = vo.cooldown || vo.activated || vo.triggered;
            vo.activated = false;
            vo.triggered = false;
            dataVO.SetValue(vo, data.tick);
            ticksRemaining = 0;
            prevTick = -1;
        }

        public void UpdateTick(Tick tick)
        {
            activated.Update(tick);
            triggered.Update(tick);
            cooldown.Update(tick);
            count.Update(tick);
            dataVO.Update(tick);
            detectedGraphID.Update(tick);
            perc.Update(tick);
        }

        #region Serializable Code
        
        /// <summary>
        /// Only the sequence is persisted, as a new list, so later edits to the live sequence do
        /// not alter the saved data.
        /// </summary>
        public object Serialize()
        {
            var data = new Dictionary<string, object>();
            data.Add("sequence", new List<string>(sequence));

            return data;
        }

        public void Deserialize(object data)
        {
            // Throws InvalidCastException if data is not this dictionary type; a missing key or an
            // unrecognised list type leaves the sequence empty.
            var dict = (Dictionary<string, object>)data;

            sequence.Clear();
            if (dict.ContainsKey("sequence"))
            {
                var seqData = dict["sequence"];
                
                // Handle both List<object> and List<string> formats
                if (seqData is List<object> listObj)
                {
                    var copy = listObj;
                    for (int i = 0; i < copy.Count; i++)
                    {
                        // A non-string element throws InvalidCastException here.
                        this.sequence.Add((string)copy[i]);
                    }
                }
                else if (seqData is List<string> listStr)
                {
                    this.sequence.AddRange(listStr);
                }
            }
            
            // Loading also resyncs startCount and triggerID with what was read.
            startCount.Value = this.sequence.Count;
            SynchroniseTriggerID();
        }
        #endregion

        /// <summary>
        /// Determines if an edge type represents a physical connection that should propagate entities.
        /// Virtual edges are used only for ID checking and should never carry entities.
        /// </summary>
        private bool IsPhysicalEdge(Edge.Types edgeType)
        {
            // Types that are not listed log an error and count as non-physical, so such an edge
            // neither triggers a run nor gets marked.
            switch (edgeType)
            {
                case Edge.Types.Default:
                case Edge.Types.Forward:
                case Edge.Types.Instant:
                    return true;
                
                case Edge.Types.AntiForward:
                case Edge.Types.Virtual:
                case Edge.Types.Kill:
                case Edge.Types.Map:
                case Edge.Types.MapMeta:
                    return false;
                
                default:
                    Debug.LogError($"Unknown edgetype found {edgeType}, aborting");
                    return false;
            }
        }

        public void SetTriggers(List<string> list)
        {
            // Rejects null, empty or over-long lists and leaves the current sequence untouched.
            if (list == null || list.Count == 0 || list.Count > MAX_SEQUENCE_LENGTH)
            {
                Debug.LogError($"SetTriggers: Invalid sequence length {list?.Count ?? 0}. Must be between 1 and {MAX_SEQUENCE_LENGTH}.");
                return;
            }
            
            sequence.Clear();
            sequence.AddRange(list);
            startCount.Value = this.sequence.Count;
            SynchroniseTriggerID();
        }
        
        /// <summary>
        /// Returns the live list, not a copy; changing it alters what Mark checks without updating
        /// startCount or triggerID.
        /// </summary>
        public List<string> GetSequence() => sequence;
        
        public string CurrentId()
        {
            // Empty before the first check, while idle, and after completion, since triggered is
            // cleared then.
            if (this.triggered.Value && this.sequenceIndex >= 0 && this.sequenceIndex < sequence.Count)
            {
                return this.sequence[this.sequenceIndex];
            }

            return string.Empty;
        }
        
        /// <summary>
        /// What the graph is currently seeing
        /// </summary>
        /// <returns></returns>
        public string CurrentGraphId()
        {
            // Example: recorded [A, B] gives "A,B"; the result is empty when nothing was seen.
            return string.Join(",", this.recorded);
        }

        // Read-only access to current count
        public TickedProperty<int> Count => count;

        // Read-only access to target count
        public PropertyStore<int> StartCount => startCount;
        
        /// <summary>
        /// Sets the current sequence length. The new length must be between 0 and MAX_SEQUENCE_LENGTH.
        /// </summary>
        /// <param name="count"></param>
        public void SetCount(int count)
        {
            // Validate count is within allowed range
            if (count < 0 || count > MAX_SEQUENCE_LENGTH)
            {
                return;
            }
            
            // Trim the sequence if needed
            for (int i = sequence.Count - 1; i >= count; i--)
            {
                // Trims from the end, so SetCount(2) on [A, B, C] keeps [A, B].
                sequence.RemoveAt(i);
            }
            
            // Expand the sequence if needed
            string firstElement = "A";
            // Padding repeats the last remaining entry, or "A" when none is left: [A, B] with
            // SetCount(4) becomes [A, B, B, B].
            if (sequence.Count > 0) firstElement = sequence[sequence.Count-1];
            for (int i = sequence.Count; i < count; i++)
            {
                sequence.Add(firstElement);
            }
            
            // Update count properties
            startCount.Value = count;
            // Only count and dataVO are reset; a run in progress keeps its index, timers and
            // flags.
            this.count.Reset(-1);
            this.dataVO.Reset(new Values());
            SynchroniseTriggerID();
        }

        private void SynchroniseTriggerID()
        {
            string first = "A";
            
            if (sequence.Count > 0) first = sequence[0];
            
            // The handler is detached for this write, so the write cannot reach OnTriggerChanged,
            // which would copy the first entry over all the others.
            this.triggerID.Unbind(OnTriggerChanged);
            
            this.triggerID.Value = first;

            this.triggerID.Bind(OnTriggerChanged);
            
            this.SequenceChanged?.Dispatch();
        }

        /// <summary>
        /// Replaces every entry with the new ID, so [A, B, C] with D becomes [D, D, D]; the length
        /// does not change.
        /// </summary>
        private void OnTriggerChanged(string id)
        {
            for (int i = 0; i < sequence.Count; i++)
            {
                sequence[i] = id;
            }
            
            this.SequenceChanged?.Dispatch();
        }
        
        public PropertyStore<string> TriggerID => triggerID;

        public bool CanBeShielded => false;
        public PropertyStore<bool> Shielded => null;

        public struct Values
        {
            public bool triggered;
            public bool activated;
            public bool cooldown;
            public bool completed;
        }
    }
}
