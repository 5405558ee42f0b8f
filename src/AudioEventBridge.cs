using System.Threading;

/// <summary>
/// Moves events whose tick has come due from the sorted list into the lock-free buffer read by the
/// audio thread, and carries realtime events straight through.
/// </summary>
public class AudioEventBridge
{
    private AudioEventList sortingBuffer;
    private LockfreeAudioEventBuffer evtBuffer;

    // Performance counters
    private long totalTransferred = 0;
    private long transferFailures = 0;
    private int lastTransferTick = -1;

    public AudioEventBridge(AudioEventList sortingBuffer, LockfreeAudioEventBuffer evtBuffer)
    {
        this.sortingBuffer = sortingBuffer ?? throw new System.ArgumentNullException(nameof(sortingBuffer));
        this.evtBuffer = evtBuffer ?? throw new System.ArgumentNullException(nameof(evtBuffer));
    }

    public void TransferReadyEvents(int currentTick, int lookaheadTicks)
    {
        if (sortingBuffer == null || evtBuffer == null) return;

        // Example: at tick 1000 with 48 ticks of lookahead, every event with tick up to 1048 is
        // moved.
        int targetTick = currentTick + lookaheadTicks;

        // Avoid double-processing same window -> reduces double-dispatch
        if (targetTick <= lastTransferTick)
            return;

        // If control thread might be concurrently writing, HasNext/Dequeue may be inconsistent.
        // We don't need to spin for hours — do one pass with a reasonable bound, then mark done.
        int maxIterations = 256;
        // Counts only successful moves, so one call moves at most 256 events and the rest wait for
        // a later window.
        int iterations = 0;

        while (iterations < maxIterations && sortingBuffer.HasNext(targetTick))
        {
            var next = sortingBuffer.Dequeue(targetTick);
            if (next == null)
                break;

            if (!evtBuffer.TryEnqueue(next))
            {
                Interlocked.Increment(ref transferFailures);
                // The event was already dequeued, so when the buffer is full it is dropped rather
                // than put back in the list.
                break; // buffer full, stop trying this cycle
            }

            iterations++;
            Interlocked.Increment(ref totalTransferred);
        }

        // mark this window as transferred so we don't repeatedly attempt the same tick window
        lastTransferTick = targetTick;
    }

    // Realtime events go straight into the audio buffer
    public void AddRealtimeEvent(IAudioEvent evt)
    {
        if (evt == null) return;
        if (!evtBuffer.TryEnqueue(evt))
        {
            Interlocked.Increment(ref transferFailures);
            return;
        }
        Interlocked.Increment(ref totalTransferred);
    }

    public void ClearBuffers()
    {
        // Only the audio buffer is emptied; events still in the sorting list are moved again after
        // the reset.
        evtBuffer.Clear();
        // NOTE: sortingBuffer is not cleared here
        lastTransferTick = -1; // Reset so next window processes fresh
    }

    /// <summary>
    /// Counters are read without Interlocked, so on a 32-bit runtime a long may be read
    /// half-updated.
    /// </summary>
    public void GetStats(out long totalTransferredCount, out long failureCount, out int audioBufferCount, out long audioOverruns)
    {
        totalTransferredCount = totalTransferred;
        failureCount = transferFailures;
        audioBufferCount = evtBuffer.Count;
        evtBuffer.GetStats(out _, out _, out audioOverruns);
    }

    // Public properties for monitoring
    public long TotalTransferred => totalTransferred;
    public long TransferFailures => transferFailures;
    public int AudioBufferCount => evtBuffer.Count;
    public LockfreeAudioEventBuffer EvtBuffer => evtBuffer;
    public AudioEventList SortingBuffer => sortingBuffer;
}
