using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each port owns 16 slots. A MidiChannel holds at most one slot at a time, and the slot points
/// back to it through consumer.
/// </summary>
public class MidiPort
{
	private List<MidiSlot> slots;

	//port 1 will be 0-15, port two will be 16-31, port 3 - 32-47 port 4 - 48-63
	private const int CHANNEL_OFFSET = 16;
	
	//port number starts at 1
	private int portNumber;

	public MidiPort(int portNumber)
	{
		// The port is clamped to 1..16, so the channels it hands out range from 1 up to 256.
		this.portNumber = Mathf.Clamp(portNumber,1,16);
		
		slots = new List<MidiSlot>(16);

		//midi channels are 1-16 instead of 0 based
		for (int i = 1; i < 17; ++i)
		{
			MidiSlot slot = new MidiSlot();

			//midi channels are 1-16 instead of zero-based
			slot.channel = i + (this.portNumber -1) * CHANNEL_OFFSET;
			slots.Add(slot);
		}
	}
	
	public bool AssignChannel(MidiChannel midiChannel)
	{
		// First free slot wins, which means channels are reused lowest-first after being released.
		for (int i = 0; i < slots.Count; i++)
		{
			if (!slots[i].Used)
			{
				midiChannel.slot = slots[i];
				slots[i].consumer = midiChannel;
				return true;
			}
		}

		return false;
	}

	public void ReleaseChannel(MidiChannel midiChannel)
	{
		// A channel that was never assigned a slot throws here, because slot is null.
		midiChannel.slot.consumer = null;
		midiChannel.slot = null;
	}
	
	public int PortNumber { get { return portNumber; } }
}

public class MidiSlot
{
	public int channel;

	public MidiChannel consumer;

	public bool Used
	{
		get { return consumer != null; }
	}
}


public class MidiChannel
{
	public MidiSlot slot;
	
	//acquires a midi channel on the given port. This channel will be assigned a new MIDI channel
	//can be reassigned to another channel or port, but it will take on that new channel and outgoing midi will then be on that new channel. Incoming channel lookups will use the new channel as well
	public void Activate(MidiPort port)
	{
		if (slot != null)
		{
			// Any slot held from an earlier activation is released first, so a channel never keeps
			// two slots.
			Release(port);
		}
		
		bool assigned = port.AssignChannel(this);

		// If the port is full, slot stays null and Channel will throw.
		if (!assigned)
		{
			Debug.LogWarning("There are no midi channels available on port "+port.PortNumber);
		}
	}

	//force assigns a channel number, not port aware. only should be used if you know what you're doing.
	public void ForceChannel(int channel)
	{
		// This slot is not registered with any port, so the port cannot stop another channel from
		// taking the same number.
		slot = new MidiSlot();
		slot.channel = channel;
	}
	
	//used to release the midi channel slot if you want to keep this midi channel around but don't enjoy being activated
	public void Release(MidiPort port)
	{
		port.ReleaseChannel(this);
	}
	
	//return the actual midi channel that the channel is registered with
	//assumes Activate() has been called before
	public int Channel
	{
		get {
			if(slot == null)
				throw new System.Exception("Please call Activate() before trying to access channel number");
			
			return slot.channel; }
	}
	
	//libPD channel is equal to the Midi Channel-1. Since midi is non zero based, and lib pd channel is zero based
	public int LibPDChannel
	{
		get { return Channel - 1; }
	}


}
