// Stand-in for DOTween's Tween, Tweener and Sequence (plug-in DG.Tweening): tweens that really run over game time.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
	/// <summary>
	/// A tween advanced by the hidden runner each frame with Time.deltaTime. Time runs through the
	/// delay first, then through the loops; each loop maps its local time through the ease.
	/// </summary>
	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease easeType = Ease.OutQuad;
		internal AnimationCurve easeCurve;
		internal bool isRelative;
		internal bool isSequenced;
		internal TweenCallback onStart, onUpdate, onComplete, onKill;

		internal bool active = true;
		internal bool startupDone;
		internal bool startFired;
		internal bool completeFired;
		float delayElapsed;
		float elapsed;

		/// <summary>Full length of the tween: one loop, or all loops (infinite loops count once).</summary>
		public float Duration(bool includeLoops = true)
		{
			if (!includeLoops || loops < 0) return duration;
			return duration * loops;
		}

		/// <summary>Stops the tween; with complete, it first jumps to its end value.</summary>
		public void Kill(bool complete = false)
		{
			if (!active) return;
			if (complete && loops >= 0)
			{
				EnsureStartup();
				Goto(Duration(true));
				if (!completeFired)
				{
					completeFired = true;
					if (onComplete != null) onComplete();
				}
			}
			active = false;
			if (onKill != null) onKill();
		}

		internal void EnsureStartup()
		{
			if (startupDone) return;
			startupDone = true;
			Startup();
		}

		/// <summary>Captures start values when the tween first plays.</summary>
		internal abstract void Startup();

		/// <summary>Sets the animated value(s) to where they stand at this time within one loop.</summary>
		internal abstract void ApplyLocal(float localTime);

		/// <summary>Length including the delay, as a sequence lays it out.</summary>
		internal float SequencedLength()
		{
			return delay + (loops < 0 ? duration : duration * loops);
		}

		/// <summary>Eased position (0..1, may overshoot) at a given part of one loop.</summary>
		internal float EasedPosition(float t)
		{
			if (easeCurve != null) return easeCurve.Evaluate(t);
			return EaseMath.Evaluate(easeType, t);
		}

		/// <summary>Moves to a time within all loops (delay excluded). Returns true at the end.</summary>
		internal bool Goto(float time)
		{
			if (duration <= 0f)
			{
				ApplyLocal(0f);
				return loops >= 0;
			}
			int loopIndex;
			float local;
			bool finished = false;
			if (loops >= 0 && time >= duration * loops)
			{
				finished = true;
				loopIndex = Math.Max(loops, 1) - 1;
				local = duration;
			}
			else
			{
				if (time < 0f) time = 0f;
				loopIndex = (int)(time / duration);
				local = time - loopIndex * duration;
			}
			if (loopType == LoopType.Yoyo && (loopIndex % 2) == 1) local = duration - local;
			ApplyLocal(local);
			return finished;
		}

		/// <summary>One frame of a top-level tween.</summary>
		internal void Tick(float dt)
		{
			if (!active) return;
			if (delayElapsed < delay)
			{
				delayElapsed += dt;
				if (delayElapsed < delay) return;
				dt = delayElapsed - delay;
			}
			if (!startFired)
			{
				startFired = true;
				EnsureStartup();
				if (onStart != null) onStart();
				if (!active) return;
			}
			elapsed += dt;
			bool finished = Goto(elapsed);
			if (onUpdate != null) onUpdate();
			if (finished && active)
			{
				completeFired = true;
				if (onComplete != null) onComplete();
				if (active)
				{
					active = false;
					if (onKill != null) onKill();
				}
			}
		}

		/// <summary>Places a tween owned by a sequence at a time of the sequence's timeline.</summary>
		internal void GotoInSequence(float time)
		{
			if (!active) return;
			time -= delay;
			if (time < 0f)
			{
				if (startupDone) ApplyLocal(0f);
				return;
			}
			if (!startFired)
			{
				startFired = true;
				EnsureStartup();
				if (onStart != null) onStart();
			}
			bool finished = Goto(time);
			if (onUpdate != null) onUpdate();
			if (finished && !completeFired)
			{
				completeFired = true;
				if (onComplete != null) onComplete();
			}
		}

		/// <summary>True when the target is a Unity object that has been destroyed (safe mode).</summary>
		internal bool TargetIsDestroyed()
		{
			var unityTarget = target as UnityEngine.Object;
			return !ReferenceEquals(unityTarget, null) && unityTarget == null;
		}
	}

	/// <summary>A tween that drives a single value from its start to its end.</summary>
	public abstract class Tweener : Tween
	{
	}

	/// <summary>Tweener over a value type through getter and setter delegates.</summary>
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		readonly T endParam;
		T startValue;
		T endValue;

		internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
			Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.getter = getter;
			this.setter = setter;
			this.endParam = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
		}

		internal override void Startup()
		{
			startValue = getter();
			endValue = isRelative ? add(startValue, endParam) : endParam;
		}

		internal override void ApplyLocal(float localTime)
		{
			float t = duration > 0f ? localTime / duration : 1f;
			if (t > 1f) t = 1f;
			setter(lerp(startValue, endValue, EasedPosition(t)));
		}
	}

	/// <summary>
	/// A timeline of tweens. Its own ease remaps the whole timeline (Linear by default), and its loops
	/// replay or mirror it.
	/// </summary>
	public sealed class Sequence : Tween
	{
		struct Item
		{
			public float start;
			public Tween tween;
		}

		readonly List<Item> items = new List<Item>();
		float lastInsertTime;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		public Sequence Append(Tween t)
		{
			return Insert(duration, t);
		}

		/// <summary>Starts the tween together with the previously added one.</summary>
		public Sequence Join(Tween t)
		{
			return Insert(lastInsertTime, t);
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			if (t == null) return this;
			DOTween.Adopt(t);
			t.isSequenced = true;
			if (t.loops < 0) t.loops = 1;
			items.Add(new Item { start = atPosition, tween = t });
			lastInsertTime = atPosition;
			float end = atPosition + t.SequencedLength();
			if (end > duration) duration = end;
			return this;
		}

		internal override void Startup()
		{
		}

		internal override void ApplyLocal(float localTime)
		{
			float t = duration > 0f ? localTime / duration : 1f;
			float time = EasedPosition(t) * duration;
			for (int i = 0; i < items.Count; i++)
			{
				var item = items[i];
				item.tween.GotoInSequence(time - item.start);
			}
		}
	}
}
