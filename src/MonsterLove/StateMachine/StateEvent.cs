/*
 * Three listener lists, for zero, one or two arguments, that all behave the same. Each is built
 * with an optional guard: Invoke does nothing when the guard returns false and always runs when
 * there is no guard. Listeners run in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace MonsterLove.StateMachine
{
    public class StateEvent
    {
        Func<bool> isInvokeAllowed;
        /// <summary>
        /// Duplicates are allowed; the same delegate added twice runs twice.
        /// </summary>
        List<Action> calls = new List<Action>();

		public StateEvent(Func<bool> isInvokeAllowed
        ){
			this.isInvokeAllowed = isInvokeAllowed
            ;
        }

	    public void AddListener (Action listener) { 
            calls.Add (listener);
        }
	    public void RemoveListener (Action listener) { 
            // Removes only the first matching delegate.
            calls.Remove (listener);
        }
        public void RemoveAllListeners() { 
            calls.Clear();
        }

        public void Invoke () {
            if (isInvokeAllowed != null && !isInvokeAllowed ()) return;
            // The loop reads Count on every pass, so a listener added during Invoke runs in the
            // same call; null entries are skipped.
            for (int i = 0; i < calls.Count; i++) {
                var c = calls[i];
                if (c != null) c();
            }
        }
    }

    public class StateEvent<T>
    {
        Func<bool> isInvokeAllowed;
        List<Action<T>> calls = new List<Action<T>>();

		public StateEvent(Func<bool> isInvokeAllowed
        ){
			this.isInvokeAllowed = isInvokeAllowed
            ;
        }

	    public void AddListener (Action<T> listener) { 
            calls.Add (listener);
        }
	    public void RemoveListener (Action<T> listener) { 
            calls.Remove (listener);
        }
        public void RemoveAllListeners() { 
            calls.Clear();
        }

        public void Invoke (T param) {
            if (isInvokeAllowed != null && !isInvokeAllowed ()) return;
            for (int i = 0; i < calls.Count; i++) {
                var c = calls[i];
                if (c != null) c(param);
            }
        }
    }

    public class StateEvent<T1, T2>
    {
        Func<bool> isInvokeAllowed;
        List<Action<T1, T2>> calls = new List<Action<T1, T2>>();

		public StateEvent(Func<bool> isInvokeAllowed
        ){
			this.isInvokeAllowed = isInvokeAllowed
            ;
        }

	    public void AddListener (Action<T1, T2> listener) { 
            calls.Add (listener);
        }
	    public void RemoveListener (Action<T1, T2> listener) { 
            calls.Remove (listener);
        }
        public void RemoveAllListeners() { 
            calls.Clear();
        }

        public void Invoke (T1 param1, T2 param2) {
            if (isInvokeAllowed != null && !isInvokeAllowed ()) return;
            for (int i = 0; i < calls.Count; i++) {
                var c = calls[i];
                if (c != null) c(param1, param2);
            }
        }
    }
}
