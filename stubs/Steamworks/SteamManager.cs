// Stand-in for Steamworks.NET's SteamManager (the companion script that starts the Steam API and pumps its callbacks):
// made on first use and kept across scenes; Initialized says whether Steam could be reached; each frame it runs
// SteamAPI.RunCallbacks.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager current;
	bool initialized;

	static SteamManager Instance
	{
		get
		{
			if(current == null) new GameObject("SteamManager").AddComponent<SteamManager>();
			return current;
		}
	}

	/// <summary>True when the Steam API started and the client is still running.</summary>
	public static bool Initialized
	{
		get { return Instance.initialized && SteamAPI.IsSteamRunning(); }
	}

	/// <summary>Makes the manager (and so starts the API) if there is none yet.</summary>
	internal static void EnsureStarted()
	{
		if(current == null) new GameObject("SteamManager").AddComponent<SteamManager>();
	}

	void Awake()
	{
		if(current != null && current != this)
		{
			Destroy(gameObject);
			return;
		}
		current = this;
		DontDestroyOnLoad(gameObject);
		initialized = SteamAPI.Init();
		if(!initialized) Debug.LogWarning("[steam] SteamAPI.Init() failed: no Steam client running");
	}

	void Update()
	{
		if(!initialized) return;
		SteamAPI.RunCallbacks();
	}

	void OnDestroy()
	{
		if(current != this) return;
		current = null;
		if(initialized) SteamAPI.Shutdown();
		initialized = false;
	}
}
