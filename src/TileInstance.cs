/*
 * Shows one Tile in the scene. Init binds to the tile's cell position, island and track ids,
 * contents and the tile manager's showInfo flag, and gives the tile's hub to the RingInstance on
 * the same object. A tile type change swaps the pooled graphic prefab and notifies its
 * ITileGraphic and IActorGraphic components on attach and removal. While a node occupies the tile,
 * the ring follows the node's hub and isMeta is bound to that hub's allEdgesOutInstant.
 * OnTileDestroyed undoes these bindings and returns this object to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using TMPro;

using MonsterLove.Data;

public class TileInstance : MonoBehaviour, IActorInstance
{
    public TextMeshPro infoText;

	private Tile tile;
	private Transform trans;

    private TileManager tileManager;

    // GRAPHIC
    private GameObject graphicGameObject;

    private ITileGraphic tileGraphic;
    
    private List<IActorGraphic> graphicsObjects = new List<IActorGraphic>();

    private IEdgeAnchorProvider edgeAnchorOverride;

    private RingInstance ringInstance;
    private Node occupant;

    /// <summary>
    /// Starts true and is set back to true when the tile empties; while occupied it is bound to the
    /// occupant hub's allEdgesOutInstant.
    /// </summary>
    public PropertyStore<bool> isMeta = new PropertyStore<bool>(true);

    public void Init(Tile tile)
    {
        this.tile = tile;

        tile.Cell.position.Bind(OnCellPosChanged);

        tile.instance = this;

        // tileManager must be set before OnTileTypeChanged below, which reads tile definitions
        // from it, and ringInstance before the contents binding that may pass it a hub.
        tileManager = Main.GetManager<TileManager>();
        tileManager.showInfo.Bind(OnShowInfoChanged);

        ringInstance = GetComponent<RingInstance>();
        ringInstance.SetHub(tile.Hub);

        OnTileTypeChanged(tile.TileType);
        
        tile.IslandID.Bind(OnIslandIDChanged);
        tile.TrackID.Bind(OnTrackIDChanged);

        tile.contents.Bind(OnOccupantChanged);

        tile.TileDestroyed += OnTileDestroyed;
        tile.TypeUpdated += OnTileTypeChanged;
    }

    public void SetHighlight(bool isHighlighted)
    {
        
    }

    public void OnClicked(bool isInteractableElement)
    {
        if(tileGraphic == null)
            return;

        // Clicks reach the graphic only on Sync, Trigger and Map tiles, and only for an
        // interactable element.
        if(tile.TileType == Tile.Types.Sync || tile.TileType == Tile.Types.Trigger || tile.TileType == Tile.Types.Map)
        {
            if(isInteractableElement)
            {
                tileGraphic.OnClicked();
            }
        }
    }

    public void OnRub()
    {
        if(tileGraphic == null)
            return;
        
        // Rubbing reaches the graphic only on Out tiles.
        if(tile.TileType == Tile.Types.Out)
        {
            tileGraphic.OnRub();
        }
    }
    
    public IActor Actor
    {
        get { return tile; }
    }

    protected void OnTileTypeChanged(Tile.Types tileType)
    {
        var tileDefinition = tileManager.GetTileDefinition(tileType);
        var prefab = tileDefinition.prefab;

        // Clean up
        if (graphicGameObject != null)
        {
            if(tileGraphic != null)
                tileGraphic.OnRemove(tile);

            for (int i = 0; i < graphicsObjects.Count; i++)
            {
                graphicsObjects[i].OnRemove(tile);
            }

            graphicsObjects.Clear();

            PoolManager.ReleaseObject(graphicGameObject);
        }

        graphicGameObject = PoolManager.SpawnObject(prefab);
        
        // tileGraphic and edgeAnchorOverride are only reassigned when a graphic was spawned.
        if (graphicGameObject != null)
        {
            // visual tree
            graphicGameObject.transform.SetParent(transform, false);

            tileGraphic = graphicGameObject.GetComponent<ITileGraphic>();            
            if (tileGraphic != null)
            {
                tileGraphic.OnAttach(tile);
            }

            // components
            graphicGameObject.GetComponents<IActorGraphic>(graphicsObjects);

            for (int i = 0; i < graphicsObjects.Count; i++)
            {
                graphicsObjects[i].OnAttach(tile);
            }

            // Other
            edgeAnchorOverride = graphicGameObject.GetComponent<IEdgeAnchorProvider>();
        }
    }

    protected void OnTileDestroyed(Tile tileRef)
    {
        //Cleanup graphic
        if (graphicGameObject != null)
        {
            // Only the ITileGraphic component is notified here before the graphic is released.
            var renderTileGraphic = graphicGameObject.GetComponent<ITileGraphic>();
            if (renderTileGraphic != null)
            {
                renderTileGraphic.OnRemove(tile);
            }
            PoolManager.ReleaseObject(graphicGameObject);
        }
        graphicGameObject = null;

        // Unbind
        tile.Cell.position.Unbind(OnCellPosChanged);
        tile.contents.Unbind(OnOccupantChanged);
        tile.IslandID.Unbind(OnIslandIDChanged);
        tile.TrackID.Unbind(OnTrackIDChanged);

        tile.TileDestroyed -= OnTileDestroyed;
        tile.TypeUpdated -= OnTileTypeChanged;

        // With tile null, a later OnOccupantChanged with no node leaves the ring without a hub.
        tile = null;

        tileManager.showInfo.Unbind(OnShowInfoChanged);

        PoolManager.ReleaseObject(gameObject);
    }

    protected void OnCellPosChanged(Vector3 cellPos)
    {
        // The passed position is not used; the tile's floor world position is read instead.
        transform.position = tile.Cell.WorldPositionFloor;
    }

    private void OnShowInfoChanged(bool isShown)
    {
        infoText.gameObject.SetActive(isShown);

        if (isShown)
        {
            UpdateInfoText();
        }
    }

    private void OnIslandIDChanged(int islandID)
    {
        UpdateInfoText();
    }

    private void OnTrackIDChanged(int islandID)
    {
        UpdateInfoText();
    }

    private void UpdateInfoText()
    {
        // Builds text such as "Out \nIs. 3 \nTr. 1", and map tiles add their level name after a
        // blank line.
        var displayStr = string.Format("{0} \nIs. {1} \nTr. {2}", tile.TileType, tile.IslandID.Value, tile.TrackID.Value);
        var asMap = tile.Behaviour as TileMapBehaviour;

        if (asMap != null)
        {
            displayStr += string.Format("\n\n{0}", asMap.levelName.Value);
        }

        infoText.text = displayStr;
    }

	public void SetDragPosition(Vector3 position)
	{
		transform.position = position;
	}

	public Vector3 GetEdgeAnchorPos(Edge edge)
	{
		// A graphic's anchor provider takes precedence; otherwise edges attach at the tile's own
		// position.
		if (edgeAnchorOverride != null)
		{
			return edgeAnchorOverride.GetEdgeAnchor(edge);
		}

		return Transform.position;
	}

	public Transform Transform
	{
		get
		{
			// The transform is fetched once and cached.
			if (trans == null)
				trans = transform;

			return trans;
		}
	}

    void OnOccupantChanged(Node node)
    {
        // The previous occupant's hub binding is dropped before any new one is made.
        if (occupant != null)
        {
            occupant.Hub.allEdgesOutInstant.Unbind(isMeta);
        }

        Hub hub = null;

        if (node != null)
        {
            occupant = node;

            hub = occupant.Hub;

            hub.allEdgesOutInstant.Bind(isMeta);

        }
        else if (tile != null)
        {
            hub = tile.Hub;

            isMeta.Value = true;
        }

        if (ringInstance != null)
        {
            ringInstance.SetHub(hub);
        }

    }
}
