using System;
using System.Collections.Generic;

/// <summary>
/// This class is used to store and sort audio events based on the tick they are scheduled to play at.
/// </summary>
public class AudioEventList
{

    /// <summary>
    /// Kept in ascending tick order; events with equal ticks keep the order they were written in.
    /// </summary>
    private LinkedList<IAudioEvent> list = new LinkedList<IAudioEvent>();
    /// <summary>
    /// Cursor at the node last inserted, so writes with nearby ticks start searching close to their
    /// place instead of at either end.
    /// </summary>
    private LinkedListNode<IAudioEvent> lastModified;

    /// <summary>
    /// Plain flags, not locks: they catch a read and a write overlapping on one thread only by
    /// chance and then throw.
    /// </summary>
    public bool isWriting = false;
    public bool isReading = false;

    public LinkedList<IAudioEvent> List => list;

    public bool HasNext()
    {
        isReading = true;
        if (list.Count < 1)
        {
            isReading = false;
            return false;
        }
        isReading = false;
        return true;
    }

    /// <summary>
    /// Checks if there is a event in the list that has a tick lower or equal to the specified tick.
    /// </summary>
    /// <param name="tick">
    /// The tick to check against.
    /// </param>
    /// <returns>
    /// True if there is a event in the list that has a tick lower or equal to the specified tick.
    /// </returns>
    public bool HasNext(int tick)
    {
        if(isWriting)
        {
            throw new Exception(" We have a thread collision. Writing as a read operation is started" );
        }
        isReading = true;
        if (list.Count < 1)
        {
            isReading = false;
            return false;
        }
        isReading = false;
        // Only the head is checked, which is enough because the list is sorted.
        return list.First.Value.Tick <= tick;
    }

    /// <summary>
    /// Dequeues the next item in the list.
    /// </summary>
    /// <remarks>
    /// The next item is the item with the lowest tick in the list.
    /// </remarks>
    /// <exception cref="Exception">
    /// Thrown if a write operation is in progress when this method is called.
    /// </exception>
    /// <returns>
    /// The next item in the list, or <c>null</c> if the list is empty.
    /// </returns>
    public IAudioEvent Dequeue()
    {
        if(isWriting)
        {
            throw new Exception(" We have a thread collision. Writing as a read operation is started" );
        }
        if (HasNext())
        {
            isReading = true;
            var nextEvt = list.First.Value;
            // Moves the cursor off the head before it is removed so it never points at a node
            // outside the list.
            if (lastModified == list.First)
            {
                lastModified = list.First.Next;
            }
            list.RemoveFirst();
            isReading = false;
            return nextEvt;
        }
        return null;
    }

    /// <summary>
    /// Dequeues an event from the list at the specified sample tick.
    /// </summary>
    /// <param name="sample">The sample tick at which to dequeue the event.</param>
    /// <returns>The next event at the given sample tick, or <c>null</c> if there is no such event.</returns>
    public IAudioEvent Dequeue(int sample)
    {
        // Unlike the parameterless Dequeue, this skips the isReading flag and only the write check
        // in HasNext(tick) guards it.
        if (HasNext(sample))
        {
            var nextEvt = list.First.Value;
            if (lastModified == list.First)
            {
                lastModified = list.First.Next;
            }
            list.RemoveFirst();
            return nextEvt;
        }
        return null;
    }

    public void Write(IAudioEvent evt)
    {
        if(isReading)
        {
            throw new Exception(" We have a thread collision. Reading as the write function is entered" );
        }
        
        isWriting = true;
        if (list.Count < 1)
        {
            list.AddLast(evt);
            lastModified = list.Last;
            isWriting = false;
            return;
        }
        // Reached after the cursor was moved to a null Next when the last node was dequeued.
        if (lastModified == null)
            lastModified = list.Last;

        if (evt.Tick > lastModified.Value.Tick)
        {
            int endSanity = 0;
            while (evt.Tick > lastModified.Value.Tick)
            {
                // Each write may walk at most about 100 nodes from the cursor; events further away
                // than that throw instead of being inserted.
                if (endSanity++ > 100)
                {
                    isWriting = false;
                    throw new Exception("Overflow on find after");
                }

                if (lastModified.Next == null)
                    break;

                if (evt.Tick < lastModified.Next.Value.Tick)
                    break;

                lastModified = lastModified.Next;
            }

            if (evt.Tick < lastModified.Value.Tick)
            {
                
                lastModified = list.AddBefore(lastModified, evt);
            }
            else
            {
                // The tick is equal or greater, so it goes after the last node with that tick and
                // stays behind earlier writes.
                lastModified = list.AddAfter(lastModified, evt);
            }
        }
        else // Less than or equal to the last modified
        {
            if (evt.Tick < lastModified.Value.Tick)
            {
                // Lets iterate backwards to find a tick that is equal to or lower than the event's tick
                var sanity = 0;

                while (evt.Tick < lastModified.Value.Tick)
                {
                    if (sanity++ > 100)
                    {
                        isWriting = false;
                        throw new Exception("Overflow on find before");
                    }

                    if (lastModified.Previous == null)
                        break;


                    // Stops on the first node with a lower tick; equal ticks are stepped over so
                    // the new event lands before them.
                    if (evt.Tick > lastModified.Previous.Value.Tick)
                        break;

                    lastModified = lastModified.Previous;
                }
                if (evt.Tick < lastModified.Value.Tick)
                {
                    lastModified = list.AddBefore(lastModified, evt);
                }
                else // We actually makes sure we push forwards in the timeline to avoid two sounds on the same tick.
                {
                    // Reached when the walk stopped at a node with a tick not greater than the
                    // event's.
                    lastModified = list.AddAfter(lastModified, evt);
                }
            }
            else if (evt.Tick == lastModified.Value.Tick)
            {
                while (lastModified.Next != null && lastModified.Next.Value.Tick == evt.Tick)
                    lastModified = lastModified.Next;
                lastModified = list.AddAfter(lastModified, evt);
            }
        }
        isWriting = false;
    }
}


/// <summary>
/// Base audio event scheduled to play at a given tick.
/// </summary>
public class AudioEvent : IAudioEvent
{
    protected int tick;

    public AudioEvent()
    {
    }

    public AudioEvent(int tick)
    {
        this.tick = tick;
    }

    public int Tick { get => tick; set => tick = value; }

    public virtual void Dispatch()
    {
        throw new NotImplementedException();
    }
}
