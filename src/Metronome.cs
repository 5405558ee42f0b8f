/*
 * Turns the audio DSP clock into a tick count of 960 ticks per quarter note and broadcasts it
 * through the Ticked event. Setup runs from Awake and derives samples per tick from bpm, the beat
 * value and the output sample rate. Play fixes a start sample pushed into the future by
 * startLookahead plus lookAhead. Update then passes the DSP time to Tick each frame; Tick measures
 * the lookahead-shifted sample position against that start and raises Ticked while playing. The
 * conversion helpers map ticks to sample positions and back, using the same start sample and rate.
 */
using System;
using UnityEngine;

// positive lookahead value in relation to current tick time is really in the past. and negative look ahead in relation to current tick time is really in the future
// ex. use a positive value for sample delays and delay the audio by that amount, and use a negative value to advance the audio start time
public struct Tick
{
    public int tickTime;
    public int deltaTicks;

    //readonly
    public int RealTick { get { return tickTime - ahead; } }

	// describes how many ticks the metronome is looking ahead of the audio present. tick looks ahead so audio can be computed at the right time.
    public int ahead;

    public Tick(int tickTime, int deltaTicks, int ahead = 0)
    {
        this.tickTime = tickTime;
        this.deltaTicks = deltaTicks;
        this.ahead = ahead;
    }

    public override string ToString()
    {
        return string.Format("[Tick] Tick Time: {0}, Delta Ticks: {1}, Ahead: {2}",tickTime,deltaTicks,ahead);
    }
}

public class Metronome : Singleton<Metronome>
{
    public float bpm = 120;
    public float timeSigNumBeats = 4;
    public float timeSigBeatVal = 4;

    public const int TICKS_PER_WHOLE = 3840;
    public const int TICKS_PER_HALF = 1920;
    public const int TICKS_PER_QUARTER = 960;
    public const int TICKS_PER_EIGHTH = 480;
    public const int TICKS_PER_SIXTEENTH = 240;

    /// <summary>
    /// Added only once, in Play; with both defaults the start sample lies 2048 samples past the
    /// Play call.
    /// </summary>
    public UInt64 startLookahead = 1024;
    public UInt64 lookAhead = 1024;

    public event Action<Tick> Ticked;

    [HideInInspector]
    public int sampleRate;

    [HideInInspector]
    public double secPerBeat;
    [HideInInspector]
    public double secPerTick;
    [HideInInspector]
    public double samplesPerTick;
    [HideInInspector]
    public double absoluteTickTime;

    [HideInInspector]
    public int tickTime = 0;
    [HideInInspector]
    public int deltaTicks;
    [HideInInspector]
    public int ahead;

    UInt64 dawnOfTimeSample;
    UInt64 startSample;
    [HideInInspector]
    public UInt64 lastSample = 0;
    UInt64 ticksSinceDawnOfTime;

    int lastTickTime = 0;
    bool _playing = false;
    Tick _currentTick;

    private void Awake()
    {
        Setup();
    }

    private void Update()
    {
        Tick(AudioSettings.dspTime);
    }

    public void Setup()
    {
        Setup(AudioSettings.outputSampleRate,AudioSettings.dspTime);
    }

    public void Setup(int sampleRate, double dspTime)
    {
        Debug.Log(string.Format("Metronome: Sample Rate: {0} Start DSP Time {1}", sampleRate, dspTime));
        this.sampleRate = sampleRate;

        // Example: bpm 120 gives 0.5 s per beat, and beat value 4 gives 960 ticks per beat, so at
        // 48000 Hz there are 25 samples per tick.
        secPerBeat = 60f / bpm;
        secPerTick = secPerBeat / tickPerNote(timeSigBeatVal);
        samplesPerTick = secPerTick * this.sampleRate;

        dawnOfTimeSample = (UInt64)(Math.Round(dspTime * sampleRate));
    }

    public void Play()
    {
        Play(AudioSettings.dspTime);
    }

