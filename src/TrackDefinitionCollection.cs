/*
 * Holds track definitions indexed by track ID. An out-of-range ID logs an error and falls back to
 * entry 0, which still throws if the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackDefinitionCollection : ScriptableObject
{
    public List<TrackDefinition> definitions;

    public Material defaultMaterial;
    public Material defaultMetaMaterial;

    public TrackDefinition GetTrackDefinition(int trackID)
    {
        if (trackID < 0 || trackID >= definitions.Count)
        {
            Debug.LogErrorFormat("TrackDefinitionCollection.GetTrackDefinition - trackID {0} is out of bounds. Size {1}", trackID, definitions.Count);
            trackID = 0;
        }

        return definitions[trackID];
    }
}
