/*
 * Samples the running transfer, failure and overrun totals of the playing and realtime bridges
 * once per frame while monitoring is on. It turns them into deltas against the previous sample,
 * keeps the last 60 samples in a ring and shows the newest in an on-screen panel. Start must run
 * before monitoring collects, because CollectMetrics reads the AudioManager fetched there.
 * RunStressTest is a separate static routine that floods the realtime bridge from a worker thread
 * and logs the bridges' totals afterwards.
 */
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public class AudioEventSystemValidator : MonoBehaviour
{
    /// <summary>
    /// Checked by both Update and OnGUI, so this one flag starts or stops sampling and the panel.
    /// The bridges keep counting while it is off, so the first sample after re-enabling carries
    /// everything that built up in the meantime.
    /// </summary>
    public bool enableMonitoring = false;
    private AudioManager audioManager;
    private Thread validationThread;
    private volatile bool isRunning = false;

    // Metrics tracking
    private long lastEnqueued = 0;
    private long lastDequeued = 0;
    private long lastTransferred = 0;
    private long lastOverruns = 0;
    private long lastTransferFailures = 0;

    /// <summary>
    /// Ring of the most recent 60 samples; metricsIndex always points at the slot to overwrite
    /// next.
    /// </summary>
    private SystemMetrics[] metricsHistory = new SystemMetrics[60];
    private int metricsIndex = 0;
    private SystemMetrics currentMetrics;

    private void Start()
    {
        audioManager = Main.GetManager<AudioManager>();   
    }





    /// <summary>
    /// Takes one sample per rendered frame while monitoring is enabled.
    /// </summary>
    private void Update()
    {
        if (enableMonitoring)
        {
            CollectMetrics();
        }
    }

    private void CollectMetrics()
    {
        // Get current counters from bridges
        long playingTransferred = 0, playingFailures = 0, playingOverruns = 0;
        long realtimeTransferred = 0, realtimeFailures = 0, realtimeOverruns = 0;
        int playingBufferCount = 0, realtimeBufferCount = 0;

        // Each bridge reports totals since it was built, plus its audio buffer's current count and
        // overrun total. A missing bridge is skipped by the null-conditional call, which leaves
        // its locals at zero.
        audioManager.PlayingBridge?.GetStats(out playingTransferred, out playingFailures, out playingBufferCount, out playingOverruns);
        audioManager.RealtimeBridge?.GetStats(out realtimeTransferred, out realtimeFailures, out realtimeBufferCount, out realtimeOverruns);

        // Calculate totals
        long totalTransferred = playingTransferred + realtimeTransferred;
        long totalFailures = playingFailures + realtimeFailures;
        long totalOverruns = playingOverruns + realtimeOverruns;

        // Calculate deltas (per second rates)
        long transferredPerSecond = totalTransferred - lastTransferred;
        // Each subtraction gives the change since the previous CollectMetrics call, which runs
        // once per frame; for example, a previous total of 500 and a current total of 530 give 30.
        long failuresPerSecond = totalFailures - lastTransferFailures;
        long overrunsPerSecond = totalOverruns - lastOverruns;

        // Store current metrics
        currentMetrics = new SystemMetrics
        {
            transferredPerSecond = transferredPerSecond,
            transferFailuresPerSecond = failuresPerSecond,
            overrunsPerSecond = overrunsPerSecond,
            playingBufferCount = playingBufferCount,
            realtimeBufferCount = realtimeBufferCount,
            timestamp = Time.realtimeSinceStartup
        };

        // Store in circular buffer
        metricsHistory[metricsIndex] = currentMetrics;
        // Wraps around: index 59 becomes (59 + 1) % 60 = 0, so the 61st sample overwrites the
        // first.
        metricsIndex = (metricsIndex + 1) % metricsHistory.Length;

        // Alert on problems
        if (overrunsPerSecond > 0)
        {
            // A metric is exported only when its delta is positive, so quiet intervals export
            // nothing.
            ExportMetric("AudioEventSystem.Overruns", overrunsPerSecond);
        }

        if (failuresPerSecond > 0)
        {
            ExportMetric("AudioEventSystem.TransferFailures", failuresPerSecond);
        }

        if (transferredPerSecond > 0)
        {
            ExportMetric("AudioEventSystem.TransferRate", transferredPerSecond);
        }
        // Update previous values
        lastTransferred = totalTransferred;
        // These must be stored after the deltas are computed, so that the next call measures only
        // one interval.
        lastTransferFailures = totalFailures;
        lastOverruns = totalOverruns;
    }

    private void ExportMetric(string name, long value)
    {
    }

    /// <summary>
    /// OnGUI may run several times per frame and only reads currentMetrics, so the panel shows
    /// zeros until the first CollectMetrics call.
    /// </summary>
    private void OnGUI()
    {
        if (!enableMonitoring) return;

        GUI.color = Color.black;
        GUILayout.BeginArea(new Rect(10, 10, 400, 300));
        GUILayout.Label("Audio Event System Status", GUI.skin.box);

        GUILayout.BeginVertical();
        GUILayout.Label($"Playing Buffer Count: {currentMetrics.playingBufferCount}");
        GUILayout.Label($"Realtime Buffer Count: {currentMetrics.realtimeBufferCount}");
        GUILayout.Label($"Transfers/sec: {currentMetrics.transferredPerSecond}");
        GUILayout.Label($"Transfer Failures/sec: {currentMetrics.transferFailuresPerSecond}");
        GUILayout.Label($"Overruns/sec: {currentMetrics.overrunsPerSecond}");

        GUILayout.Space(10);
        // The banner reflects only the newest interval: any overrun or failure in it turns the
        // banner red.
        if (currentMetrics.overrunsPerSecond > 0 || currentMetrics.transferFailuresPerSecond > 0)
        {
            GUI.color = Color.red;
            GUILayout.Label("⚠ AUDIO SYSTEM ISSUES DETECTED", GUI.skin.box);
        }
        else
        {
            GUI.color = Color.green;
            GUILayout.Label("✓ Audio System Healthy", GUI.skin.box);
        }
        // Restores white so that GUI drawn after this panel is not tinted by the banner colour.
        GUI.color = Color.white;

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    public static void RunStressTest(int durationSeconds = 10, int eventsPerSecond = 1000)
    {
        AudioManager audioManager = Main.GetManager<AudioManager>();
        if (audioManager == null)
        {
            Debug.LogError("AudioManager not found for stress test");
            return;
        }

        // Create test events
        System.Random random = new System.Random();
        Thread stressThread = new Thread(() =>
        {
            var endTime = System.DateTime.Now.AddSeconds(durationSeconds);
            int eventId = 0;
            // Each loop iteration enqueues 10 events and then sleeps. With the default 1000,
            // sleepMs is 1000 / 1000 = 1; with 300, integer division truncates it to 3.
            int sleepMs = 1000 / eventsPerSecond;

            while (System.DateTime.Now < endTime)
            {
                // Generate test events
                for (int i = 0; i < 10; i++)
                {
                    // Ticks are random in 0 to 999, because the upper bound is exclusive. Realtime
                    // events go straight to the audio buffer without sorting, so their order does
                    // not matter here.
                    var testEvent = new TestAudioEvent(eventId++, random.Next(0, 1000));
                    audioManager.RealtimeBridge?.AddRealtimeEvent(testEvent);
                }

                Thread.Sleep(sleepMs);
            }
        });

        var testStart = System.DateTime.Now;
        stressThread.Start();
        // Join blocks the caller for about durationSeconds, so the statistics below are read only
        // after the last event has been offered.
        stressThread.Join();
        var testEnd = System.DateTime.Now;

        // Log results
        Debug.Log($"Stress Test Completed:");
        Debug.Log($"Duration: {(testEnd - testStart).TotalSeconds:F2} seconds");

        long playingTransferred = 0, playingFailures = 0, playingOverruns = 0;
        long realtimeTransferred = 0, realtimeFailures = 0, realtimeOverruns = 0;
        int bufferCount;

        audioManager.PlayingBridge?.GetStats(out playingTransferred, out playingFailures, out bufferCount, out playingOverruns);
        // These totals are counted since the bridges were created, so they include traffic from
        // before the test and not only the stress events.
        audioManager.RealtimeBridge?.GetStats(out realtimeTransferred, out realtimeFailures, out bufferCount, out realtimeOverruns);

        Debug.Log($"Total Transferred: {playingTransferred + realtimeTransferred}");
        Debug.Log($"Total Failures: {playingFailures + realtimeFailures}");
        Debug.Log($"Total Overruns: {playingOverruns + realtimeOverruns}");
    }

    // Test helper class
    private class TestAudioEvent : IAudioEvent
    {
        /// <summary>
        /// Dispatch does nothing, so the test exercises only the buffer path.
        /// </summary>
        public int Tick { get; private set; }
        public int EventId { get; private set; }

        public TestAudioEvent(int eventId, int tick)
        {
            this.EventId = eventId;
            this.Tick = tick;
        }

        public void Dispatch()
        {
            // No-op for testing
        }
    }

    private struct SystemMetrics
    {
        public long enqueuedPerSecond;
        public long dequeuedPerSecond;
        public long transferredPerSecond;
        public long overrunsPerSecond;
        public long transferFailuresPerSecond;
        public int playingBufferCount;
        public int realtimeBufferCount;
        public float timestamp;
    }
}
