/*
 * Advances a normalized time t between 0 and 1 over duration seconds, after an optional delay, and
 * feeds the eased value to a behaviour and to the Updated handlers. Play resets t and fires the
 * start notifications unless it is resuming from a pause, runs one zero-length step, and registers
 * with MonsterTween if the tween is not yet complete. MonsterTween then calls Run each frame until
 * t reaches its end and Stop fires completion. Reverse play runs t from 1 toward 0 with its own
 * handlers, which skip the behaviour. Kill clears every handler, which marks the tween unused for
 * pooling.
 */
using System;
using UnityEngine;

namespace MonsterLove
{
	[Serializable]
	public class TweenInstance
	{
		public float duration = 0.4f;
		public AnimationCurve ease = new AnimationCurve( new Keyframe( 0,0 ), new Keyframe( 1, 1 ) );

		public Action Started;
		public Action StartedReverse;
		public Action<float> Updated;
		public Action Completed;
		public Action CompletedReverse;
		public Action<TweenInstance> Killed;

		public float delay = 0;

		[HideInInspector]
		public float t;

		private bool running = false;
		public bool Running { get { return running; } }

		public bool Complete {
			get {
				if( reverse ) {
					return t <= 0;
				}
				return t >= 1;
			}
		}

		public Behaviours.ITweenBehaviour behaviour;

		float startTime;
		float tweenTime;

		bool puased;
		public bool Paused {get{
				return puased;
			}
		}

		bool reverse = false;

		public void Play( bool reverse = false )
		{
			this.reverse = reverse;
			// reverse is set before the running check, so calling Play while running only switches
			// direction.
			if( running ) {
				return;
			}
			running = true;
			startTime = Time.time;
			tweenTime = startTime;

			if(!puased)
			{
				ResetTime();

				if( !this.reverse ) {
					NotifyStart();
				} else {
					NotifyStartReverse();
				}
			}

			puased = false;
			// With delay 0 this fires an update at the starting t. With duration 0, delta becomes
			// 1 and the tween completes here, so it is never registered.
			Run(0);

			if(Complete == false )
				MonsterTween.Play( this );
		}

		public void Pause()
		{
			puased = true;
			running = false;
		}

		public void Resume()
		{
			// A paused tween stays in the active list with its t intact, so only running needs
			// setting again.
			if( puased ) {
				puased = false;
				running = true;
			} else {
				if( Complete ) {
					Play( reverse );
				} else {
					//this is weird.. resume during the PLAY state
					puased = !running;
					Play( reverse );
				}
			}
		}

		public void Reverse()
		{
			Reverse( true );
		}

		public void Reverse( bool reset )
		{
			// With reset, t starts from 1. Otherwise pausing first makes Play keep the current t
			// and skip the reverse start notification.
			if( reset ) {
				t = 1;
			} else {
				Pause();
			}
			Play( true );
		}

		public void Restart()
		{
			// While running, only t is reset; otherwise Play starts the tween in its last
			// direction.
			if( running ) {
				ResetTime();
			} else {
				Play( reverse );
			}
		}

		public void Stop( bool fireComplete )
		{
			// This returns early unless the tween is running, so completion fires at most once per
			// run.
			if( !running ) {
				return;
			}
			running = false;
			MonsterTween.Stop( this );
			if( fireComplete ) {
				if( !reverse ) {
					NotifyComplete();
				} else {
					NotifyCompleteReverse();
				}
			}
		}

		public bool Used {
			get {
				return Updated != null || Started != null || Completed != null || StartedReverse != null ||
					CompletedReverse != null;
			}
		}

		public void Kill()
		{
			running = false;
			MonsterTween.Stop( this );

			Started = null;
			StartedReverse = null;
			Updated = null;
			Completed = null;
			CompletedReverse = null;

			if( Killed != null ) {
				Killed( this );
			}
			Killed = null;
		}

		void ResetTime()
		{
			t = !reverse ? 0 : 1;
		}

		internal void Run( float deltaTime )
		{
			if( !running ) {
				return;
			}

			// Time builds up from the deltas passed in rather than from the clock, so delay counts
			// the delta time given since Play.
			tweenTime += deltaTime;

			if( tweenTime - startTime < delay ) {
				return;
			}
			if(( !reverse && t <= 1 ) || ( reverse && t >= 0 )) {
				// With duration 0.4, a 0.1-second frame moves t by 0.25.
				float delta = deltaTime / duration;
				if( duration <= 0 ) {
					delta = 1;
				}
				t = reverse ? t - delta : t + delta;

				// Clamping lands the last step exactly on 1 or 0, so Complete is true in that same
				// frame.
				t = Mathf.Clamp01(t);

				NotifyUpdated( t );

				if( Complete ) {
					Stop( true );
				}
			} else {
				Stop( true );
			}
		}

		void NotifyStart()
		{
			if( behaviour != null )
				behaviour.OnStart();
			
			if( Started != null ) {
				Started();
			}
		}

		void NotifyStartReverse()
		{
			if( StartedReverse != null ) {
				StartedReverse();
			}
		}

		void NotifyUpdated( float t )
		{
			// Listeners receive the eased value, not the raw t.
			float tT = ease.Evaluate(t);
			if( behaviour != null )
				behaviour.OnUpdate( tT );
			if( Updated != null ) {
				Updated(tT);
			}
		}

		void NotifyComplete()
		{
			if( behaviour != null )
				behaviour.OnComplete();

			if( Completed != null ) {
				Completed();
			}
		}

		void NotifyCompleteReverse()
		{
			if( CompletedReverse != null ) {
				CompletedReverse();
			}
		}
	}
}
