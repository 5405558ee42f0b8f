/*
 * Holds the state of a menu tile: a localisation id and a ViewController mode, both as
 * PropertyStore values, saved and loaded as strings. The graph-walking members of the interface do
 * nothing, and Tile and Node are always null.
 */
using System;
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;

public class TileMenuBehaviour : ITileBehaviour
{
    public PropertyStore<string> locID = new PropertyStore<string>("Default");
    public PropertyStore<ViewController.Modes> viewMode = new PropertyStore<ViewController.Modes>(ViewController.Modes.Play);

    /// <summary>
    /// Set only by Deserialize and copied into locID straight away.
    /// </summary>
    string localisationID;

    public Tile Tile { get => null; set { } }
    public new Node Node { get => null; set { } }
    public bool Marked { get; set; }
    public bool Mark(GraphData data)
    {
        return false;
    }

    public object Serialize()
    {
        var data = new Dictionary<string, object>();
        data.Add("localisationID", locID.Value);
        // The mode is saved by enum name. Deserialize parses that name back with Enum.Parse, which
        // throws if it is not a member of ViewController.Modes; both keys are required when
        // loading.
        data.Add("viewMode", viewMode.Value.ToString());
        return data;
    }

    public void Deserialize(object data)
    {
        var json = (Dictionary<string, object>)data;

        localisationID = (string)json["localisationID"];
        locID.Value = localisationID;
        viewMode.Value = (ViewController.Modes)Enum.Parse(typeof(ViewController.Modes), (string)json["viewMode"]);
    }

    public void Reset(GraphData data)
    {
    }

    public bool StartWalk(GraphData data)
    {
        return false;
    }

    public void StopWalk(GraphData data) { }

    public void UpdateTick(Tick tick) { }
}
