/*
 * A Unity component that exposes a TweenInstance's start, update and completion as events and
 * overridable hooks. Start subscribes the hooks to the tween field, and subclasses override the
 * hooks to drive a property.
 */
using System;
using UnityEngine;

namespace MonsterLove
{
	public class TweenType : MonoBehaviour
	{
		public TweenInstance tween;

		public AnimationCurve ease = new AnimationCurve( new Keyframe( 0,0 ), new Keyframe( 1, 1 ) );

		public event System.Action Started;
		public event System.Action<float> Updated;
		public event System.Action Completed;

		void Start()
		{
			RegisterToTween( tween );
		}

		protected virtual void OnStart()
		{
			if( Started != null ) {
				Started();
			}
		}

		protected virtual void OnUpdate( float t )
		{
			if( Updated != null ) {
				Updated( t );
			}
		}

		protected virtual void OnComplete()
		{
			if( Completed != null ) {
				Completed();
			}
		}

		public void Play()
		{
			tween.Play(false);
		}

		public void RegisterToTween( TweenInstance tween )
		{
			// Adding handlers also makes the tween count as Used.
			tween.Started += OnStart;
			tween.Updated += OnUpdate;
			tween.Completed += OnComplete;
		}
	}
}
