using System;
using MonsterLove.Data;
using UnityEngine;

/// <summary>
/// Represents a pulse travelling along one edge. The constructor registers the pulse with the edge
/// and subscribes to the edge's destruction, so the pulse destroys itself with the edge. StartWalk
/// sets a starting age. Each Walk adds deltaTicks to that age and turns it into walked distance
/// (age times speed, clamped to the edge's Distance), the fraction t, and realT, which is measured
/// from wall tick time. Destroy undoes the constructor's registrations and then raises Destroyed.
/// </summary>
public class Pulse
{
    public Edge edge;
    public float t; 
    private float realT;

    /// <summary>
    /// Ticks elapsed since the start. It is not clamped, so it can run past the edge end, which
    /// TicksAhead measures.
    /// </summary>
    private int age;

    private int startTick;

    public int walkedTicks;
    public int walkedSinceUpdate;

    public int realTicks;
    private bool isGhost;
    private bool blocked;

    public event Action Updated = ()=>{};
    public event Action<Pulse> Destroyed;

    public float speed = 1;

    bool newborn = true;

    public Pulse(Edge edge)
    {
        this.edge = edge;
        edge.AddPulse(this);
        edge.Destroyed += HandleEdgeDestroyed;
        walkedTicks = 0;
        newborn = true;
    }

    void HandleEdgeDestroyed (Edge edge)
    {
        Destroy();
    }

    public void StartWalk(int startOffset)
    {
        StartWalk(new Tick(), startOffset);
    }

    public void StartWalk(Tick tick, int startOffset = 0)
    {
        // For example, with Distance 960 and speed 2, an offset of 480 is accepted but 481 gives
        // 962 and throws.
        if (startOffset * speed > edge.Distance)
            throw new ArgumentException("the start tick supplied is already beyond the maximum walkable distance at speed of " + speed);

        startTick = tick.tickTime;
        age = startOffset; 
        walkedTicks = Mathf.RoundToInt(age * speed);
        walkedSinceUpdate = 0;
        realTicks = 0;
    }

    public void Walk(int deltaTicks)
    {
        Walk(new Tick(deltaTicks, deltaTicks, 0));
    }

    public void Walk(Tick tick)
    {
        int old = walkedTicks;
 
        age += tick.deltaTicks;
        // Trace with Distance 960 and speed 1: age 900 plus delta 120 makes 1020, which is clamped
        // to 960. walkedSinceUpdate is then 60 and t is 1.
        walkedTicks = Mathf.Clamp(Mathf.RoundToInt(age * speed), 0, edge.Distance);
        
        walkedSinceUpdate = walkedTicks - old;
        t = (float)walkedTicks / (float)edge.Distance;
        t = Mathf.Clamp01(t);

        // Real progress comes from the tick clock, less the ticks the tick runs ahead and less the
        // start tick. It is independent of the accumulated age.
        realTicks = tick.tickTime - tick.ahead - startTick;
        int realTick = Mathf.RoundToInt(realTicks * speed);
        realT = (float)realTick / (float)edge.Distance;

        if (Updated != null)
            Updated();
    }

    public void Destroy()
    {
        edge.Destroyed -= HandleEdgeDestroyed;
        edge.RemovePulse(this);
        Destroyed.Dispatch(this);
    }

    /// <summary>
    /// Derived only from walkedTicks, so a pulse started with offset 0 reads as newborn until its
    /// first non-zero step.
    /// </summary>
    public bool Newborn => walkedTicks == 0;

    public bool IsGhost { get => isGhost; set => isGhost = value; }
    public bool Blocked { get => blocked; set => blocked = value; }

    public int TicksRemaining => edge.Distance - walkedTicks;

    /// <summary>
    /// realT is stored unclamped and clamped only when read.
    /// </summary>
    public float RealT { get => Mathf.Clamp01(realT); set => realT = value; }
    public Vector3 BlockedPos
    { 
        get
        {
            // Logs an error on every read.
            Debug.LogError("This code should be refactored into a view");
            Vector3 v = edge.HubA.WorldPosition - edge.HubB.WorldPosition;
            
            v.Normalize();
            
            // Returns the point 0.22 units from HubB along the direction towards HubA.
            return edge.HubB.WorldPosition + v * 0.22f;
        }
    }
    
    /// <summary>
    /// Returns how many ticks the age has run past the edge end. With Distance 960, speed 2 and age
    /// 500, age times speed is 1000, which is over 960, so the result is 500 minus 480, which is
    /// 20.
    /// </summary>
    public int TicksAhead()
    {
        if (age * speed <= edge.Distance)
            return 0;
        else
            return age - Mathf.RoundToInt(edge.Distance / speed);
    }

    public override string ToString()
    {
        return string.Format ("Pulse: [t= {0}, tick={1}]", t, walkedTicks);
    }
}
