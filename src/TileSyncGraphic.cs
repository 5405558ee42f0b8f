/*
 * Shows and drives a sync tile. Bindings made in OnAttach mirror the behaviour's trigger, latch,
 * countdown and shield onto the text, the button height, a fill image and a shield object.
 * Pressing the trigger key, polled in Update, or clicking calls DispatchSyncMessage. That method
 * sends a sync message with the label text when unlatched and stops the walk when latched.
 */
using System;
using Febucci.Attributes;
using Febucci.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class TileSyncGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider
{
	public Image trackImage;
	public Image countdownImage;
	public TextMeshProUGUI text;
	public Transform buttonMesh;
	public float buttonPushedY;
	public GameObject shield;

	TrackManager trackManager;
	GraphManager graphManager;
	/// <summary>
	/// Set from the trigger by OnTriggerChanged; until then it holds KeyCode's default, None.
	/// </summary>
	KeyCode inputKey;
	Tile tile;
	TileSyncBehaviour behaviour;

	private void OnEnable()
	{
		trackManager = Main.GetManager<TrackManager>();
		graphManager = Main.GetManager<GraphManager>();
	}

	void Update()
	{
		if (tile == null)
		{
			return;
		}

		if (InputManager.GetKeyDown(inputKey, null))
		{
			DispatchSyncMessage();
		}
	}

	public void OnAttach(Tile tile)
	{
		this.tile = tile;

		tile.TrackID.Bind(OnTrackChanged);

		behaviour = tile.Behaviour as TileSyncBehaviour;
		if (behaviour != null)
		{
			behaviour.triggerID.Bind(OnTriggerChanged);
			behaviour.playing.Bind(OnPlayingChanged);
			behaviour.countdown.Bind(OnCountdownChanged);
			behaviour.latched.Bind(OnLatchedChanged);
			behaviour.Shielded.Bind(OnShieldedChanged);
		}
	}

	/// <summary>
	/// Exposes the bound behaviour, which is null when the tile's behaviour is not a
	/// TileSyncBehaviour.
	/// </summary>
	public ITileBehaviour TileBehaviour => behaviour;

	public void OnRemove(Tile tile)
	{
		tile.TrackID.Unbind(OnTrackChanged);

		if (behaviour != null)
		{
			behaviour.triggerID.Unbind(OnTriggerChanged);
			behaviour.playing.Unbind(OnPlayingChanged);
			behaviour.countdown.Unbind(OnCountdownChanged);
			behaviour.latched.Unbind(OnLatchedChanged);
			behaviour.Shielded.Unbind(OnShieldedChanged);
		}

		this.tile = null;
		behaviour = null;
	}

	public void OnClicked()
	{
		DispatchSyncMessage();
	}

	public void OnRub()
	{
		throw new System.NotImplementedException();
	}

	void OnTrackChanged(int trackID)
	{
		var track = trackManager.GetTrackDefinition(trackID);
		trackImage.color = track.tileColor;
	}

	void OnTriggerChanged(string trigger)
	{
		text.text = trigger;
		inputKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), trigger, true);
	}

	public Vector3 GetEdgeAnchor(Edge edge)
	{
		return TileManager.DefaultEdgeProvider(transform, edge, tile);
	}

	void OnLatchedChanged(bool isLatched)
	{
		var cellOffset = Main.instance.cellOffset;

		// While latched, the button sits buttonPushedY away from the cell offset.
		Vector3 position = new Vector3(0, isLatched ? cellOffset + buttonPushedY : cellOffset, 0);
		buttonMesh.transform.localPosition = position;
	}

	void OnPlayingChanged(bool isPlaying)
	{
	}

	void OnCountdownChanged(float countdown)
	{
		// Fills as the countdown falls: 0.75 shows a quarter, and at 0 the image is hidden.
		countdownImage.fillAmount = 1 - countdown;
		countdownImage.enabled = countdown > 0;
	}

	void OnShieldedChanged(bool isShielded)
	{
		shield.gameObject.SetActive(isShielded);
	}

	void DispatchSyncMessage()
	{
		if (behaviour == null)
		{
			return;
		}

		// A shielded tile ignores both the key and the click.
		if (behaviour.Shielded.Value)
		{
			return;
		}

		if (behaviour.latched.Value)
		{
			graphManager.StopWalk();
		}
		else
		{
			// Sends the label text, which OnTriggerChanged keeps equal to the trigger.
			graphManager.SendSyncMesssage(text.text);
		}
	}
}
