/*
 * Implements the tween behaviour hooks for a Transform; it stores the target, but start, update
 * and completion do nothing.
 */
using UnityEngine;

namespace MonsterLove.Behaviours
{
	public class TweenBehaviourScale: ITweenBehaviour
	{
		private Transform target;
		public TweenBehaviourScale( Transform target )
		{
			this.target = target;
		}

		public void OnStart()
		{
		}

		public void OnUpdate( float t )
		{
		}

		public void OnComplete()
		{
		}
	}
}
