/*
 * Note-on event that SetNoteOnProps can refill. When dispatched, it sends channel, pitch and
 * velocity to the Pd wrapper, then triggers the attached node's instance if a node was given.
 */
using UnityEngine;

public class NoteOnAudioEvent : AudioEvent
{
    private int channel;
    private int pitch;
    private int velocity;
    private Node node;

    public NoteOnAudioEvent()
    {

    }

    public void SetNoteOnProps(int channel, int pitch, int velocity, int tick, Node node = null)
    {
        this.channel = channel;
        this.pitch = pitch;
        this.velocity = velocity;
        this.node = node;
        // The tick is used to sort the event.
        this.tick = tick;
    }

    public override void Dispatch()
    {
        LibPdWrapper.SendNoteOn(Channel, Pitch, Velocity);
        if(node != null)
        {
            node.instance.TriggerFromAudioThread();
        }
    }

    public int Channel => channel;
    public int Pitch => pitch;
    public int Velocity => velocity;

    /// <summary>
    /// Changes only the velocity; tick, pitch and node stay as they were.
    /// </summary>
    public void SetVelocity(int velocity)
    {
        this.velocity = velocity;
    }

}
