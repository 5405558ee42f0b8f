/*
 * Exposes incoming MIDI as four static events, one each for notes, control changes, pitch bends
 * and program changes, each carrying a small argument object. SendControl is a static way to send
 * a control change through the scene's instance. Each argument class fixes its message values at
 * construction and leaves the channel writable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Midi;

public class MidiUnity : MonoBehaviour
{
    public static MidiUnity instance;
    
    public static event Action<NoteOnArgs> NoteIn;
    public static event Action<ControlArgs> ControlIn;
    
    public static event Action<PitchBendArgs> PitchBendIn;
    public static event Action<ProgramChangeArgs> ProgramChangeIn;
    
    InputDevice.NoteOnHandler noteOnHandler;
    InputDevice.ControlChangeHandler controlChangeHandler;
    InputDevice.PitchBendHandler pitchBendHandler;
    InputDevice.ProgramChangeHandler programChangeHandler;
    
    //avoid any problems with unity thread stuff, use queues to pass around all incoming midi
    Queue<NoteOnMessage> noteQueue;
    Queue<ControlChangeMessage> controlQueue;
    Queue<PitchBendMessage> pitchBendQueue;
    Queue<ProgramChangeMessage> programChangeQueue;
    
    /// <summary>
    /// Calls made while instance is null are dropped without an error.
    /// </summary>
    public static void SendControl(int channel, int control, int value)
    {
        if (instance != null)
        {
            instance.SendControlToMidi(channel,control,value);
        }
    }
    
    void Awake()
    {

    }

    void Update()
    {
    }

    public void SendControlToMidi(int channel, int control, int value)
    {

    }

}

public class NoteOnArgs
{
    public readonly int pitch;
    public readonly int velocity;

    /// <summary>
    /// Unlike pitch and velocity, channel can be changed after the object is built.
    /// </summary>
    public int channel;

    public NoteOnArgs(int pitch, int velocity, int channel)
    {
        this.pitch = pitch;
        this.velocity = velocity;
        this.channel = channel;
    }
}

public class ControlArgs
{
    public readonly int control;
    public readonly int value;

    public int channel;

    public ControlArgs(int control, int value, int channel)
    {
        this.control = control;
        this.value = value;
        this.channel = channel;
    }
}

public class PitchBendArgs
{
    public readonly int bend;

    public int channel;

    public PitchBendArgs(int bend, int channel)
    {
        this.bend = bend;
        this.channel = channel;
    }
}

public class ProgramChangeArgs
{
    public readonly int program;

    public int channel;

    public ProgramChangeArgs(int program, int channel)
    {
        this.program = program;
        this.channel = channel;
    }
}
