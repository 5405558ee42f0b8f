/*
 * A module mapping that stores the instrument ID and MIDI channel it is given. It saves an empty
 * preset, and loading a preset only mutes its delay send.
 */
using System.Collections;
using AudioHelm;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class BOBMap : MonoBehaviour, IModuleMapping, ISerializable
{
    public AudioMixer audioMixer;

    private string pdInstrumentID;
    private string pdPatchDataSend;
    private int pdMidiChannel;
    
    public void Setup(string instrumentID, int channel)
    {
        pdInstrumentID = instrumentID;
        pdMidiChannel = channel;
    }

    public void TearDown()
    {
    }

    public void Dispatch()
    {
    }

    public object Serialize()
    { 
        return new Hashtable();
    }

    public void Deserialize(object data)
    {
        // The exposed mixer parameter name comes from the ID stored by Setup, so Setup must run
        // first. -80 dB is the mixer's silent floor.
        audioMixer.SetFloat(string.Format("Send_Delay_{0}", pdInstrumentID), -80);
    }
}
