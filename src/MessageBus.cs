using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// A message bus. It holds a set of messages<K> for this step of the graph walk and filters
/// what is sent to the output edges. <br/>
/// Message bus messages are queued for the next walk step, graduated to the hub set after and advanced with graduationWindow synchronization.
/// This also determines if the walk step has incoming messages.
/// </summary>
public class MessageBus<T> : IMessageBus<T>, IHubOwner
{

    /// <summary>
    /// Hub Implementation
    /// </summary>
    private Hub hub;
    public event Action<IHubOwner> HubOwnerDestroyed;
    private Kind kind;
    public Kind Kind
    {
        get => kind;
        set => kind = value;
    }
    public Hub Hub => hub;

    public MessageBus()
    {
        kind = BusTypes.Message;
        behaviour = new SyncBusBehaviour<T>(this);
        hub = new Hub(this);
        hub.Behaviour = behaviour;
    }
    /// <summary>
    /// Has the bus a given message this step?
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HasMessage(T id)
    {
        return messages.Contains(id);
    }

    /// <summary>
    /// Has the bus a given message queued, and at which tick?
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool HasQueuedMessage(T key, out int tick)
    {
        if (messageQueue.TryGetValue(key, out tick))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Add a sync message to the collection to be triggered on sync.
    /// </summary>
    /// <param name="key">The tile sync state</param>
    public void AddMessage(T key, int tick)
    {
        // Ticks must not go backwards; a message for a tick already passed by Advance throws
        // rather than being silently dropped.
        if (lastTick > tick)
        {
            throw new GraphException($"Add message from the past. Current tick {lastTick} Attempting to add tick {tick}");
        }

        // A key already live on the current tick is not queued again, so a repeated add within one
        // step is a no-op.
        if (lastTick == tick && messages.Contains(key))
        {
            return;
        }

        if (!messageQueue.ContainsKey(key))
        {
            messageQueue.Add(key, tick);
        }
        else
        {
            // A duplicate key keeps the earliest requested tick, so re-adding never delays a
            // pending message.
            int otherTick = Mathf.Min(messageQueue[key], tick);
            messageQueue[key] = otherTick;
        }

        if (Main.DebugGraph)
        {
            Debug.LogFormat("{1}_ADD MSG {4} lastTick {0} tick {1} count {2} queue count {3} __________NEW MESSAGE", lastTick, tick, Count, messageQueue.Count, this);
        }
    }

    /// <summary>
    /// Advance the bus state to accomodate for the next walk step.
    /// </summary>
    public bool Advance(int tick, int graduationWindow)
    {
        // Rounds the tick down to the start of its window, e.g. tick 2000 with window 960 gives
        // 1920; queued messages at or before that tick graduate together.
        int graduationTick = Mathf.FloorToInt(
            ((float)tick) / graduationWindow
        ) * graduationWindow;

        if (Main.DebugGraph)
        {
          Debug.LogFormat("{1}_BUS ADVANCE {4} lastTick {0} tick {1} count {2} queue count {3}", lastTick, tick, Count, messageQueue.Count, this);
        }
        // Live messages last only for one tick; calling Advance again on the same tick keeps them
        // and only adds newly due ones.
        if (lastTick != tick)
        {
            if (Main.DebugGraph)
            {
                foreach (var k in messages)
                {
                    Debug.LogFormat("{1}_BUS CLEAR {4} lastTick {0} tick {1} count {2} queue count {3}", lastTick, tick, Count, messageQueue.Count, this);
                }
            }
            messages.Clear();
            lastTick = tick;
        }

        bool graduated = false;
        foreach (var message in messageQueue)
        {
            if (message.Value <= graduationTick)
            {
                messages.Add(message.Key);
                graduated = true;
            }
        }

        // LastMessages is replaced only when something new graduates, so it keeps the most recent
        // set across empty steps.
        if (graduated)
        {
            lastMessages.Clear();
        }

        // Every live message is dropped from the queue here, including keys already live before
        // this call.
        foreach (var message in messages)
        {
            messageQueue.Remove(message);
            if (!lastMessages.Contains(message))
            {
                lastMessages.Add(message);
            }
        }

        if (graduated && Main.DebugGraph)
        {
            Debug.LogFormat("{1}_BUS PROMOTED {4} lastTick {0} tick {1} count {2} queue count {3}", lastTick, tick, Count, messageQueue.Count, this);
        }
        return graduated;
    }

    /// <summary>
    /// Clear the bus, removing both current and future messages.
    /// </summary>
    public void Clear()
    {
        if (Main.DebugGraph)
        {
            Debug.LogFormat("{1}_BUS CLEARED {4} lastTick {0} tick {1} count {2} queue count {3}", lastTick, -1, Count, messageQueue.Count, this);
        }
        messageQueue.Clear();
        messages.Clear();
        // Resetting lastTick to zero lets a new walk add messages from tick zero without the
        // past-tick exception.
        lastTick = 0;
    }

    /// <summary>
    /// The number of messages in this hub.
    /// </summary>
    public int Count => messages.Count;
    /// <summary>
    /// The number of messages in the queue.
    /// </summary>
    public int QueuedCount => messageQueue.Count;

    /// <summary>
    /// The returned list is the internal one, so callers see later changes to it.
    /// </summary>
    public List<T> LastMessages => lastMessages;
    private SyncBusBehaviour<T> behaviour;

    private HashSet<T> messages = new HashSet<T>();

    private Dictionary<T, int> messageQueue = new Dictionary<T, int>();

    private List<T> lastMessages = new List<T>();
    private int lastTick = 0;
}
