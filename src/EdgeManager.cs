/*
 * Keeps every Edge in the level and a pooled EdgeInstance view for each visible one. Edges are
 * added between hubs, and any existing edge between them is replaced first; Sync sources are
 * forced to Instant, and detected feedback loops are downgraded to Forward. After an actor moves,
 * edges to actors that are no longer neighbours are removed, and edges that stay are marked dirty.
 * Each metronome tick scrolls two shared materials, and edges are saved to and rebuilt from plain
 * lists and dictionaries. Awake must run before Start, because Start subscribes to the metronome.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EdgeManager : MonoBehaviour, ISerializable {
	
	public event Action<Edge> EdgeCreated;
	public event Action EdgeDeleted;
	public event Action<Hub, Hub> EdgeFedback;
	
    public GameObject prefabEdge;
	public Material ringMaterial;
	public Material instantMaterial;
	public float ringTexOffset;
	public float lineTextOffset;
	public AnimationCurve lineEase;
    
	public int defaultBaseValue = 4;
	public float texAnimSpeed = 1f;
    
    LevelManager levelManager;
    TileManager tileManager;
	NodeManager nodeManager;
    ViewController viewController;    
	Metronome metronome;
    List<Edge> edges;
    List<EdgeInstance> instances;

	GraphFeedbackScorer feedbackScorer = new GraphFeedbackScorer();

    //ISerializedata stuff
    public List<BannedEdges> bannedEdges;
    /// <summary>
    /// Chosen in OnLevelLoad: the first entry whose levelID equals the current level's uid, or null
    /// if none matches.
    /// </summary>
    BannedEdges currentBannedEdge;




    /// <summary>
    /// Filled by FindActorNeighbours on each move, and reused so a move allocates no new list.
    /// </summary>
    List<IActor> neighboursCache = new List<IActor>(4);

    void Awake() {
        instances = new List<EdgeInstance>();
        edges = new List<Edge>();
        PoolManager.WarmPool(prefabEdge, 20);
    }

    void Start() {
        levelManager = Main.GetManager<LevelManager>();
		tileManager = Main.GetManager<TileManager>();
		nodeManager = Main.GetManager<NodeManager>();
		metronome = Main.GetManager<Metronome>();
		viewController = Main.GetView<ViewController>();
		metronome.Ticked += HandleMetronomeTicked;
	}


    void OnLevelPreload() {
        // Walks from the end because OnEdgeDestroyed removes entries from edges while the loop
        // runs.
        for (int i = edges.Count - 1; i >= 0; i--) {
            edges[i].Destroy();
        }
    }

    void OnLevelLoad()
    {

        currentBannedEdge = null;
        for (int i = 0; i < bannedEdges.Count; i++)
        {
            if (levelManager.CurrentLevel.uid.Equals(bannedEdges[i].levelID))
            {
                currentBannedEdge = bannedEdges[i]; 
                return;
            }
        }
    }

	void HandleMetronomeTicked (Tick tick) {
		// Fraction of a 960-tick cycle times texAnimSpeed; RealTick 1200 gives 240/960=0.25 at
		// speed 1. The C# remainder keeps the dividend's sign, so negative ticks would go below
		// zero, which the next line clamps.
		float offset = ((tick.RealTick % 960)/960.0f)*texAnimSpeed;
		offset = Mathf.Max(0, offset);
		ringMaterial.SetTextureOffset("_MainTex", new Vector2(0, ringTexOffset - offset));
		instantMaterial.SetTextureOffset("_MainTex", new Vector2(0, lineTextOffset - lineEase.Evaluate(offset)));
	}
	
    void OnShutdown() {
        ringMaterial.SetTextureOffset("_MainTex", Vector2.zero);
        instantMaterial.SetTextureOffset("_MainTex", Vector2.zero);
    }

    void OnApplicationQuit() {
        OnShutdown();
    }

	public void AddEdge(IActor actorA, IActor actorB, Edge.Types edgeKind) {
		AddEdge(actorA.Hub, actorB.Hub, edgeKind);
	}
	
	public Edge AddEdge(Hub hubA, Hub hubB, Edge.Types kind) {
		// A hub never links to itself; callers get null.
		if(hubA == hubB) {
			return null;
		}		
		
		// A Sync source forces Instant, unless the target is a Kill bus.
		if(hubA.Kind == Tile.Types.Sync && hubB.Kind != BusTypes.Kill) {
			kind = Edge.Types.Instant;
		}
		
		// Removing edge if exists
        Edge existingEdge = hubA.FindEdge(hubB);
		// DeleteEdge ignores locked edges, so a locked existing edge stays in place while the new
		// edge is still created.
		if(existingEdge != null) {
			DeleteEdge(existingEdge);			
		}	
		
		// Checking for feedbacks!
		if(Edge.IsImmediate(kind)) {
			// Only immediate kinds are checked. A detected loop raises EdgeFedback, and the edge
			// is created as Forward.
			if(feedbackScorer.DetectFeedback(hubA, hubB)) {
				EdgeFedback.Dispatch(hubA, hubB);
				kind = Edge.Types.Forward;
			}
		}
		
		Edge newEdge = new Edge(hubA, hubB, kind);
		AddEdge(newEdge);
		
		return newEdge;
	}

    void AddEdge(Edge edge) {		
		edge.Destroyed += OnEdgeDestroyed;
        edges.Add(edge);
        
        // Virtual and Kill edges are tracked in edges but get no view and raise no EdgeCreated.
        if(edge.EdgeType != Edge.Types.Virtual && edge.EdgeType != Edge.Types.Kill) {
            EdgeInstance instance = GetEdgeInstance(edge);

            EdgeCreated.Dispatch(instance.Edge);
        }
    }

    EdgeInstance GetEdgeInstance(Edge edge) {
        EdgeInstance instance = PoolManager.SpawnObject(prefabEdge).GetComponent<EdgeInstance>();
        instances.Add(instance);
        // Manager is set before Init, so the instance has its owner when it binds the edge.
        instance.Manager = this;
        instance.Init(edge);
        
        return instance;
    }
    
	public void DeleteEdge(IHubOwner hubOwnerA, IHubOwner hubOwnerB) {
		DeleteEdge(hubOwnerA.Hub, hubOwnerB.Hub);
	}
	
	public void DeleteEdge(Hub hubA, Hub hubB) {
		var e = hubA.FindEdge(hubB);
		if(e != null) {
			DeleteEdge(e);
		}
	}
	
	public void DeleteEdge(IActor actorA, IActor actorB) {
		var e = actorA.Hub.FindEdge(actorB.Hub);
		if(e != null) {
			DeleteEdge(e);
		}		
	}

	void DeleteEdge(Edge edge) {
        if(edge != null) {
            // Locked edges are skipped silently, and EdgeDeleted is not raised for them.
            if(edge.Locked) {
                return;
            }

            edge.Destroy();
            EdgeDeleted.Dispatch();
        }
	}

    public void UpdateEdgesAfterMove(IActor actor) {
        if(actor == null) {
            return;
        }

        // neighboursCache is refilled each call and decides, below, which edges survive the move.
        tileManager.FindActorNeighbours(actor, ref neighboursCache);
        var hub = actor.Hub;
        // Walked from the end, so deleting an edge during the loop cannot shift entries that are
        // still to be visited.
        for (int i = hub.EdgesAll.Count - 1; i >= 0; i--) {
            var edge = hub.EdgesAll[i];
            // The far hub is read before an AntiForward edge is swapped for its reverse.
            var otherHub = edge.HubB;
            if(edge.EdgeType == Edge.Types.AntiForward) {
                edge = edge.Reverse;
            }

            switch(edge.EdgeType) {
                case Edge.Types.Virtual:
                case Edge.Types.Kill:
                    // Virtual edges are not to be managed
                    break;
                case Edge.Types.AntiForward:
                    Debug.LogError("Should not be possible to get AntiForward edge, as we reverse it before entering this switch statement");
                    break;

                case Edge.Types.Default:
                case Edge.Types.Forward: 
                case Edge.Types.Instant:                    
                    // Adjacency edges die when the other actor is no longer a neighbour; otherwise
                    // both directions are marked dirty.
                    if(!neighboursCache.Contains(otherHub.Actor)) {
                        DeleteEdge(edge);
                    } else {
                        edge.SetDirty();
                        edge.Reverse.SetDirty();
                    }
                    break;
                    
                case Edge.Types.MapMeta:
                case Edge.Types.Map:
                    // Map edges ignore adjacency and are always refreshed in both directions.
                    edge.SetDirty();
                    edge.Reverse.SetDirty();
                    break;

                default:
                    Debug.LogWarning("Unhandled edge type: " + edge.EdgeType);
                    break;
			}            
        }
    }

    void OnEdgeDestroyed(Edge edge) {
        if(edge.Instance != null) {
            instances.Remove(edge.Instance);
        }
		edges.Remove(edge);
		
		edge.Destroyed -= OnEdgeDestroyed;
    }

	public List<Edge> Edges {
		get {
			return edges;
		}
	}
    
	public bool EdgeExists(Node nodeA, Node nodeB) {
		return EdgeExists(nodeA.Hub, nodeB.Hub);
	}

    public bool EdgeExists(Hub hubA, Hub hubB) {
	    // Checks both hubs' lists, so an edge in either direction counts.
	    for (int i = 0; i < hubA.EdgesAll.Count; i++) {
			if(hubA.EdgesAll[i].HubB == hubB) {
				return true;
			}
		}
	    for (int i = 0; i < hubB.EdgesAll.Count; i++) {
			if(hubB.EdgesAll[i].HubB == hubA) {
				return true;
			}
		}
	    return false;
    }
    
    string PrintEdge(Edge e) {
        return string.Empty;
    }

    public object Serialize() {
        List<object> data = new List<object>();
        // Walks instances, not edges, so Virtual and Kill edges, which have no view, are not
        // saved.
        for (int i = 0; i < instances.Count; i++)
        {
            data.Add(SerializeEdge(instances[i].Edge));
        }

        return data;

    }

    /// <summary>
    /// Endpoints are stored by actor UID, and the kind as its enum name.
    /// </summary>
    object SerializeEdge(Edge edge) {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("nodeA", edge.HubA.Actor.Identity.UID);
        data.Add("nodeB", edge.HubB.Actor.Identity.UID);
        data.Add("baseValue", edge.BaseValue);
        data.Add("triplet", edge.triplet);
        data.Add("dotted", edge.dotted);
        data.Add("kind", edge.EdgeType.ToString());
        return data;
    }

    public void Deserialize(object data) {
        List<object> defs = (List<object>) data;
        for (int i = 0; i < defs.Count; i++)
        {
            DeserializeEdge(defs[i]);
        }    

    }

    void DeserializeEdge(object data) {
        Dictionary<string, object> def = (Dictionary<string, object>) data;

        var nodeA = Identity.FindItemByID<IActor>((string) def["nodeA"]);
        var nodeB = Identity.FindItemByID<IActor>((string) def["nodeB"]);
        // Entries without a kind load as Default. baseValue, triplet and dotted are optional and
        // keep the Edge's own values when absent.
        Edge.Types type = Edge.Types.Default;
        if(def.ContainsKey("kind")) {
            type = EnumUtils.Parse<Edge.Types>((string) def["kind"]);
        }

        Edge edge = new Edge(nodeA.Hub, nodeB.Hub, type);
        if(def.ContainsKey("baseValue")) {
            edge.BaseValue = (int) def["baseValue"];
        }
        if(def.ContainsKey("triplet")) {
            edge.triplet = (bool) def["triplet"];
        }
        if(def.ContainsKey("dotted")) {
            edge.dotted = (bool) def["dotted"];
        }
        // Goes straight to AddEdge(Edge), so the self-link, replacement, Sync and feedback rules
        // of the public AddEdge are not applied on load.
        AddEdge(edge);

    }
}

[System.Serializable]
public class BannedEdges {
    public string referenceName;
    public string levelID;
    public List<BannedEdge> edges;
}

[System.Serializable]
public class BannedEdge {
    public string nodeAID;
    public string nodeBID;

    /// <summary>
    /// Order-free match: for the pair x,y, both (y,x) and (x,y) return true. (x,x) also returns
    /// true, since each argument is only tested against the pair.
    /// </summary>
    public bool TestEdge(string nodeA, string nodeB) {
        if(nodeA == nodeAID || nodeA == nodeBID) {
            if(nodeB == nodeAID || nodeB == nodeBID) {
                return true;
            }
        }
        return false;
    }
}
