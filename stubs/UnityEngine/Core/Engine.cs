// Stand-in for the engine's player loop (engine): the scene registry, the message lifecycle, frames of simulated time, the audio-thread call,
// Destroy at the end of the frame and scene loading. The start program (the host) drives it through the public members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs the imitated player loop for the host through a registry of scene roots, behaviours and
	/// scriptables, with lifecycle messages sent by name through Messages. Each Frame runs pending
	/// destroys, then Start for new behaviours, FixedUpdate, Update, coroutines, LateUpdate,
	/// end-of-frame coroutines, one audio callback, due destroys, the input reset and the clock
	/// step. A scene load requested inside a frame is held in pendingScene and runs after the frame
	/// ends.
	/// </summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		public const int SampleRate = 48000;

		internal static bool creatingAssets;
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
		static int? pendingScene;
		static bool inFrame;
		static int pass;
		internal static int activeScene;

		// ---- Host API ----

		/// <summary>Registers the code that builds the scene with this build index.</summary>
		public static void RegisterScene(int index, Action builder) { sceneBuilders[index] = builder; }

		/// <summary>Objects created inside the action are assets (prefabs): kept out of the scene, never awoken; Instantiate makes live copies.</summary>
		public static T CreateAsset<T>(Func<T> create)
		{
			bool was = creatingAssets;
			creatingAssets = true;
			try { return create(); }
			finally { creatingAssets = was; }
		}

		public static void Frames(int count)
		{
			for(int i = 0; i < count && !Application.quitRequested; i++) Frame();
		}

		/// <summary>The end of the run: every behaviour gets OnApplicationQuit.</summary>
		public static void Quit()
		{
			foreach(var mb in behaviours.ToArray())
			{
				if(!mb.destroyed) Send(mb, "OnApplicationQuit");
			}
		}

		public static IReadOnlyList<GameObject> SceneRoots { get { return roots.Where(r => !r.destroyed).ToList(); } }

		/// <summary>Destroys everything, kept objects too, and forgets the time: a fresh engine for a test.</summary>
		public static void Reset()
		{
			foreach(var r in roots.ToArray()) DestroyNow(r);
			foreach(var s in scriptables.ToArray()) DestroyNow(s);
			roots.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			pendingScene = null;
			inFrame = false;
			Time.Reset();
			Input.Reset();
			Application.quitRequested = false;
		}

		// ---- Registry ----

		internal static void RegisterRoot(GameObject go)
		{
			if(!go.isAsset && !roots.Contains(go)) roots.Add(go);
		}
		internal static void UnregisterRoot(GameObject go) { roots.Remove(go); }
		internal static List<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToList(); }

		internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
		{
			foreach(var r in roots.ToArray())
			{
				if(r.destroyed) continue;
				foreach(var g in r.Walk(includeInactive)) yield return g;
			}
		}

		internal static IEnumerable<Object> Find(Type type, bool includeInactive)
		{
			if(type == typeof(GameObject)) return AllObjects(includeInactive).Cast<Object>();
			if(typeof(ScriptableObject).IsAssignableFrom(type)) return scriptables.Where(s => !s.destroyed && type.IsInstanceOfType(s)).Cast<Object>();
			return AllObjects(includeInactive).SelectMany(g => g.GetComponents(type)).Cast<Object>();
		}

		internal static Object[] ToTypedArray(IEnumerable<Object> items, Type type)
		{
			var list = items.ToList();
			var array = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), list.Count);
			for(int i = 0; i < list.Count; i++) array[i] = list[i];
			return array;
		}

		// ---- Lifecycle ----

		static void Send(MonoBehaviour mb, string message)
		{
			if(mb.destroyed) return;
			Messages.Call(mb, message, null);
		}

		internal static void ComponentAdded(Component c)
		{
			if(!(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			if(c.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if(!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			if(mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy && !mb.destroyed)
			{
				mb.enableCalled = true;
				mb.enabledPass = pass;
				Send(mb, "OnEnable");
			}
		}

		internal static void Activate(GameObject go)
		{
			foreach(var g in go.Walk(false).ToArray())
			{
				foreach(var c in g.components.ToArray())
				{
					if(c is MonoBehaviour mb && g.activeInHierarchy) Wake(mb);
				}
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach(var g in Subtree(go, true))
			{
				foreach(var c in g.components.ToArray()) if(c is MonoBehaviour mb) Disable(mb);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			mb.StopAllCoroutines();
			if(mb.enableCalled)
			{
				mb.enableCalled = false;
				Send(mb, "OnDisable");
			}
		}

		// The object and every descendant, inactive ones too (for a deactivated branch, the descendants that were active).
		static List<GameObject> Subtree(GameObject go, bool onlyActiveSelf)
		{
			var list = new List<GameObject> { go };
			for(int i = 0; i < list.Count; i++)
			{
				foreach(var child in list[i].transform.children)
				{
					if(!onlyActiveSelf || child.gameObject.activeSelf) list.Add(child.gameObject);
				}
			}
			return list;
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if(!(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy) return;
			if(mb.enabled) Wake(mb);
			else if(mb.enableCalled)
			{
				mb.enableCalled = false;
				Send(mb, "OnDisable");
			}
		}

		// ---- Destroy ----

		internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add((obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if(obj.destroyed) return;
			switch(obj)
			{
				case GameObject go:
					var all = Subtree(go, false);
					foreach(var g in all)
					{
						foreach(var c in g.components.ToArray()) DestroyComponent(c);
					}
					foreach(var g in all) g.destroyed = true;
					var p = go.transform.parent;
					if(p != null) p.children.Remove(go.transform);
					roots.Remove(go);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not permitted.");
					break;
				case Component c:
					DestroyComponent(c);
					c.gameObject.components.Remove(c);
					break;
				case ScriptableObject so:
					so.destroyed = true;
					Messages.Invoke(so, "OnDisable", null);
					Messages.Invoke(so, "OnDestroy", null);
					scriptables.Remove(so);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		static void DestroyComponent(Component c)
		{
			if(c is MonoBehaviour mb)
			{
				Disable(mb);
				if(mb.awoken) Send(mb, "OnDestroy");
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		// ---- Scenes ----

		internal static void LoadScene(int index)
		{
			if(!sceneBuilders.ContainsKey(index))
			{
				Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
				return;
			}
			// Outside a frame the load happens at once here, whereas Unity's
			// SceneManager.LoadScene always completes on the next frame.
			if(inFrame) pendingScene = index;
			else DoLoadScene(index);
		}

		static void DoLoadScene(int index)
		{
			foreach(var r in roots.ToArray())
			{
				if(!r.keptOnLoad) DestroyNow(r);
			}
			activeScene = index;
			sceneBuilders[index]();
		}

		// ---- The frame ----

		// Like the engine's update lists: a behaviour enabled during this pass (new, or disabled and enabled again) waits for the next pass.
		static void Tick(string message)
		{
			pass++;
			foreach(var mb in behaviours.ToArray())
			{
				if(mb.destroyed || !mb.isActiveAndEnabled || mb.enabledPass == pass) continue;
				if(!mb.started) StartBehaviour(mb);
				if(mb.destroyed || !mb.isActiveAndEnabled) continue;
				var m = Messages.FindNoArgs(mb.GetType(), message);
				if(m == null) continue;
				try { m.Invoke(mb, null); }
				catch(TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}

		static void StartBehaviour(MonoBehaviour mb)
		{
			mb.started = true;
			Send(mb, "Start");
		}

		static void Frame()
		{
			// What the host's input destroyed between frames goes first: in the engine that input is handled inside a frame, whose end destroys it.
			DestroyDue();
			inFrame = true;
			foreach(var mb in behaviours.ToArray())
			{
				if(!mb.destroyed && mb.isActiveAndEnabled && !mb.started) StartBehaviour(mb);
			}
			// FixedUpdate runs exactly once per frame here, unlike Unity, which runs it zero or
			// more times per frame depending on the fixed timestep.
			Tick("FixedUpdate");
			Tick("Update");
			StepCoroutines(false);
			Tick("LateUpdate");
			StepCoroutines(true);
			AudioThread();
			DestroyDue();
			Input.EndFrame();
			Time.Advance(FrameTime);
			inFrame = false;
			if(pendingScene.HasValue)
			{
				int index = pendingScene.Value;
				pendingScene = null;
				DoLoadScene(index);
			}
		}

		static void DestroyDue()
		{
			foreach(var d in destroyQueue.ToArray())
			{
				if(d.time <= Time.time + 1e-5f)
				{
					destroyQueue.Remove(d);
					DestroyNow(d.obj);
				}
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach(var mb in behaviours.ToArray())
			{
				if(mb.coroutines.Count == 0) continue;
				foreach(var co in mb.coroutines.ToArray())
				{
					if(co.Ready(endOfFrame)) co.Step();
				}
			}
		}

		static readonly Dictionary<Type, MethodInfo> audioReaders = new Dictionary<Type, MethodInfo>();
		static float[] audioBuffer = new float[SampleRate / 60 * 2];

		// The audio thread: after each frame's updates, every active component that defines OnAudioFilterRead gets one frame of samples.
		static void AudioThread()
		{
			AudioSettings.Advance(FrameTime);
			foreach(var mb in behaviours.ToArray())
			{
				if(mb.destroyed || !mb.isActiveAndEnabled) continue;
				var type = mb.GetType();
				if(!audioReaders.TryGetValue(type, out var method))
				{
					method = type.GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(float[]), typeof(int) }, null);
					audioReaders[type] = method;
				}
				if(method == null) continue;
				Array.Clear(audioBuffer, 0, audioBuffer.Length);
				// Here the filter is called once per frame with 1600 floats (48000 / 60 = 800
				// frames of two interleaved channels), unlike Unity, which calls OnAudioFilterRead
				// on its audio thread with buffers sized by its DSP settings.
				try { method.Invoke(mb, new object[] { audioBuffer, 2 }); }
				catch(TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}
	}
}
