using System;
using System.Runtime.CompilerServices;
using System.Threading;

/// <summary>
/// Fixed-size ring for one producer and one consumer; indices only grow, and masking picks the
/// slot.
/// </summary>
public class LockfreeAudioEventBuffer
{
    /// <summary>
    /// Must stay a power of two for the mask to wrap correctly.
    /// </summary>
    private const int BUFFER_SIZE = 512;
    private const int BUFFER_MASK = BUFFER_SIZE - 1;

    private readonly AudioEventSlot[] buffer = new AudioEventSlot[BUFFER_SIZE];

    private long readIndex = 0;
    private long writeIndex = 0;

    // Performance counters for monitoring
    private long totalEnqueued = 0;
    private long totalDequeued = 0;
    private long overruns = 0;

    // Struct to hold event with validity flag
    public struct AudioEventSlot
    {
        public IAudioEvent Event;
        public volatile bool Valid;
        /// <summary>
        /// Copied from the event at enqueue so polling avoids an interface call.
        /// </summary>
        public int Tick; // Cache tick for faster comparison
    }

    public LockfreeAudioEventBuffer()
    {
        // Pre-clear all slots
        for (int i = 0; i < BUFFER_SIZE; i++)
        {
            buffer[i] = new AudioEventSlot();
        }
    }

    /// <summary>
    /// Check if there's an event available to dequeue
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool HasNext()
    {
        long currentRead = Thread.VolatileRead(ref readIndex);
        long currentWrite = Thread.VolatileRead(ref writeIndex);

        if (currentRead == currentWrite)
            return false;

        long index = currentRead & BUFFER_MASK;
        return buffer[index].Valid;
    }

    /// <summary>
    /// Check if there's an event available for dequeue at or before the specified tick
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool HasNext(int tick)
    {
        long currentRead = Thread.VolatileRead(ref readIndex);
        long currentWrite = Thread.VolatileRead(ref writeIndex);

        if (currentRead == currentWrite)
            return false;

        // Copies the struct; the consumer only reads the slot at the read index.
        var slot = buffer[currentRead & BUFFER_MASK];
        return slot.Valid && slot.Tick <= tick;
    }

    /// <summary>
    /// Dequeue the next event from the buffer
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IAudioEvent Dequeue()
    {
        long currentRead = Thread.VolatileRead(ref readIndex);
        long currentWrite = Thread.VolatileRead(ref writeIndex);

        if (currentRead == currentWrite)
            return null;

        long index = currentRead & BUFFER_MASK;
        var slot = buffer[index];

        if (!slot.Valid)
            return null;

        IAudioEvent evt = slot.Event;

        // Clear the slot
        buffer[index].Valid = false;
        buffer[index].Event = null;

        // Memory barrier before updating read index
        Thread.MemoryBarrier();
        Thread.VolatileWrite(ref readIndex, currentRead + 1);

        Interlocked.Increment(ref totalDequeued);
        return evt;
    }

    /// <summary>
    /// Dequeue the next event if it's at or before the specified tick
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IAudioEvent Dequeue(int tick)
    {
        // Not atomic with multiple consumers; safe only with a single reader.
        if (!HasNext(tick))
            return null;

        return Dequeue();
    }

    /// <summary>
    /// Try to enqueue an event into the buffer (non-blocking)
    /// </summary>
    /// <returns>True if successful, false if buffer is full</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool TryEnqueue(IAudioEvent evt)
    {
        if (evt == null)
            return false;

        long currentWrite = Thread.VolatileRead(ref writeIndex);
        long currentRead = Thread.VolatileRead(ref readIndex);

        // Check if buffer is full
        if (currentWrite - currentRead >= BUFFER_SIZE)
        {
            Interlocked.Increment(ref overruns);
            return false;
        }

        long index = currentWrite & BUFFER_MASK;

        // Set event data first (no synchronization needed)
        buffer[index].Event = evt;
        buffer[index].Tick = evt.Tick;

        // Memory barrier to ensure data is written before setting valid flag
        Thread.MemoryBarrier();
        buffer[index].Valid = true;

        // Update write index
        Thread.VolatileWrite(ref writeIndex, currentWrite + 1);

        Interlocked.Increment(ref totalEnqueued);
        return true;
    }

    /// <summary>
    /// Get approximate count of items in buffer (for monitoring)
    /// </summary>
    public int Count
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            long write = Thread.VolatileRead(ref writeIndex);
            long read = Thread.VolatileRead(ref readIndex);
            // May be momentarily stale while the other thread updates.
            return (int)(write - read);
        }
    }

    /// <summary>
    /// Get performance statistics
    /// </summary>
    public long TotalEnqueued => totalEnqueued;
    public long TotalDequeued => totalDequeued;
    public long Overruns => overruns;

    /// <summary>
    /// Get buffer usage statistics
    /// </summary>
    public void GetStats(out long enqueued, out long dequeued, out long overrunCount)
    {
        enqueued = totalEnqueued;
        dequeued = totalDequeued;
        overrunCount = overruns;
    }

    /// <summary>
    /// Clear all events from buffer
    /// </summary>
    public void Clear()
    {
        long write = Thread.VolatileRead(ref writeIndex);
        long read = Thread.VolatileRead(ref readIndex);

        // Clear all valid slots
        for (; read < write; read++)
        {
            long index = read & BUFFER_MASK;
            buffer[index].Valid = false;
            buffer[index].Event = null;
        }

        // Update read index to match write index
        Thread.MemoryBarrier();
        Thread.VolatileWrite(ref readIndex, read);
    }
}