    public void Play(double dspTime)
    {
        if(_playing)
            return;

        // Example: a Play call at DSP sample 96000 with the default lookaheads gives startSample
        // 98048.
        startSample = (UInt64)(Math.Round(dspTime * sampleRate))+startLookahead+lookAhead;
        lastSample = startSample;
        absoluteTickTime = 0;

        _currentTick.tickTime = 0;
        _currentTick.deltaTicks = 0;
        _currentTick.tickTime = tickTime = 0;
        _currentTick.deltaTicks = deltaTicks = 0;
        _playing = true;
    }

    public void Tick(double dspTime)
    {
        UInt64 futureSample = (UInt64)(Math.Round(dspTime * sampleRate));

        // A DSP sample of 97049 gives 98073 here. That is 25 samples, or 1 tick, past a start of
        // 98048, so ticks begin about startLookahead samples after Play.
        UInt64 currentSample = futureSample + lookAhead;

        ticksSinceDawnOfTime = (UInt64)Math.Round((futureSample - dawnOfTimeSample) / samplesPerTick);

		//we don't need every sample, so just grab the last one that happens after a period.
        if (currentSample > lastSample)
        {
            lastTickTime = tickTime;
            absoluteTickTime = (currentSample - startSample) / samplesPerTick;
            tickTime = (int)Math.Round(absoluteTickTime);
            deltaTicks = tickTime - lastTickTime;

            lastSample = currentSample;

            // With lookAhead 1024 and 25 samples per tick this is round(40.96) = 41, so RealTick
            // lies 41 ticks behind tickTime.
            ahead = (int)Math.Round(lookAhead / samplesPerTick);

            _currentTick.tickTime = tickTime;
            _currentTick.deltaTicks = deltaTicks;
            _currentTick.ahead = ahead;

            // The tick state above keeps updating after Stop, but listeners are only called while
            // playing, and they receive a copy of the struct.
            if (Ticked != null && _playing)
            {
                Ticked(_currentTick);
            }
        }
    }

    public void Stop()
    {
        _playing = false;
    }


    public bool playing { get { return _playing; } }
    public Tick currentTick { get { return _currentTick; } }


    //quantity is a ratio between a note value and 4
    float tickPerNote(float noteValue)
    {
        float quantity = noteValue / 4;
        return Mathf.RoundToInt(TICKS_PER_QUARTER / quantity);
    }

    public void SetBPM(float bpm)
    {
        this.bpm = bpm;
        // Setup also resets the dawn sample but keeps startSample, so later tick positions apply
        // the new samplesPerTick to the whole span since Play.
        Setup();
    }

    public float TimePerNote(int note)
    {
        return (float)secPerTick * (float)TICKS_PER_QUARTER / ((float)note / 4f);
    }

    public ulong TickToSampleTime(int tick)
    {
        if (!_playing)
            throw new Exception("Tick time has no meaning unless the metronome is already playing, by calling metronome.play()");

        return startSample + TicksToSamples(tick);
    }

    public UInt64 TicksToSamples(int ticks)
    {
        return (UInt64)(Math.Round(ticks * samplesPerTick));
    }

    public long SampleToTick(UInt64 sample, bool useTicksSinceDawnOfTime = false)
    {
        if (useTicksSinceDawnOfTime)
        {
            return (long)(Math.Round((sample - dawnOfTimeSample)/samplesPerTick));
        }
        else
        {
            if (!_playing)
                throw new Exception("Tick time has no meaning unless the metronome is already playing, by calling metronome.Play()");

            lastRead = sample;

            // Samples before the start map to -1, which also keeps the unsigned subtraction below
            // from wrapping.
            if (sample < startSample)
                return -1;
            
            return (long)(Math.Round((sample - startSample)/samplesPerTick));
        }
    }

    public UInt64 TicksSinceDawnOfTime {get {return ticksSinceDawnOfTime;}}

    public static bool Playing
    {
        get { return Instance.playing; }
    }

    public static float BPM
    {
        get { return Instance.bpm; }
    }

    public static Tick CurrentTick
    {
        get
        {
            return Instance.currentTick;
        }
    }

    public static int MeterToTicks(float meter)
    {
        // Example: meter 4 gives 960, 8 gives 480 and 1 gives 3840, the same values as the tick
        // constants.
        return Mathf.RoundToInt((4f / meter) * (float)TICKS_PER_QUARTER);
    }

    UInt64 lastRead;
}
