/*
 * Shows a send tile's state: its track colour on trackImage and its trigger key as text. Both are
 * driven by property bindings made in OnAttach and released in OnRemove, and edge anchors come
 * from TileManager's default provider.
 */
using Febucci.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TileSendGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider
{
	public Image trackImage;
	public TextMeshProUGUI text;
	
	TrackManager trackManager;
	GraphManager graphManager;
	KeyCode inputKey;
	Tile tile;

	private void OnEnable()
	{
		trackManager = Main.GetManager<TrackManager>();
		graphManager = Main.GetManager<GraphManager>();
	}
	public void OnAttach(Tile tile)
	{
		this.tile = tile;

		tile.TrackID.Bind(OnTrackChanged);

		var behaviour = tile.Behaviour as TileSendBehaviour;
		if (behaviour != null)
		{
			behaviour.triggerID.Bind(OnTriggerChanged);
		}
	}

	public ITileBehaviour TileBehaviour => null;

	public void OnRemove(Tile tile)
	{
		tile.TrackID.Unbind(OnTrackChanged);

		var behaviour = tile.Behaviour as TileSendBehaviour;
		if (behaviour != null)
		{
			behaviour.triggerID.Unbind(OnTriggerChanged);
		}
		this.tile = null;
	}

	public void OnClicked()
	{
		throw new System.NotImplementedException();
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
		// Parses the trigger case-insensitively into a KeyCode, so "a" gives KeyCode.A. Enum.Parse
		// throws for a trigger that names no key.
		inputKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), trigger, true);
	}

	public Vector3 GetEdgeAnchor(Edge edge)
	{
		return TileManager.DefaultEdgeProvider(transform, edge, tile);
	}
}
