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

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get; protected internal set; }
	}
}
