/*
 * Tween hooks: one at start, one on each update with t, and one at completion.
 */
using UnityEngine;

namespace MonsterLove.Behaviours
{
    public interface ITweenBehaviour
    {
        void OnStart();
        void OnUpdate(float t);
        void OnComplete();
    }
}
