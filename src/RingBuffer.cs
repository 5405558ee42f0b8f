/*
 * Streams beats through a looping AudioClip used as a ring buffer. Awake sizes the clip from the
 * tempo, and PrepareClip writes the first two beats. StartPlaying starts the source and a
 * coroutine. Each time playback reaches the next write point, the coroutine writes the following
 * beat one beat ahead of it, wrapping offsets at the clip length.
 */
using System.Collections;
using UnityEngine;

public class RingBuffer : MonoBehaviour
{
    public float bpm;
    public int nbOfBeats;
    public int nbOfChannels;
    public bool is3DClip;
    public int longestSample;

    int samplesPerBeat;
    const int SampleRate = 24000;

    AudioClip clip;
    int clipLength;
    AudioSource source;

    int nextSetDataPoint;
    int nextOffsetInClip;
    int currentBeat;

    int beatToFill;

    void Awake()
    {
        float beatsPerSecond = bpm / 60.0f;
        // Example: 120 bpm is 2 beats per second, so 12000 samples per beat at 24000 Hz.
        samplesPerBeat = (int)(SampleRate / (beatsPerSecond));

        source = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        source.loop = true;

        if (longestSample < samplesPerBeat)
        {
            longestSample = samplesPerBeat;
        }

        // Two of the longest sample plus one second, so 12000 gives 48000.
        clipLength = longestSample * 2 + SampleRate;
        clip = AudioClip.Create("RingClip", clipLength, nbOfChannels, SampleRate, is3DClip, false);
        source.clip = clip;
    }

    bool clipWillLoop;
    bool keepSettingData;
    
    public void PrepareClip(float[] beat0Data, float[] beat1Data)
    {
        clip.SetData(beat0Data, 0);
        clip.SetData(beat1Data, samplesPerBeat);

        nextSetDataPoint = samplesPerBeat;
        nextOffsetInClip = 2 * samplesPerBeat;
        beatToFill = 2; // next FX will be for beat #2
    }

    public void StartPlaying()
    {
        source.Play();
        StartCoroutine(MonitorClip());
    }

    IEnumerator MonitorClip()
    {
        keepSettingData = true;
        while (keepSettingData)
        {
            if (clipWillLoop)
            {
                // we're waiting for the loop to happen
                while (source.timeSamples > 10000)
                    yield return null;

                clipWillLoop = false;
            }

            while (source.timeSamples < nextSetDataPoint)
            {
                yield return null;
            }

            // update the clip data
            clip.SetData(GetDataForBeatNb(beatToFill), nextOffsetInClip);
            // nbOfBeats must be above zero or the modulo throws.
            beatToFill = (beatToFill + 1) % nbOfBeats;
            nextSetDataPoint = (nextSetDataPoint + samplesPerBeat) % clipLength;
            nextOffsetInClip = (nextOffsetInClip + samplesPerBeat) % clipLength;
            // Once the write offset has wrapped behind the play head, the next pass first waits
            // for playback itself to wrap (timeSamples at or below 10000).
            if (nextOffsetInClip < source.timeSamples)
            {
                // we want the clip to begin playing again!!!
                clipWillLoop = true;
            }
        }
    }

    float[] GetDataForBeatNb(int beatNb)
    {
        return new float[0];
    }
}
