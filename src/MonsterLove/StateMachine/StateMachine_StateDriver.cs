using UnityEngine;

namespace MonsterLove.StateMachine
{
    /// <summary>
    /// Holds events named for the per-frame loop; nothing in this file fires them.
    /// </summary>
    public class StateDriverUnity
    {
        public StateEvent LateUpdate;
        public StateEvent Update;
    }

    /// <summary>
    /// Adds a FixedUpdate event to the same kind of container.
    /// </summary>
    public class StateDriverRunner
    { 
        public StateEvent FixedUpdate;
        public StateEvent Update;
        public StateEvent LateUpdate;
    }
}
