/*
 * Runs a stored callback when its tween completes. OnKill clears the callback, so a later
 * completion invokes nothing.
 */
using System;

namespace MonsterLove.Behaviours
{
	class TweenBehaviourTimeout: ITweenBehaviour
	{
		private Action callback;

		public TweenBehaviourTimeout( Action callback ) {
			this.callback = callback;
		}

		public void OnStart()
		{
		}

		public void OnUpdate( float t )
		{
		}

		public void OnComplete()
		{
			if(callback!=null)
				callback();
		}

		public void OnKill()
		{
			callback = null;
		}
	}
}
