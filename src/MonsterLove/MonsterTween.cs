/*
 * Drives every playing tween from one Unity object. Instance finds or creates that object on
 * demand, and Update advances each active TweenInstance by the frame's delta time. Tweens join and
 * leave the active list through the internal Play and Stop, which TweenInstance calls. Timeouts
 * reuse pooled tweens keyed by their callback delegate, so a second SetTimeout with the same
 * callback reaches the same tween. After the application quits, the static entry points do
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MonsterLove
{
	public class MonsterTween : MonoBehaviour
	{
		static MonsterTween instance;
		public static MonsterTween Instance {
			get {
				if( instance == null ) {
					instance = FindObjectOfType<MonsterTween>();
					if( instance == null ){
						GameObject go = new GameObject( "MonsterTween" );
						instance = go.AddComponent<MonsterTween>();
						if( terminated ) {
							Debug.Log( "MonsterTween was instantiated after application quit" );
						}
					}
				}
				return instance;
			}
		}

		List<TweenInstance> tweenPool;
		List<TweenInstance> activeTweens;
		Dictionary<object, TweenInstance> tweenLookup;

		void Awake()
		{
			tweenPool = new List<TweenInstance>();
			activeTweens = new List<TweenInstance>();
			tweenLookup = new Dictionary<object, TweenInstance>();
		}

		void Update()
		{
			for( int i = 0; i < activeTweens.Count; ++i ) {
				activeTweens[i].Run( Time.deltaTime );
			}
		}

		static bool terminated;
		void OnApplicationQuit()
		{
			terminated = true;
		}

		TweenInstance GetTween()
		{
			for( int i = 0; i < tweenPool.Count; ++i ) {
				// A pooled tween is free when it has no start, update or completion handlers; Kill
				// clears them, which returns the tween to the pool.
				if( !tweenPool[i].Used ) {
					return tweenPool[i];
				}
			}

			TweenInstance newTween = new TweenInstance();
			tweenPool.Add( newTween );
			return newTween;
		}

		void m_Play( TweenInstance tween )
		{
			// The Contains check keeps a tween from being listed twice, so it advances only once
			// per frame.
			if( !activeTweens.Contains( tween ) ) {
				activeTweens.Add( tween );
			}
		}

		void m_Stop( TweenInstance tween )
		{
			activeTweens.Remove( tween );
		}

		void m_SetTimeout( float duration, System.Action callback )
		{
			TweenInstance tween = null;
			if( tweenLookup.ContainsKey( callback ) ) {
				//continues timeout
				tween = tweenLookup[ callback ];
			} else {
				//starts new timeout
				tween = GetTween();
				tweenLookup.Add( callback, tween );
				// On completion the callback runs, and then the tween is killed, which removes the
				// lookup entry and clears the handlers so the tween is free for reuse.
				tween.Completed += () => {
					callback();
					m_KillTimeout( callback );
				};
			}
			// If the tween is still running, Play returns early, so only the new duration applies
			// and the progress made so far is kept.
			tween.duration = duration;
			tween.Play(false);
		}

		void m_KillTimeout( System.Action callback )
		{
			// Killing an unknown callback is a no-op.
			if( tweenLookup.ContainsKey( callback ) == false ) {
				return;
			}

			TweenInstance tween = tweenLookup[ callback ];
			tweenLookup.Remove( callback );
			tween.Kill();
		}

		internal static void Play( TweenInstance tween )
		{
			if( terminated ) {
				return;
			}
			Instance.m_Play( tween );
		}

		internal static void Stop( TweenInstance tween )
		{
			if( terminated ) {
				return;
			}
			Instance.m_Stop( tween );
		}

		public static void SetTimeout( System.Action callback, float duration )
		{
			if( terminated ) {
				return;
			}
			Instance.m_SetTimeout( duration, callback );
		}

		public static void KillTimeout( System.Action callback )
		{
			if( terminated ) {
				return;
			}
			Instance.m_KillTimeout( callback );
		}
	}
}
