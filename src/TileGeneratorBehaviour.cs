/*
 * Simulates a generator tile that pulses all outgoing edges every 960 ticks. StartWalk fires at
 * once and starts the period. Mark counts deltaTicks down and, at each period end, fires, or skips
 * and sets disabled when any input edge is pulsing into it. perc reports progress through the
 * period for the graphic, and UpdateTick advances the ticked properties and raises Updated with
 * the real tick.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using System;
using UnityEngine.SceneManagement;
using MonsterLove.Data;

using RSG;

internal class TileGeneratorBehaviour : INodeBehaviourTimed, ITileBehaviour
{
    public event Action<int> Updated;

    public TileGeneratorBehaviour(Tile tile)
    {
        Tile = tile;
    }

    private bool doMark = false;
    private int timeRemaining = 0;

    public bool Marked { get; set; }

    public Tile Tile { get; set; }

    public TickedProperty<float> perc = new TickedProperty<float>(0f);
    public TickedProperty<bool> disabled = new TickedProperty<bool>(false);
    public TickedProperty<bool> bitOn = new TickedProperty<bool>(false);

    public void Reset(GraphData data)
    {
        prevTick = -1;

        perc.Reset(0f);
        disabled.Reset(false);
        bitOn.Reset(false);

        timeRemaining = 0;
    }

    public bool StartWalk(GraphData data)
    {
        for (var i = 0; i < Tile.Hub.EdgesOutput.Count; i++)
        {
            var currentOut = Tile.Hub.EdgesOutput[i];
            currentOut.Marked = true;
        }

        Marked = true;
        bitOn.SetValue(true, data.tick);

        timeRemaining = 960;

        return Marked;
    }

    private int prevTick = -1;

    public bool Mark(GraphData data)
    {
        if (prevTick == data.tick.tickTime)
        {
            return Marked;
        }

        // Marked is cleared on each new tick and set true only on a tick where the generator
        // fires.
        Marked = false;

        timeRemaining -= data.deltaTicks;
        prevTick = data.tick.tickTime;
        if (timeRemaining <= 0)
        {

            var doPulseOut = true;
            for (var i = 0; i < Tile.Hub.EdgesInput.Count; i++)
            {
                var currentIn = Tile.Hub.EdgesInput[i];
                if (currentIn.CheckPulse(Tile.Hub, false))
                {
                    doPulseOut = false;
                    disabled.SetValue(true, data.tick);
                    bitOn.SetValue(false, data.tick);
                    break;
                }
            }

            if (doPulseOut)
            {
                disabled.SetValue(false, data.tick);
                bitOn.SetValue(true, data.tick);

                for (var i = 0; i < Tile.Hub.EdgesOutput.Count; i++)
                {
                    var currentOut = Tile.Hub.EdgesOutput[i];
                    currentOut.Marked = true;
                }
            }

            Marked = doPulseOut;

            // Adding 960 instead of assigning it keeps any overshoot: -40 becomes 920.
            timeRemaining += 960;
        }

        // Progress through the period: 860 ticks left gives 1 - 860 / 960 ≈ 0.10.
        var t = 1f - timeRemaining / 960f;
        perc.SetValue(t, data.tick);

        return Marked;
    }

    public void StopWalk(GraphData data)
    {
        timeRemaining = 0;
        prevTick = -1;

        bitOn.SetValue(false, data.tick);
    }

    public void UpdateTick(Tick tick)
    {
        perc.Update(tick);
        disabled.Update(tick);
        bitOn.Update(tick);

        Updated?.Dispatch(tick.RealTick);
    }

    public object Serialize()
    {
        return null;
    }

    public void Deserialize(object data)
    {
    }

    public TicksRemaining TicksRemaining()
    {
        // The generator always reports itself as armed.
        return new TicksRemaining { ticks = timeRemaining, armed = true };
    }

    public Node Node
    {
        get { return null; }
        set { }
    }
}
