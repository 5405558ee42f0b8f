/*
 * Uses Unity's audio filter callback as a clock. For each buffer it raises the static Ticked event
 * with the current DSP time in samples plus a fixed 128, leaving the audio data untouched.
 * Handlers run on Unity's audio thread.
 */
using System;
using UnityEngine;

public class LibPdFilterDummy : MonoBehaviour
{
    private int sampleRate;

    void Awake()
    {
        sampleRate = AudioSettings.outputSampleRate;
    }

    public static event Action<UInt64> Ticked;

    public void OnAudioFilterRead(float[] data, int channels)
    {
        ulong totalSamples = 128;
        ulong samplesStart = (ulong)Math.Round(AudioSettings.dspTime * sampleRate);
        ProcessEvents(samplesStart + totalSamples);
    }

    private void ProcessEvents(ulong sample)
    {
        if (Ticked != null)
        {
            Ticked(sample);
        }
    }
}
