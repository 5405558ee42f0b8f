/*
 * Ties a pooled edge view to one Edge, pinning its physics segment between the two node endpoints
 * and choosing a line style from the edge type. For Instant edges, Update recomputes the style
 * each frame from the metronome tick of the last mark. When the edge is destroyed, the view
 * unhooks its handlers, deactivates the segment and goes back to the pool.
 */
using UnityEngine;
using MonsterLove.Data;

public class EdgeInstance : MonoBehaviour {
    Edge edge;
    VerletEdge verletEdge;
    EdgeManager manager;
    DrawManager drawManager;
    
    /// <summary>
    /// Tick of the latest mark, or -1 when there is none; Update times the highlight only when this
    /// is zero or more.
    /// </summary>
    float lastMarkTime = -1;
    
    public PropertyStore<LineStyle> lineStyle = new PropertyStore<LineStyle>(LineStyle.Default);

    public void Init(Edge e) 	{        
        edge = e;
		edge.Instance = this;
		edge.Destroyed += HandleEdgeDestroyed;
        
		if(edge.EdgeType == Edge.Types.Instant) {
			edge.EdgeMarked += OnEdgeMarked;
		}
        
		verletEdge = GetComponent<VerletEdge>();
        if (e.IsNodeEdge)
        {
            var na = (edge.HubA.Actor.GetActorAs<Node>().Instance as NodeInstance);
            var nb = (edge.HubB.Actor.GetActorAs<Node>().Instance as NodeInstance);
            verletEdge.Init(na.VerletPoint,nb.VerletPoint);
        }        
		switch(edge.EdgeType) {
			case Edge.Types.Forward:
			case Edge.Types.AntiForward:
				lineStyle.Value = LineStyle.Directional;
				break;
			case Edge.Types.Instant:
				lineStyle.Value = LineStyle.Instant;
				break;
			case Edge.Types.Default:
			default:
				lineStyle.Value = LineStyle.Default;
				break;
		}
	}


    void Update()
    {
        if(edge != null && edge.EdgeType == Edge.Types.Instant) {
			LineStyle shouldBe = LineStyle.Instant;
            if(Metronome.Playing) {
                // Directional for 960 ticks after a mark, then Default. With a mark at 1000 and
                // RealTick 1500, 960-500=460 gives Directional; at 1960 or later the clamp gives 0
                // and Default.
                if(lastMarkTime >= 0) {
					const float time = 960;
					shouldBe = Mathf.Max(time-(Metronome.CurrentTick.RealTick - lastMarkTime), 0)/time > 0?LineStyle.Directional:LineStyle.Default;
				}
			} else {
				// Stopping playback forgets the mark, so the Instant style shows until a new mark
				// arrives after play resumes.
				lastMarkTime = -1;
			}
            
			if(lineStyle.Value != shouldBe) {
				lineStyle.Value = shouldBe;
			}
		}
	}

    void OnEdgeMarked() {
		// The clamp keeps a negative tick from matching the -1 sentinel.
		lastMarkTime = Mathf.Max(Metronome.CurrentTick.RealTick, 0);
	}

    void HandleEdgeDestroyed(Edge edge) {
        Reset();
    }

    void Reset() {
        name = "Edge: Unassigned";
        edge.Destroyed -= HandleEdgeDestroyed;
		edge.EdgeMarked -= OnEdgeMarked;
        edge = null;
        lastMarkTime = -1;
        verletEdge.Deactivate();
        PoolManager.ReleaseObject(gameObject);
    }
    
    public Edge Edge {
        get {
            return edge;
        }
    }

    public VerletEdge VerletEdge
    {
        get
        {
            return verletEdge;
        }
    }

    public LineStyle LineStyle {
        get {
            return lineStyle.Value;
        }
    }
    
    public EdgeManager Manager {
        set {
            manager = value;
        }
    }
    
    public Vector3 PositionA {
        get {
			return Edge.HubA.Actor.Instance.GetEdgeAnchorPos(Edge);
        }
    }
    
    public Vector3 PositionB {
        get {
            // Uses the reversed edge, so the B-side actor resolves the anchor from its own end.
            return Edge.HubB.Actor.Instance.GetEdgeAnchorPos(Edge.Reverse);
        }
    }
    
    public bool Locked {
        get {
            if(drawManager == null) {
                drawManager = Main.GetManager<DrawManager>();
            }
            // DrawManager is looked up once and cached; the result is true only while the edge is
            // flagged locked and is also being drawn.
            return Edge.Locked && drawManager.IsDrawing(Edge);
        }
    }
}
