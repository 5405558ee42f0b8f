// Stand-in for UnityEngine's coroutines and yield instructions (engine): nested enumerators, frames, seconds of game time, end of frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		int waitFrame;
		float waitUntilTime;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			root = routine;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		internal bool WaitsForEndOfFrame { get { return waitingFor is WaitForEndOfFrame; } }

		// Whether the current wait is over for this phase of the frame.
		internal bool Ready(bool endOfFrame)
		{
			if(done) return false;
			switch(waitingFor)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds w: return !endOfFrame && Time.time >= waitUntilTime - 1e-5f;
				case Coroutine c: return !endOfFrame && c.done;
				case CustomYieldInstruction c: return !endOfFrame && !c.keepWaiting;
				case AsyncOperation a: return !endOfFrame && a.isDone;
				default: return !endOfFrame && Time.frameCount >= waitFrame;
			}
		}

		internal void Step()
		{
			while(!done)
			{
				var top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch(Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if(done) return;
				if(!moved)
				{
					stack.Pop();
					if(stack.Count == 0) { Stop(); return; }
					continue;
				}
				object current = top.Current;
				if(current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if(current is Coroutine other && other.done) continue;
				waitingFor = current;
				waitFrame = Time.frameCount + 1;
				if(current is WaitForSeconds ws) waitUntilTime = Time.time + ws.seconds;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if(until < 0f) until = Time.realtimeSinceStartup + waitTime;
				return Time.realtimeSinceStartup < until - 1e-5f;
			}
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get; protected internal set; }
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed;
		protected internal void Complete()
		{
			isDone = true;
			completed?.Invoke(this);
		}
	}
}
