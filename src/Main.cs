using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MonsterLove.Data;
using UnityEngine;

/// <summary>
/// The game scene's root. Serves the managers and views of the scene to everyone
/// (GetManager/GetView), holds the build flags, the UI scale factor, and sends the
/// LateStart message once every Start has run and OnShutdown at quit.
/// </summary>
public class Main : MonoBehaviour
{
	// Build flags: a desktop release build by default.
	public static bool isMobile = false;
	public static bool isIPad = false;
	public static bool exhibitMode = false;
	public static bool steamEnabled = true;
	public static bool DebugGraph = false;

	public static PropertyStore<float> scaleFactor = new PropertyStore<float>(1f);

	public bool enableExhibitMode = false;
	public bool demoMode = false;
	public bool devMode = false;
	public bool debugStartLevel = false;
	public string debugStartLevelName = "";

	// Board metrics.
	public float cellSize = 1f;
	public float cellOffset = 0.5f;
	public float nodeDev = 0.1f;
	public float stiffnessEdges = 0.5f;
	public float verletOffset = 0.1f;

	public GameObject DynamicRoot;

	static Main current;
	static readonly Dictionary<Type, Component> registry = new Dictionary<Type, Component>();

	/// <summary>
	/// Found on first use, so it is ready before any manager's Awake.
	/// </summary>
	public static Main instance
	{
		get
		{
			if(current == null)
			{
				current = Resources.FindObjectsOfTypeAll<Main>().FirstOrDefault();
			}
			return current;
		}
	}

	void Awake()
	{
		current = this;
		registry.Clear();
		if(DynamicRoot == null)
		{
			DynamicRoot = SafeFind("Dynamic");
		}
	}

	void Start()
	{
		StartCoroutine(LateStartRoutine());
	}

	// LateStart runs once all Starts have run: UserManager first, LevelManager last.
	IEnumerator LateStartRoutine()
	{
		yield return null;
		var receivers = GetComponentsInChildren<MonoBehaviour>(true)
			.OrderBy(r => r is UserManager ? 0 : r is LevelManager ? 2 : 1)
			.ToList();
		foreach(var receiver in receivers)
		{
			Call(receiver, "LateStart", null);
		}
	}

	void OnApplicationQuit()
	{
		SendMessageToChildren("OnShutdown", null);
	}

	void OnDestroy()
	{
		if(current == this)
		{
			current = null;
			registry.Clear();
		}
	}

	/// <summary>
	/// The manager of type T in the scene, active or not, awake or not.
	/// </summary>
	public static T GetManager<T>()
	{
		return Lookup<T>();
	}

	/// <summary>
	/// The view or view model of type T in the scene, active or not, awake or not.
	/// </summary>
	public static T GetView<T>()
	{
		return Lookup<T>();
	}

	/// <summary>
	/// The T whose object carries a ResourceMarker with this id.
	/// </summary>
	public static T GetView<T>(ResourceIdentifier id)
	{
		foreach(var marker in Resources.FindObjectsOfTypeAll<ResourceMarker>())
		{
			if(marker.id == id)
			{
				var view = marker.GetComponent<T>();
				if(view != null) return view;
			}
		}
		return default(T);
	}

	static T Lookup<T>()
	{
		if(registry.TryGetValue(typeof(T), out var known) && known != null)
		{
			return (T)(object)known;
		}
		var found = Resources.FindObjectsOfTypeAll(typeof(T)).OfType<Component>().FirstOrDefault();
		if(found == null)
		{
			return default(T);
		}
		registry[typeof(T)] = found;
		return (T)(object)found;
	}

	/// <summary>
	/// The scene object with this name; created at the root when the scene lacks it.
	/// </summary>
	public static GameObject SafeFind(string name)
	{
		var go = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name);
		if(go == null)
		{
			go = new GameObject(name);
		}
		return go;
	}

	public void OverrideScaleFactor(int scale)
	{
		scaleFactor.Value = scale;
		GetComponentInChildren<UnityEngine.UI.CanvasScaler>().scaleFactor = scale;
	}

	/// <summary>
	/// Like BroadcastMessage, but private receivers on inactive objects get it too.
	/// </summary>
	public void SendMessageToChildren(string message, object arg)
	{
		foreach(var receiver in GetComponentsInChildren<MonoBehaviour>(true))
		{
			Call(receiver, message, arg);
		}
	}

	static void Call(MonoBehaviour receiver, string message, object arg)
	{
		System.Reflection.MethodInfo method = null;
		for(var type = receiver.GetType(); type != null && method == null; type = type.BaseType)
		{
			method = type.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
				.FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1
					&& (m.GetParameters().Length == 0 || arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
		}
		if(method == null)
		{
			return;
		}
		try
		{
			method.Invoke(receiver, method.GetParameters().Length == 0 ? null : new[] { arg });
		}
		catch(System.Reflection.TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
	}
}
