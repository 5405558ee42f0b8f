// Stand-in for RSG's C# promises (plug-in RSG): IPromise/Promise (no value) and IPromise<T>/Promise<T>, settled synchronously.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RSG
{
	/// <summary>
	/// Declares the settle states and the two kinds of promise. Each Then, Catch or Transform makes
	/// a new promise that settles when the one it is attached to settles, so a whole chain runs
	/// inside the call that resolves or rejects its first promise. The UnhandledException event and
	/// the record of handled rejections are static, so every promise shares them. Unlike RSG's
	/// library, these promises have no names or ids, no progress reporting, and no Finally, All,
	/// Race or Sequence helpers.
	/// </summary>
	public enum PromiseState
	{
		Pending,
		Rejected,
		Resolved
	}

	/// <summary>A promise with no value.</summary>
	public interface IPromise
	{
		IPromise Then(Action onResolved);
		IPromise Then(Action onResolved, Action<Exception> onRejected);
		IPromise Then(Func<IPromise> onResolved);
		IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved);
		IPromise Catch(Action<Exception> onRejected);
		void Done();
		void Done(Action onResolved);
		void Done(Action onResolved, Action<Exception> onRejected);
	}

	/// <summary>A promise of a value.</summary>
	public interface IPromise<PromisedT>
	{
		IPromise Then(Action<PromisedT> onResolved);
		IPromise Then(Action<PromisedT> onResolved, Action<Exception> onRejected);
		IPromise Then(Func<PromisedT, IPromise> onResolved);
		IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved);
		IPromise<ConvertedT> Transform<ConvertedT>(Func<PromisedT, ConvertedT> transform);
		IPromise<PromisedT> Catch(Action<Exception> onRejected);
		void Done();
		void Done(Action<PromisedT> onResolved);
		void Done(Action<PromisedT> onResolved, Action<Exception> onRejected);
	}

	/// <summary>Arguments of Promise.UnhandledException.</summary>
	public class ExceptionEventArgs : EventArgs
	{
		internal ExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; private set; }
	}

	/// <summary>
	/// Settles once; handlers attached while pending run when it settles, handlers attached after
	/// run at once. A rejection handled by Catch resolves the next promise.
	/// </summary>
	public class Promise : IPromise
	{
		/// <summary>Raised for a rejection that reaches Done without a handler.</summary>
		public static event EventHandler<ExceptionEventArgs> UnhandledException;

		readonly List<Action> resolveHandlers = new List<Action>();
		readonly List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();
		Exception rejectionException;

		public PromiseState CurState { get; private set; }

		public Promise()
		{
			CurState = PromiseState.Pending;
		}

		public void Resolve()
		{
			if (CurState != PromiseState.Pending)
			{
				throw new InvalidOperationException("Attempt to resolve a promise that is already in state: " + CurState + ", a promise can only be resolved when it is still in state: " + PromiseState.Pending);
			}
			CurState = PromiseState.Resolved;
			var handlers = resolveHandlers.ToArray();
			ClearHandlers();
			foreach (var h in handlers) h();
		}

		public void Reject(Exception ex)
		{
			if (CurState != PromiseState.Pending)
			{
				throw new InvalidOperationException("Attempt to reject a promise that is already in state: " + CurState + ", a promise can only be rejected when it is still in state: " + PromiseState.Pending);
			}
			rejectionException = ex;
			CurState = PromiseState.Rejected;
			var handlers = rejectHandlers.ToArray();
			ClearHandlers();
			foreach (var h in handlers) h(ex);
		}

		void ClearHandlers()
		{
			resolveHandlers.Clear();
			rejectHandlers.Clear();
		}

		/// <summary>Runs one of the two handlers when settled (now if already settled).</summary>
		internal void AddHandlers(Action onResolved, Action<Exception> onRejected)
		{
			if (CurState == PromiseState.Resolved) onResolved();
			else if (CurState == PromiseState.Rejected) onRejected(rejectionException);
			else
			{
				resolveHandlers.Add(onResolved);
				rejectHandlers.Add(onRejected);
			}
		}

		/// <summary>Rejections already seen by a Catch handler, passed on by a promise of a value.</summary>
		static readonly ConditionalWeakTable<Exception, object> handledRejections = new ConditionalWeakTable<Exception, object>();

		internal static void MarkHandled(Exception ex)
		{
			if (ex != null && !handledRejections.TryGetValue(ex, out _)) handledRejections.Add(ex, null);
		}

		/// <summary>Raises UnhandledException; with no listener, logs what no Catch has seen.</summary>
		internal static void PropagateUnhandledException(object sender, Exception ex)
		{
			if (UnhandledException != null)
			{
				UnhandledException(sender, new ExceptionEventArgs(ex));
			}
			else if (ex == null || !handledRejections.TryGetValue(ex, out _))
			{
				// RSG's own Promise does nothing here when no listener is attached to
				// UnhandledException; only this stub writes a log.
				UnityEngine.Debug.LogError("Unhandled promise rejection: " + ex);
			}
		}

		public IPromise Then(Action onResolved)
		{
			return Then(onResolved, null);
		}

		public IPromise Then(Action onResolved, Action<Exception> onRejected)
		{
			var result = new Promise();
			AddHandlers(() =>
			{
				try
				{
					if (onResolved != null) onResolved();
				}
				catch (Exception ex)
				{
					result.Reject(ex);
					return;
				}
				result.Resolve();
			}, ex =>
			{
				if (onRejected == null)
				{
					result.Reject(ex);
					return;
				}
				try
				{
					onRejected(ex);
				}
				catch (Exception cbEx)
				{
					result.Reject(cbEx);
					return;
				}
				result.Resolve();
			});
			return result;
		}

		public IPromise Then(Func<IPromise> onResolved)
		{
			var result = new Promise();
			AddHandlers(() =>
			{
				IPromise next;
				try
				{
					next = onResolved();
				}
				catch (Exception ex)
				{
					result.Reject(ex);
					return;
				}
				next.Then(() => result.Resolve(), ex => result.Reject(ex));
			}, ex => result.Reject(ex));
			return result;
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved)
		{
			var result = new Promise<ConvertedT>();
			AddHandlers(() =>
			{
				IPromise<ConvertedT> next;
				try
				{
					next = onResolved();
				}
				catch (Exception ex)
				{
					result.Reject(ex);
					return;
				}
				next.Then(v => result.Resolve(v), ex => result.Reject(ex));
			}, ex => result.Reject(ex));
			return result;
		}

		/// <summary>Handles a rejection; once handled, the returned promise resolves.</summary>
		public IPromise Catch(Action<Exception> onRejected)
		{
			var result = new Promise();
			AddHandlers(() => result.Resolve(), ex =>
			{
				try
				{
					onRejected(ex);
				}
				catch (Exception cbEx)
				{
					result.Reject(cbEx);
					return;
				}
				result.Resolve();
			});
			return result;
		}

		public void Done()
		{
			AddHandlers(() => { }, ex => PropagateUnhandledException(this, ex));
		}

		public void Done(Action onResolved)
		{
			Then(onResolved).Catch(ex => PropagateUnhandledException(this, ex));
		}

		public void Done(Action onResolved, Action<Exception> onRejected)
		{
			Then(onResolved, onRejected).Catch(ex => PropagateUnhandledException(this, ex));
		}
	}

	/// <summary>
	/// Settles once with a value; handlers run synchronously. Catch on a promise of a value passes the
	/// rejection on after its handler runs, as there is no value to resolve with.
	/// </summary>
	public class Promise<PromisedT> : IPromise<PromisedT>
	{
		readonly List<Action<PromisedT>> resolveHandlers = new List<Action<PromisedT>>();
		readonly List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();
		PromisedT resolveValue;
		Exception rejectionException;

		public PromiseState CurState { get; private set; }

		public Promise()
		{
			CurState = PromiseState.Pending;
		}

		public void Resolve(PromisedT value)
		{
			if (CurState != PromiseState.Pending)
			{
				throw new InvalidOperationException("Attempt to resolve a promise that is already in state: " + CurState + ", a promise can only be resolved when it is still in state: " + PromiseState.Pending);
			}
			resolveValue = value;
			CurState = PromiseState.Resolved;
			var handlers = resolveHandlers.ToArray();
			ClearHandlers();
			foreach (var h in handlers) h(value);
		}

		public void Reject(Exception ex)
		{
			if (CurState != PromiseState.Pending)
			{
				throw new InvalidOperationException("Attempt to reject a promise that is already in state: " + CurState + ", a promise can only be rejected when it is still in state: " + PromiseState.Pending);
			}
			rejectionException = ex;
			CurState = PromiseState.Rejected;
			var handlers = rejectHandlers.ToArray();
			ClearHandlers();
			foreach (var h in handlers) h(ex);
		}

		void ClearHandlers()
		{
			resolveHandlers.Clear();
			rejectHandlers.Clear();
		}

		internal void AddHandlers(Action<PromisedT> onResolved, Action<Exception> onRejected)
		{
			if (CurState == PromiseState.Resolved) onResolved(resolveValue);
			else if (CurState == PromiseState.Rejected) onRejected(rejectionException);
			else
			{
				resolveHandlers.Add(onResolved);
				rejectHandlers.Add(onRejected);
			}
		}

		public IPromise Then(Action<PromisedT> onResolved)
		{
			return Then(onResolved, null);
		}

		public IPromise Then(Action<PromisedT> onResolved, Action<Exception> onRejected)
		{
			var result = new Promise();
			AddHandlers(v =>
			{
				try
				{
					if (onResolved != null) onResolved(v);
				}
				catch (Exception ex)
				{
					result.Reject(ex);
					return;
				}
				result.Resolve();
			}, ex =>
			{
				if (onRejected == null)
				{
					result.Reject(ex);
					return;
				}
				try
				{
					onRejected(ex);
				}
				catch (Exception cbEx)
				{
					result.Reject(cbEx);
					return;
				}
				result.Resolve();
			});
			return result;
		}

		public IPromise Then(Func<PromisedT, IPromise> onResolved)
		{
			var result = new Promise();
			AddHandlers(v =>
			{
				IPromise next;
				try
				{
					next = onResolved(v);
				}
				catch (Exception ex)
				{
					result.Reject(ex);
					return;
				}
				next.Then(() => result.Resolve(), ex => result.Reject(ex));
			}, ex => result.Reject(ex));
			return result;
		}

		public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved)
		{
			var result = new Promise<ConvertedT>();
			AddHandlers(v =>
			{
				IPromise<ConvertedT> next;
				try
				{
					next = onResolved(v);
				}
				catch (Exception ex)
				{
					result.Reject(ex);
					return;
				}
				next.Then(c => result.Resolve(c), ex => result.Reject(ex));
			}, ex => result.Reject(ex));
			return result;
		}

		/// <summary>Resolves the returned promise with the converted value.</summary>
		public IPromise<ConvertedT> Transform<ConvertedT>(Func<PromisedT, ConvertedT> transform)
		{
			var result = new Promise<ConvertedT>();
			AddHandlers(v =>
			{
				ConvertedT converted;
				try
				{
					converted = transform(v);
				}
				catch (Exception ex)
				{
					result.Reject(ex);
					return;
				}
				result.Resolve(converted);
			}, ex => result.Reject(ex));
			return result;
		}

		public IPromise<PromisedT> Catch(Action<Exception> onRejected)
		{
			var result = new Promise<PromisedT>();
			AddHandlers(v => result.Resolve(v), ex =>
			{
				try
				{
					onRejected(ex);
				}
				catch (Exception cbEx)
				{
					result.Reject(cbEx);
					return;
				}
				Promise.MarkHandled(ex);
				result.Reject(ex);
			});
			return result;
		}

		public void Done()
		{
			AddHandlers(v => { }, ex => Promise.PropagateUnhandledException(this, ex));
		}

		public void Done(Action<PromisedT> onResolved)
		{
			Then(onResolved).Catch(ex => Promise.PropagateUnhandledException(this, ex));
		}

		public void Done(Action<PromisedT> onResolved, Action<Exception> onRejected)
		{
			Then(onResolved, onRejected).Catch(ex => Promise.PropagateUnhandledException(this, ex));
		}
	}
}
