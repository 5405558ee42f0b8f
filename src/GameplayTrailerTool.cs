/*
 * A dev-mode-only MonoBehaviour for filming trailers. Pressing E shows an IMGUI panel that
 * switches the PC or Mobile canvas and its scale, the vignette, the cursor, the screen resolution,
 * and the Orbit camera's orthographic size and pan. It also records edges as EdgeManager creates
 * them, grouped into "stamps", and replays them one stamp per timed step. The panel's fields
 * mirror live settings: Update and OnGUI change them, and the Apply and Update helpers push them
 * out. Recording only begins after ResetEdgeRecording, because that method subscribes to
 * EdgeCreated and creates the first stamp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameplayTrailerTool : MonoBehaviour
{
	private enum CanvasMode
	{
		PC,
		Mobile
	}

	[System.Serializable]
	public struct Resolution
	{
		public int width;
		public int height;
	}

	[Header("Canvas References")]
	[SerializeField] private GameObject pcCanvasObject;
	[SerializeField] private GameObject mobileCanvasObject;

	[Header("Orbit Camera Reference")]
	[SerializeField] private Orbit orbitCamera;

	/// <summary>
	/// Taken from this same GameObject in Start; the panel toggle reads and writes its
	/// enableVignette field directly.
	/// </summary>
	private VignetteEffect vignette;

	private bool showUI = false;
	/// <summary>
	/// Start overwrites this with orbitCamera.orthoStartSize; the slider and the text field keep it
	/// within 3 to 20.
	/// </summary>
	private float orthoTargetSize = 6.0f;
	private float positionStep = 2.5f; // Default step size for position buttons

	// Video resolutions optimized for Unity trailers
	private readonly Resolution[] resolutions = new Resolution[]
	{
		// 1440p (QHD) - Great for YouTube high quality
		new Resolution { width = 2560, height = 1440 },

		// 1080p (Full HD) - Standard high quality for YouTube/Vimeo
		new Resolution { width = 1920, height = 1080 },

		// 1200p - This resolution (1600x1200 = 16:12) gives good trailer dimensions after cropping
		new Resolution { width = 1600, height = 1200 },

		new Resolution { width = 1920, height = 866 },

		// 720p (HD) - Good for smaller file sizes while maintaining quality
		new Resolution { width = 1334, height = 750 },
	};

	/// <summary>
	/// Index-aligned with resolutions: the SelectionGrid index goes straight into that array, so
	/// both arrays must keep the same order and length.
	/// </summary>
	private readonly string[] resolutionLabels = new string[]
	{
		"2560x1440",
		"1920x1080",
		"1600x1200",
		"1920x866",
		"1334x750"
	};

	/// <summary>
	/// Stays 0 (2560x1440) when the current screen size matches no entry in resolutions.
	/// </summary>
	private int selectedResolution = 0;
	private bool disableCanvasCompletely = false;
	private CanvasMode canvasMode = CanvasMode.PC;
	/// <summary>
	/// Index into both scaleOptions and scaleLabels, which are parallel three-entry arrays.
	/// </summary>
	private int canvasScale = 0;
	private readonly float[] scaleOptions = new float[] { 1f, 2f, 3f };
	private readonly string[] scaleLabels = new string[] { "1x", "2x", "3x" };

	// Current camera position tracking
	private float cameraPosX = 0f;
	/// <summary>
	/// These mirror the orbit target's X and Z. While the panel is shown, Update refreshes them
	/// every frame, and the target is always written back with Y = 0.
	/// </summary>
	private float cameraPosZ = 0f;

	/// <summary>
	/// Resolved once in Start; the recording and playback methods all go through it.
	/// </summary>
	private EdgeManager edgeManager;

	// One "stamp" = the list of edges that were created between two presses of "Record Edge Set"
	private List<List<EdgeRecord>> edgeBuffer = new List<List<EdgeRecord>>();

	// Currently replaying?
	private Coroutine edgePlaybackRoutine;

	// How long each "stamp" should live before we swap to the next
	public float edgeCreateSpeedMult = 3f;


	// Whether or not the next click will record an edge set or not
	private bool recordEdges;

	// SFX played when creating an edge in the recording
	public AudioManager.SfxKeys edgeCreatedSfx;

	/// <summary>
	/// Outside dev mode it disables the component, so Unity stops calling Update and OnGUI, and it
	/// returns before any other setup.
	/// </summary>
	void Start()
	{
		// Disable the tool if we're not in dev mode
		if (!Main.instance.devMode)
		{
			this.enabled = false;
			return;
		}

		// Sync current resolution with combo box
		for (int i = 0; i < resolutions.Length; i++)
		{
			// Preselects the resolution button that matches the current window size; only exact
			// width and height matches count.
			if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
			{
				selectedResolution = i;
				break;
			}
		}

		// Initialize camera position from orbit camera if available
		if (orbitCamera != null)
		{
			// Seeds the panel from the camera so that the first Apply call does not jump the view.
			orthoTargetSize = orbitCamera.orthoStartSize;
			Vector3 camPos = orbitCamera.GetTargetPos();
			cameraPosX = camPos.x;
			cameraPosZ = camPos.z;
		}

		vignette = GetComponent<VignetteEffect>();
		edgeManager = Main.GetManager<EdgeManager>();

		// Initial setup based on canvas mode
		UpdateCanvasState();
	}

	/// <summary>
	/// Handles keyboard shortcuts. W, R and S only work while the panel is open; E and Q work at
	/// any time.
	/// </summary>
	void Update()
	{
		// Disable the tool if we're not in dev mode
		if (!Main.instance.devMode)
		{
			this.enabled = false;
			return;
		}

		if (Input.GetKeyDown(KeyCode.E) && Main.instance.devMode)
		{
			showUI = !showUI;
		}

		if (showUI)
		{
			// Update current camera position values from camera
			Vector3 camPos = orbitCamera.GetTargetPos();
			// Reading the live target every frame means pans made elsewhere, such as with the
			// mouse, show up in the panel's fields.
			cameraPosX = camPos.x;
			cameraPosZ = camPos.z;

			if (Input.GetKeyDown(KeyCode.W))
			{
				// Toggle canvas disabling
				disableCanvasCompletely = !disableCanvasCompletely;
				UpdateCanvasState();
			}

			if (Input.GetKeyDown(KeyCode.R))
			{
				StampEdges();
			}

			if (Input.GetKeyDown(KeyCode.S))
			{
				Cursor.visible = !Cursor.visible;
			}
		}

		// Q replays only when at least one stamp exists. That happens after ResetEdgeRecording, or
		// after R has added stamps.
		if (edgeBuffer.Count > 0 && Input.GetKeyDown(KeyCode.Q))
			StartEdgePlayback();
  }

  /// <summary>
  /// Immediate-mode panel. Each control is redrawn from the current field value and returns the
  /// user's new value. Comparing the two detects an edit, and only then does the matching Apply or
  /// Update helper run.
  /// </summary>
  void OnGUI()
	{
		// Disable the tool if we're not in dev mode
		if (!Main.instance.devMode)
			return;

		if (!showUI)
			return;

		GUI.color = Color.black;

		GUILayout.BeginArea(new Rect(10, 10, 400, 800));
		GUILayout.Box("Gameplay Trailer Tool", GUILayout.Width(380));
		GUILayout.BeginVertical();

		GUILayout.Space(10);
		GUILayout.Label("Canvas Controls", GameplayTrailerEditorStyles.boldLabel);

		bool newDisableCanvasCompletely = GUILayout.Toggle(disableCanvasCompletely, "Disable Canvas Entirely");
		if (newDisableCanvasCompletely != disableCanvasCompletely)
		{
			disableCanvasCompletely = newDisableCanvasCompletely;
			UpdateCanvasState();
		}

		// Disable the remaining controls if canvas is completely disabled
		GUI.enabled = !disableCanvasCompletely;

		GUILayout.Space(5);
		GUILayout.Label("Canvas Mode:");
		// The cast depends on PC and Mobile being 0 and 1, which matches the order of the two grid
		// labels. While the canvas is disabled, GUI.enabled is false, so this grid and the scale
		// grid are drawn but ignore input.
		CanvasMode newMode = (CanvasMode)GUILayout.SelectionGrid(
			(int)canvasMode,
			new string[] { "PC", "Mobile" },
			2
		);

		if (newMode != canvasMode)
		{
			canvasMode = newMode;
			UpdateCanvasState();
		}

		GUILayout.Space(10);
		GUILayout.Label("Canvas Scale:");
		int newCanvasScale = GUILayout.SelectionGrid(
			canvasScale,
			scaleLabels,
			3
		);

		if (newCanvasScale != canvasScale)
		{
			canvasScale = newCanvasScale;
			UpdateCanvasScaling();
		}

		GUI.enabled = true; // Re-enable GUI regardless

		GUILayout.Space(10);

		// Assumes Start found a VignetteEffect on this GameObject.
		bool newVignette = GUILayout.Toggle(vignette.enableVignette, "Vignette FX Enabled");
		if (newVignette != vignette.enableVignette)
		{
			vignette.enableVignette = newVignette;
		}

		GUILayout.Space(10);

		bool newCursorEnabled = GUILayout.Toggle(Cursor.visible, "Cursor Enabled");
		if (newCursorEnabled != Cursor.visible)
		{
			Cursor.visible = newCursorEnabled;
		}

		// Resolution controls
		GUILayout.Space(15);
		GUILayout.Label("Display Resolution", GameplayTrailerEditorStyles.boldLabel);

		int newSelectedResolution = GUILayout.SelectionGrid(
			selectedResolution,
			resolutionLabels,
			2
		);

		if (newSelectedResolution != selectedResolution)
		{
			selectedResolution = newSelectedResolution;
			ApplyResolution();
		}

		GUILayout.Space(5);

		// Fullscreen toggle
		bool isFullscreen = Screen.fullScreen;
		bool newIsFullscreen = GUILayout.Toggle(isFullscreen, "Fullscreen");

		if (newIsFullscreen != isFullscreen)
		{
			ToggleFullscreen(newIsFullscreen);
		}

		// Orbit camera orthoTargetSize control
		GUILayout.Space(15);
		GUILayout.Label("Camera Controls", GameplayTrailerEditorStyles.boldLabel);
		GUILayout.BeginHorizontal();
		GUILayout.Label($"Ortho Target Size: {orthoTargetSize:F2}");
		GUILayout.EndHorizontal();

		// The slider covers 3 to 20. The 0.01 threshold keeps tiny slider jitter from calling
		// SetOrthoTargetSize every frame.
		float newOrthoTargetSize = GUILayout.HorizontalSlider(orthoTargetSize, 3f, 20f);
		if (Mathf.Abs(newOrthoTargetSize - orthoTargetSize) > 0.01f)
		{
			orthoTargetSize = newOrthoTargetSize;
			ApplyOrthoTargetSize();
		}

		GUILayout.BeginHorizontal();
		GUILayout.Label("Precise Value:");
		// The field always shows the value formatted with two decimals. Text that does not parse
		// is ignored, and the field reverts on the next frame. Parsed values are clamped, so
		// typing 25 applies 20.
		if (float.TryParse(GUILayout.TextField(orthoTargetSize.ToString("F2"), GUILayout.Width(60)), out float parsedValue))
		{
			parsedValue = Mathf.Clamp(parsedValue, 3f, 20f);
			if (Mathf.Abs(parsedValue - orthoTargetSize) > 0.01f)
			{
				orthoTargetSize = parsedValue;
				ApplyOrthoTargetSize();
			}
		}
		GUILayout.EndHorizontal();

		// Camera position controls
		GUILayout.Space(15);
		GUILayout.Label("Camera Position (Pan)", GameplayTrailerEditorStyles.boldLabel);

		// X position controls
		GUILayout.BeginHorizontal();
		GUILayout.Label("X Position:");
		// The minus and plus buttons move the pan by positionStep. With the default 2.5, starting
		// from X = 1, one press of plus gives 3.5.
		if (GUILayout.Button("-", GUILayout.Width(30)))
		{
			cameraPosX -= positionStep;
			ApplyCameraPosition();
		}

		// The value is reapplied only when the typed number really differs from the current one,
		// so redrawing the same text does not resend the position.
		if (float.TryParse(GUILayout.TextField(cameraPosX.ToString("F2"), GUILayout.Width(80)), out float parsedX))
		{
			if (Mathf.Abs(parsedX - cameraPosX) > 0.001f)
			{
				cameraPosX = parsedX;
				ApplyCameraPosition();
			}
		}

		if (GUILayout.Button("+", GUILayout.Width(30)))
		{
			cameraPosX += positionStep;
			ApplyCameraPosition();
		}
		GUILayout.EndHorizontal();

		// Z position controls
		GUILayout.BeginHorizontal();
		GUILayout.Label("Z Position:");
		if (GUILayout.Button("-", GUILayout.Width(30)))
		{
			cameraPosZ -= positionStep;
			ApplyCameraPosition();
		}

		if (float.TryParse(GUILayout.TextField(cameraPosZ.ToString("F2"), GUILayout.Width(80)), out float parsedZ))
		{
			if (Mathf.Abs(parsedZ - cameraPosZ) > 0.001f)
			{
				cameraPosZ = parsedZ;
				ApplyCameraPosition();
			}
		}

		if (GUILayout.Button("+", GUILayout.Width(30)))
		{
			cameraPosZ += positionStep;
			ApplyCameraPosition();
		}
		GUILayout.EndHorizontal();

		// Step size control
		GUILayout.BeginHorizontal();
		GUILayout.Label("Step Size:");
		// Clamped to 0.001 through 10, so typing 0 gives 0.001 and typing 50 gives 10.
		if (float.TryParse(GUILayout.TextField(positionStep.ToString("F3"), GUILayout.Width(60)), out float parsedStep))
		{
			positionStep = Mathf.Clamp(parsedStep, 0.001f, 10f);
		}
		GUILayout.EndHorizontal();

		// Preset positions and tools
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Reset Position"))
		{
			cameraPosX = 0f;
			cameraPosZ = 0f;
			ApplyCameraPosition();
		}

		if (GUILayout.Button("Round to 2.5"))
		{
			RoundToGrid25();
		}
		GUILayout.EndHorizontal();

		// Record/playback controls
		GUILayout.BeginHorizontal();
		// Reset Recording clears the buffer and starts capturing. Record Edge Set closes the
		// current stamp and opens a new one. Playback removes every recorded edge and rebuilds
		// them stamp by stamp.
		if (GUILayout.Button("Reset Recording"))
		{
			ResetEdgeRecording();
		}

		if (GUILayout.Button("Record Edge Set"))
		{
			StampEdges();
		}

		if (GUILayout.Button("Playback Edges"))
		{
			StartEdgePlayback();
		}
		GUILayout.EndHorizontal();

		// Current state information
		GUILayout.Space(15);
		GUILayout.Label("Current Settings", GameplayTrailerEditorStyles.boldLabel);
		// A read-only summary that shows the actual Screen values rather than the selected button.
		GUILayout.Label($"Resolution: {Screen.width}x{Screen.height} ({(Screen.fullScreen ? "Fullscreen" : "Windowed")})");
		GUILayout.Label($"Canvas: {(disableCanvasCompletely ? "Disabled" : canvasMode.ToString())}");
		GUILayout.Label($"Scale: {scaleOptions[canvasScale]}x");
		GUILayout.Label($"Ortho Size: {orthoTargetSize:F2}");
		GUILayout.Label($"Camera Pos: ({cameraPosX:F2}, {cameraPosZ:F2})");

		GUILayout.Space(10);
		GUILayout.Label("Press E to toggle this panel", GameplayTrailerEditorStyles.miniLabel);

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	/// <summary>
	/// When the canvas is fully disabled, both canvases are hidden. Otherwise only the one matching
	/// canvasMode is active. It then reapplies the scale so that a re-enabled canvas gets the
	/// current factor.
	/// </summary>
	void UpdateCanvasState()
	{
		if (disableCanvasCompletely)
		{
			if (pcCanvasObject != null)
				pcCanvasObject.SetActive(false);
			if (mobileCanvasObject != null)
				mobileCanvasObject.SetActive(false);
		}
		else
		{
			if (pcCanvasObject != null)
				pcCanvasObject.SetActive(canvasMode == CanvasMode.PC);
			if (mobileCanvasObject != null)
				mobileCanvasObject.SetActive(canvasMode == CanvasMode.Mobile);
		}

		UpdateCanvasScaling();
	}

	/// <summary>
	/// Skipped while the canvas is disabled. The float option is rounded to an int for
	/// OverrideScaleFactor, giving 1, 2 or 3.
	/// </summary>
	void UpdateCanvasScaling()
	{
		if (disableCanvasCompletely)
			return;

		float scale = scaleOptions[canvasScale];
		Main.instance.OverrideScaleFactor(Mathf.RoundToInt(scale));
	}

	/// <summary>
	/// Changes the size and keeps the current fullscreen state.
	/// </summary>
	void ApplyResolution()
	{
		Resolution res = resolutions[selectedResolution];
		Screen.SetResolution(res.width, res.height, Screen.fullScreen);
	}

	/// <summary>
	/// Changes fullscreen and keeps the selected resolution, so switching to a window also resizes
	/// it to that entry.
	/// </summary>
	void ToggleFullscreen(bool fullscreen)
	{
		Resolution res = resolutions[selectedResolution];
		Screen.SetResolution(res.width, res.height, fullscreen);
	}

	void ApplyOrthoTargetSize()
	{
		if (orbitCamera != null)
		{
			orbitCamera.SetOrthoTargetSize(orthoTargetSize);
		}
	}

	// Camera position helpers
	void ApplyCameraPosition()
	{
		if (orbitCamera != null)
		{
			Vector3 targetPos = new Vector3(cameraPosX, 0f, cameraPosZ);
			orbitCamera.SetTargetPos(targetPos);
		}
	}

	/// <summary>
	/// Snaps both axes to the nearest multiple of 2.5. For example, 3.7 / 2.5 = 1.48 rounds to 1,
	/// giving 2.5, and 3.8 / 2.5 = 1.52 rounds to 2, giving 5.0.
	/// </summary>
	void RoundToGrid25()
	{
		cameraPosX = Mathf.Round(cameraPosX / 2.5f) * 2.5f;
		cameraPosZ = Mathf.Round(cameraPosZ / 2.5f) * 2.5f;
		ApplyCameraPosition();
	}

	#region edge logic
	/// <summary>
	/// What is needed to recreate one edge: its two hubs and its type. Deletion during playback
	/// uses only the hub pair.
	/// </summary>
	class EdgeRecord
	{
		public Hub hubA;
		public Hub hubB;
		public Edge.Types kind;
	}

	/// <summary>
	/// Stops any replay in progress, then empties the buffer and leaves a single empty stamp to
	/// fill.
	/// </summary>
	void ResetEdgeRecording()
	{
		// 1) kill playback
		if (edgePlaybackRoutine != null)
		{
			StopCoroutine(edgePlaybackRoutine);
		}

		// 2) clear & start fresh
		edgeBuffer.Clear();
		edgeBuffer.Add(new List<EdgeRecord>());

		// 3) re-hook
		edgeManager.EdgeCreated -= OnEdgeCreated;
		// Removing before adding means repeated resets leave exactly one subscription, so each new
		// edge is recorded once.
		edgeManager.EdgeCreated += OnEdgeCreated;

		recordEdges = true;
	}

	/// <summary>
	/// Appends a newly created edge to the newest stamp while recording is on. Only types whose
	/// numeric value is 0 or 1, plus Instant, are kept; all other types are skipped.
	/// </summary>
	void OnEdgeCreated(Edge edge)
	{
		if (!recordEdges)
			return;

		// Don't record things like growing or shrinking edges
		if ((int)edge.EdgeType > 1 && edge.EdgeType != Edge.Types.Instant)
			return;
		
		EdgeRecord record = new EdgeRecord
		{
			hubA = edge.HubA,
			hubB = edge.HubB,
			kind = edge.EdgeType
		};
		// Requires at least one stamp; ResetEdgeRecording guarantees this before it subscribes.
		edgeBuffer[edgeBuffer.Count - 1].Add(record);
	}

	/// <summary>
	/// Closes the current stamp. Edges created after this go into the new list, which is replayed
	/// one step later.
	/// </summary>
	void StampEdges()
	{
		edgeBuffer.Add(new List<EdgeRecord>());
	}

	/// <summary>
	/// First deletes every recorded edge by its hub pair so that playback rebuilds the scene from
	/// scratch, then starts the timed replay.
	/// </summary>
	void StartEdgePlayback()
	{
		if (edgePlaybackRoutine != null)
			StopCoroutine(edgePlaybackRoutine);

		// remove everything that was created
		for (int i = 0; i < edgeBuffer.Count; i++)
		{
			var step = edgeBuffer[i];
			for (int j = 0; j < step.Count; j++)
			{
				EdgeRecord rec = step[j];
				edgeManager.DeleteEdge(rec.hubA, rec.hubB);
			}
		}

		// Turning recording off means that if re-adding an edge raises EdgeCreated, the edge is
		// not appended to the buffer again.
		recordEdges = false;
		edgePlaybackRoutine = StartCoroutine(PlaybackEdges());
	}

	/// <summary>
	/// Waits one step, then for each stamp adds all of its edges, plays one sound, and waits again.
	/// Finally it clears the selection.
	/// </summary>
	IEnumerator PlaybackEdges()
	{
		// One step is one beat divided by edgeCreateSpeedMult. For example, at 120 BPM with a
		// multiplier of 3, 60 / 120 / 3 is about 0.167 seconds.
		float duration = 60f / Metronome.BPM / edgeCreateSpeedMult;
		yield return new WaitForSeconds(duration);

		for (int i = 0; i < edgeBuffer.Count; i++)
		{
			var step = edgeBuffer[i];

			for (int j = 0; j < step.Count; j++)
			{
				EdgeRecord rec = step[j];
				edgeManager.AddEdge(rec.hubA, rec.hubB, rec.kind);
				// Selects the far hub's actor after each added edge, so the selection follows the
				// edges as they are built.
				Main.GetManager<DrawManager>().SetSelected(rec.hubB.Actor);
			}

			// Plays once per stamp, including empty stamps, so each step stays audible.
			Main.GetManager<AudioManager>().PlaySFX(edgeCreatedSfx);

			yield return new WaitForSeconds(duration);
		}

		Main.GetManager<DrawManager>().SetSelected(null);
	}
	#endregion
}
