using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the pulses travelling on the board. Each pulse on an edge that has a view may get a marker
/// (pulsePrefab) that rides along the edge; DeleteAllPulses ends every pulse when a walk stops.
/// </summary>
public class PulseManger : MonoBehaviour
{
    public GameObject pulsePrefab;

    List<Pulse> pulses = new List<Pulse>();
    Dictionary<Pulse, GameObject> markers = new Dictionary<Pulse, GameObject>();

    public List<Pulse> Pulses => pulses;

    public void AddPulse(Pulse pulse)
    {
        if (pulses.Contains(pulse))
        {
            return;
        }

        pulses.Add(pulse);
        pulse.Destroyed += HandlePulseDestroyed;

        // Pulses on edges without a view (virtual and kill links) have nothing to ride along.
        if (pulsePrefab != null && pulse.edge != null && pulse.edge.Instance != null)
        {
            var marker = PoolManager.SpawnObject(pulsePrefab);
            markers.Add(pulse, marker);
            PlaceMarker(pulse, marker);
        }
    }

    public void DeleteAllPulses()
    {
        // Backwards, since each Destroy comes back through HandlePulseDestroyed and removes the entry.
        for (int i = pulses.Count - 1; i >= 0; i--)
        {
            if (i < pulses.Count)
            {
                pulses[i].Destroy();
            }
        }

        for (int i = pulses.Count - 1; i >= 0; i--)
        {
            RemovePulse(pulses[i]);
        }
    }

    void HandlePulseDestroyed(Pulse pulse)
    {
        RemovePulse(pulse);
    }

    void RemovePulse(Pulse pulse)
    {
        pulse.Destroyed -= HandlePulseDestroyed;
        pulses.Remove(pulse);

        GameObject marker;
        if (markers.TryGetValue(pulse, out marker))
        {
            markers.Remove(pulse);
            PoolManager.ReleaseObject(marker);
        }
    }

    void LateUpdate()
    {
        foreach (var pair in markers)
        {
            PlaceMarker(pair.Key, pair.Value);
        }
    }

    void PlaceMarker(Pulse pulse, GameObject marker)
    {
        var instance = pulse.edge.Instance;
        if (instance == null)
        {
            return;
        }
        marker.transform.position = Vector3.Lerp(instance.PositionA, instance.PositionB, pulse.RealT);
    }
}
