using UnityEngine;
using MonsterLove.Data;

/// <summary>
/// Plays the XOR node's animation from its behaviour's animTimeline. OnAttach binds the timeline's
/// boolean to the choice of clip and its percentage to the clip's playback time. OnRemove unbinds
/// both and drops the reference. When the animation starts, the clip is picked by the current
/// edgeCount. When it stops, clip 0 is played. The graphic does nothing if the actor's behaviour is
/// not an NodeXORBehaviour.
/// </summary>
public class NodeXorGraphic : MonoBehaviour, IActorGraphic
{
    public NodeXorParams animParams;
    public new Animation animation;

    NodeXORBehaviour behaviour;

    /// <summary>
    /// Clip index chosen in OnAnimPlayingChanged. OnAnimTimeChanged reads it to find the clip to
    /// scrub.
    /// </summary>
    int animIndex;

    void Awake()
    {
    }

    void Update()
    {
    }

    public void OnAttach(IActor actor)
    {
        behaviour = (actor.Hub.Behaviour as NodeXORBehaviour);
        if (behaviour != null)
        {
            behaviour.animTimeline.valPerc.BindReal(OnAnimTimeChanged);
            behaviour.animTimeline.valBool.BindReal(OnAnimPlayingChanged);
        }
    }

    public void OnRemove(IActor actor)
    {
        behaviour = (actor.Hub.Behaviour as NodeXORBehaviour);
        if (behaviour != null)
        {
            behaviour.animTimeline.valPerc.UnbindReal(OnAnimTimeChanged);
            behaviour.animTimeline.valBool.UnbindReal(OnAnimPlayingChanged);
        }
        behaviour = null;
    }

    void OnAnimPlayingChanged(bool isPlaying)
    {
        // clips must hold at least edgeCount + 1 entries. For example, two pulsing inputs need
        // clips[2].
        animIndex = behaviour.edgeCount.ValueReal;
        if(isPlaying)
        {
            animation.clip = animParams.clips[animIndex];
            animation.Play(PlayMode.StopAll);
        }
        else
        {
            // animIndex still holds the edge count here, so later time changes scrub clip
            // animIndex rather than clip 0.
            animation.clip = animParams.clips[0];
            animation.Play(PlayMode.StopAll);
        }
    }

    void OnAnimTimeChanged(float t)
    {
        string key = animParams.clips[animIndex].name;

        // Sets the named clip's time directly to the timeline percentage.
        animation[key].time = t;
    }
}

/// <summary>
/// Asset that holds the XOR clips, indexed by the number of pulsing inputs, with 0 used when idle.
/// </summary>
public class NodeXorParams : ScriptableObject
{
    public AnimationClip[] clips;
}
