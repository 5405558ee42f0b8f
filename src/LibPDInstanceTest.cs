/*
 * Inspector-driven harness that copies its serialized fields each frame into the identically named
 * values of the selected track's CX7Map. It then calls Dispatch, so every value is pushed out
 * every frame. GetValue scans ValuesList linearly and returns null when no value has that name.
 */
using MonsterLove.StateMachine;
using System;
using UnityEngine;

public class LibPDInstanceTest : MonoBehaviour
{
    [Range(0, 1)]
    public float gain;
    [Range(0,1)]
    public float aAmpG;
    public int aDsp;
    [Range(0, 100)]
    public float aEnvS;
    [Range(0, 1000)]
    public float aEnvR;

    CX7Map cx7Map;
    TrackManager trackManager;

    private void Start()
    {
        trackManager = Main.GetManager<TrackManager>();
    }

    private void Update()
    {
        if (cx7Map == null)
        {
            // Retried each frame until the selected track's mapping is a CX7Map. Once found, it is
            // kept even if the selection changes.
            cx7Map = trackManager.GetSelectedTrack().Instrument.Mapping as CX7Map;
        }

        if (cx7Map == null)
        {
            return;
        }

        GetValue("gain").Value = gain;
        GetValue("A-ampG").Value = aAmpG;
        GetValue("A-dsp").Value = aDsp;
        GetValue("A-envS").Value = aEnvS;
        GetValue("A-envR").Value = aEnvR;

        cx7Map.Dispatch();
    }

    private MidiValue GetValue(string name)
    {
        for (int i = 0; i < cx7Map.ValuesList.Count; i++)
        {
            MidiValue val = cx7Map.ValuesList[i];
            if (val.name == name)
            {
                return val;
            }
        }

        return null;
    }
}
