// Stand-in for LibPdIntegration's LibPdInstance (a Pure Data patch hosted by libpd): no DSP runs here, so each patch
// gets its own $0, keeps the values sent to it and its bound receivers, and prints the notes and values it is sent.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LibPdInstance : MonoBehaviour
{
	static int nextDollarZero = 1001;

	public PureDataEvents pureDataEvents = new PureDataEvents();

	int dollarZero;
	readonly Dictionary<string, float> floats = new Dictionary<string, float>();
	readonly HashSet<string> bound = new HashSet<string>();
	readonly HashSet<int> sounding = new HashSet<int>();

	void Awake()
	{
		// Each opened patch gets a fresh $0, so a clone never shares its prefab's.
		dollarZero = nextDollarZero++;
	}

	/// <summary>The patch's $0, the prefix that makes its send and receive names local to it.</summary>
	public int GetDollarZero()
	{
		if(dollarZero == 0) dollarZero = nextDollarZero++;
		return dollarZero;
	}

	public void SendFloat(string receiver, float val)
	{
		floats[receiver] = val;
		Debug.Log("[pd] " + receiver + " = " + val.ToString("0.###", CultureInfo.InvariantCulture));
	}

	public void SendBang(string receiver)
	{
		Debug.Log("[pd] bang " + receiver);
	}

	public void Bind(string symbol)
	{
		bound.Add(symbol);
	}

	public void UnBind(string symbol)
	{
		bound.Remove(symbol);
	}

	/// <summary>Velocity 0 is a note-off, as in MIDI.</summary>
	public void SendMidiNoteOn(int channel, int pitch, int velocity)
	{
		if(velocity > 0) sounding.Add(channel * 128 + pitch);
		else sounding.Remove(channel * 128 + pitch);
		Debug.Log("[pd] note on ch=" + channel + " pitch=" + pitch + " vel=" + velocity);
	}
}

/// <summary>The events a patch raises towards the game; only messages are used.</summary>
[System.Serializable]
public class PureDataEvents
{
	public StringStringObjArrEvent Message = new StringStringObjArrEvent();
}
