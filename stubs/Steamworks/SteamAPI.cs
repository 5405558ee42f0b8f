// Stand-in for Steamworks.NET's SteamAPI, CallResult<T> and Callback<T> (the Steam client's callback pump): calls
// queue their results, and RunCallbacks (which SteamManager runs each frame) hands them to the CallResult set for
// that call, and broadcasts to every Callback created for that result type.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>Whether a Steam client is running for Init to connect to. The host's switch: on unless the
		/// environment variable GAME_STEAM is "off"; tests may set it to see the game without Steam.</summary>
		public static bool ClientRunning = !string.Equals(Environment.GetEnvironmentVariable("GAME_STEAM"), "off", StringComparison.OrdinalIgnoreCase);

		static bool initialized;
		static ulong nextCall = 1;
		static readonly List<KeyValuePair<SteamAPICall_t, object>> finished = new List<KeyValuePair<SteamAPICall_t, object>>();
		static readonly List<object> broadcasts = new List<object>();
		static readonly List<Action> jobs = new List<Action>();
		internal static readonly Dictionary<ulong, ICallResultTarget> waiting = new Dictionary<ulong, ICallResultTarget>();
		internal static readonly List<ICallbackTarget> listeners = new List<ICallbackTarget>();

		public static bool Init()
		{
			initialized = ClientRunning;
			return initialized;
		}

		public static bool IsSteamRunning()
		{
			return ClientRunning;
		}

		/// <summary>Drops every pending result, listener and open request, as closing the client connection does.</summary>
		public static void Shutdown()
		{
			initialized = false;
			finished.Clear();
			broadcasts.Clear();
			jobs.Clear();
			waiting.Clear();
			listeners.Clear();
			SteamUGC.Reset();
		}

		/// <summary>True while the API is initialised and the client is running; calls made otherwise fail.</summary>
		internal static bool Ready
		{
			get
			{
				// The game reaches SteamUGC without touching SteamManager first; make sure the pump exists.
				if(!initialized) SteamManager.EnsureStarted();
				return initialized && ClientRunning;
			}
		}

		/// <summary>Queues the result of a new asynchronous call; it is delivered at the next RunCallbacks.</summary>
		internal static SteamAPICall_t Complete(object result)
		{
			var call = new SteamAPICall_t(nextCall++);
			finished.Add(new KeyValuePair<SteamAPICall_t, object>(call, result));
			return call;
		}

		/// <summary>Queues a result for every Callback of its type.</summary>
		internal static void Post(object result)
		{
			broadcasts.Add(result);
		}

		/// <summary>Work the client does in the background (a download); runs at the start of the next RunCallbacks.</summary>
		internal static void Schedule(Action job)
		{
			jobs.Add(job);
		}

		/// <summary>Delivers what has finished since the last pump. Results queued by the handlers wait for the next one.</summary>
		public static void RunCallbacks()
		{
			var todo = jobs.ToArray();
			jobs.Clear();
			foreach(var job in todo) Guard(job);

			var results = finished.ToArray();
			finished.Clear();
			foreach(var pair in results)
			{
				ICallResultTarget target;
				if(!waiting.TryGetValue(pair.Key.m_SteamAPICall, out target)) continue;
				waiting.Remove(pair.Key.m_SteamAPICall);
				var result = pair.Value;
				Guard(() => target.Deliver(result));
			}

			var posted = broadcasts.ToArray();
			broadcasts.Clear();
			foreach(var result in posted)
			{
				foreach(var listener in listeners.ToArray())
				{
					if(listener.ResultType != result.GetType()) continue;
					var l = listener;
					Guard(() => l.Deliver(result));
				}
			}
		}

		// A handler that throws is reported and the pump goes on, as Steamworks.NET's dispatcher does.
		static void Guard(Action action)
		{
			try { action(); }
			catch(Exception e) { Debug.LogError("[steam] exception in callback: " + e); }
		}
	}

	internal interface ICallResultTarget
	{
		void Deliver(object result);
	}

	internal interface ICallbackTarget
	{
		Type ResultType { get; }
		void Deliver(object result);
	}

	/// <summary>Waits for the result of one call and hands it to its handler.</summary>
	public sealed class CallResult<T> : ICallResultTarget
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		APIDispatchDelegate func;
		SteamAPICall_t call;
		bool set;

		CallResult(APIDispatchDelegate func)
		{
			this.func = func;
		}

		public static CallResult<T> Create(APIDispatchDelegate func)
		{
			return new CallResult<T>(func);
		}

		public void Set(SteamAPICall_t hAPICall)
		{
			Cancel();
			call = hAPICall;
			set = true;
			SteamAPI.waiting[hAPICall.m_SteamAPICall] = this;
		}

		/// <summary>Stops waiting: the call's result, when it comes, is dropped.</summary>
		public void Cancel()
		{
			if(!set) return;
			ICallResultTarget target;
			if(SteamAPI.waiting.TryGetValue(call.m_SteamAPICall, out target) && target == this)
				SteamAPI.waiting.Remove(call.m_SteamAPICall);
			set = false;
		}

		void ICallResultTarget.Deliver(object result)
		{
			set = false;
			if(func != null) func((T)result, false);
		}
	}

	/// <summary>Receives every result of its type that the client broadcasts, for as long as the API runs.</summary>
	public sealed class Callback<T> : ICallbackTarget
	{
		public delegate void DispatchDelegate(T param);

		DispatchDelegate func;

		Callback(DispatchDelegate func)
		{
			this.func = func;
			SteamAPI.listeners.Add(this);
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}

		Type ICallbackTarget.ResultType { get { return typeof(T); } }

		void ICallbackTarget.Deliver(object result)
		{
			if(func != null) func((T)result);
		}
	}
}
