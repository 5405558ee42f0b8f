/*
 * Runs the board's signal graphs in time with the metronome. While stopped it regroups all hubs
 * into connected graphs every frame. A start call or a queued sync message starts a walk, and each
 * metronome tick is then cut into sub-steps at the earliest predicted graph event: hubs are reset,
 * the kill and sync buses advance, and graphs walk and evaluate, in that order. Node triggers,
 * shorts and kill or idle stops become pooled events that are dispatched once the tick passes
 * their time minus the look-ahead. Edge, node or tile changes stop a running walk, and each frame
 * the level is completed once every Out tile is activated.
 */
using System;
using System.Collections.Generic;
using MonsterLove.Collections;
using UnityEngine;

public class GraphManager : MonoBehaviour
{
	/// <summary>
	/// Initialised with an empty delegate so raising the event never finds it null.
	/// </summary>
	public event Action<Node> NodePlayed = delegate { };
	public event Action<GraphScoreData> Started = delegate { };
	public event Action<Edge> ShortCircuit = delegate { }; //When a short circuit occurs at any point in the board
	public event Action Stopped = delegate { };
	public event Action Validated;
	//Used by all graphs
	AudioManager audioManager;
	Metronome metronome;
	PulseManger pulseManger;
	FxManager fxManager;
	IslandManager islandManager;
	TileManager tileManager;
	NodeManager nodeManager;
	EdgeManager edgeManager;
	TrackManager trackManager;
	NodeSplosionFx nodeSplosionFx;
	LevelManager levelManager;

	//walking graphs
	HashSet<Hub> knownHubs = new HashSet<Hub>();
	/// <summary>
	/// Live graphs for the current collection; graphs handed back are cleared and kept in graphPool
	/// for reuse by GetGraph.
	/// </summary>
	List<Graph> graphs = new List<Graph>();
	List<Graph> graphPool = new List<Graph>();
	
	//Launching many pulses in quick succession will produce second delayed sounds
	//To handle this we proccess two metronom ticks ahead and schedule them to play later
	AudioEventList evtList;
	ObjectPool<GraphEvent> evtPool;
	/// <summary>
	/// Tick time of the last sub-step in which any graph triggered; once more than 960 ticks pass
	/// without one, a stop is scheduled.
	/// </summary>
	int lastEventTime;
	/// <summary>
	/// Incremented before each graph is handed out, so after the reset to 0 on preload the first
	/// graph gets id 1.
	/// </summary>
	int graphIncrement = -1;
	
	public bool Playing => metronome.playing;

	MessageBusSync busSync = new MessageBusSync();
	public MessageBus<string> BusSync => busSync;

	MessageBus<int> busKill = new MessageBus<int>();
	public MessageBus<int> BusKill => busKill;

	void Start()
	{
		audioManager = Main.GetManager<AudioManager>();
		pulseManger = Main.GetManager<PulseManger>();
		fxManager = Main.GetManager<FxManager>();
		levelManager = Main.GetManager<LevelManager>();
		trackManager = Main.GetManager<TrackManager>();
		islandManager = Main.GetManager<IslandManager>();
		tileManager = Main.GetManager<TileManager>();
		nodeManager = Main.GetManager<NodeManager>();
		edgeManager = Main.GetManager<EdgeManager>();
		nodeSplosionFx = nodeManager.GetComponent<NodeSplosionFx>();
		metronome = Main.GetManager<Metronome>();
		metronome.Ticked += HandleMetronomeTick;
		evtList = new AudioEventList();
		evtPool = new ObjectPool<GraphEvent>(() => new GraphEvent(), 10);

		// The buses get their behaviour and mask here, before any graph collection reaches their
		// hubs.
		busKill.Hub.Behaviour = new KillBusBehaviour(busKill);
		busSync.Mask = new MessageBusMask<string, TileSyncBehaviour>(busSync);
	}

	void Update()
	{
		if (levelManager.CurrentLevel == null) return;
		// activated stays true only while every Out tile seen so far is activated; hasOuts keeps a
		// level with no Out tiles from completing. Example: first Out active, second not, so
		// activated turns false and the loop breaks.
		bool activated = true;
		bool hasOuts = false;
		for (int i = 0; i < tileManager.Tiles.Count; i++)
		{
			Tile tile = tileManager.Tiles[i];
			if (tile.TileType == Tile.Types.Out)
			{
				hasOuts = true;
				TileOutBehaviour behaviour = tile.Behaviour as TileOutBehaviour;
				activated = activated && behaviour.activated.Value;
				if (!activated) break;
			}
		}

		if (!levelManager.CurrentLevel.Solved && activated && hasOuts)
		{
			levelManager.CompleteLevel(true);
			audioManager.PlaySuccess();
		}
		
		//update graphs
		if (!Playing) CollectGraphs(ref graphs);
		// While stopped, graphs are rebuilt each frame so edits show up; every hub still gets
		// UpdateTick each frame, playing or not.
		for (int i = 0; i < graphs.Count; i++)
		{
			Graph graph = graphs[i];
			for (int j = 0; j < graph.hubs.Count; j++)
			{
				Hub hub = graph.hubs[j];
				hub.Behaviour.UpdateTick(Metronome.CurrentTick);
			}
		}
		// If sync mode and not waking and queue has triggers
		if (!Playing && busSync.QueuedCount > 0)
		{
			// A sync message queued while stopped starts a walk on the next frame.
			StartWalk();
		}
	}
	
	void Invalidate()
	{
		// A structural change during play stops the walk and kills all sound.
		if (Playing) StopWalk();
	}
	
	void ScoreGraph()
	{
		nodeManager.ResetLoopMembers();
		Validated.Dispatch();
	}

	void OnLevelPreload()
	{
		// Graphs are returned to the pool and ids reset before the new level's elements exist.
		StopWalk();
		nodeManager.NodeChanged -= HandleNodeChangedWhileStopped;
		graphIncrement = 0;
		ReturnAllGraphs();
		RemoveInvalidHanlders();
	}

	void OnLevelLoad()
	{
		// Removing before adding keeps a single subscription if a load happens twice.
		nodeManager.NodeChanged -= HandleNodeChangedWhileStopped;
		nodeManager.NodeChanged += HandleNodeChangedWhileStopped;
		AddInvalidHanlders();
	}
	
	void AddInvalidHanlders()
	{
		edgeManager.EdgeCreated += HandleEdgeCreated;
		edgeManager.EdgeDeleted += HandleEdgeDeleted;
		nodeManager.NodeCreated += HandleNodeCreated;
		nodeManager.NodeDeleted += HandleNodeDeleted;
		nodeManager.NodeTypeChanged += HandleNodeTypeChanged;
		tileManager.TileCreated += HandleTileCreated;
		tileManager.TileDeleted += HandleTileDeleted;
		Debug.LogWarning("Changing tile type will not invalidate the graph");
	}

	void RemoveInvalidHanlders()
	{
		edgeManager.EdgeCreated -= HandleEdgeCreated;
		edgeManager.EdgeDeleted -= HandleEdgeDeleted;
		nodeManager.NodeCreated -= HandleNodeCreated;
		nodeManager.NodeDeleted -= HandleNodeDeleted;
		nodeManager.NodeTypeChanged -= HandleNodeTypeChanged;
	}
	
	/// <summary>
	/// Graph handlers are attached only when a walk starts and removed on stop or when a graph is
	/// destroyed.
	/// </summary>
	void AddGraphHandlers(Graph graph)
	{
		graph.NodeTriggered += HandleNodeTriggered;
		graph.PulseCreated += HandlePulseCreated;
		graph.EdgeShorted += HandleEdgeShorted;
		graph.PulseBlocked += HandlePulseBlocked;
		graph.Destroyed += HandleGraphDestroyed;
	}

	void RemoveGraphHandlers(Graph graph)
	{
		graph.NodeTriggered -= HandleNodeTriggered;
		graph.PulseCreated -= HandlePulseCreated;
		graph.EdgeShorted -= HandleEdgeShorted;
		graph.PulseBlocked -= HandlePulseBlocked;
	}
	
	public void SelectNode(Node node)
	{
		// Nodes can only be previewed while stopped.
		if (metronome.playing) return;
		if (node != null)
		{
			audioManager.PlaySound(node);
			NodePlayed.Dispatch(node);
		}
	}
	
	public void StartWalk()
	{
		// Acts as a toggle: a second call stops the walk without stopping sounds already playing.
		if (metronome.playing)
		{
			StopWalk(false);
			return;
		}
		CollectGraphs(ref graphs);
		lastEventTime = 0;
		for (int i = 0; i < graphs.Count; i++)
		{
			Graph graph = graphs[i];
			AddGraphHandlers(graph);
		}
		
		metronome.Play();
		// The current tick is processed at once so the first events are not delayed until the next
		// tick.
		HandleMetronomeTick(metronome.currentTick);

		for (int i = 0; i < graphs.Count; i++)
		{
			Graph graph = graphs[i];
			// Started is raised once, with the score data of the first graph still playing after
			// that tick.
			if (graph.IsPlaying)
			{
				Started.Invoke(graph.ScoreData);
				return;
			}
		}
	}

	void CollectGraphs(ref List<Graph> graphs)
	{
		// Bus hubs are visited first, then node hubs, then tile hub owners; each hub not yet seen
		// starts a new graph.
		if (graphs == null) graphs = new List<Graph>();
		ReturnAllGraphs();
		knownHubs.Clear();

		CollectGraphElement(busSync.Hub);
		CollectGraphElement(busKill.Hub);
		
		for (int i = 0; i < nodeManager.Nodes.Count; i++)
		{
			CollectGraphElement(nodeManager.Nodes[i].Hub);
		}
		
		for (int i = 0; i < tileManager.TilesHubOwner.Count; i++)
		{
			CollectGraphElement(tileManager.TilesHubOwner[i].Hub);
		}
	}

	void CollectGraphElement(Hub hub, Graph graph = null)
	{
		// knownHubs stops the depth-first walk from revisiting a hub, which also ends cycles.
		// Example: A-B-C linked and D alone give two graphs.
		if (knownHubs.Contains(hub)) return;
		knownHubs.Add(hub);
		if (graph == null)
		{
			graph = GetGraph();
		}
		graph.AddHub(hub);
		for (int e = 0; e < hub.EdgesAll.Count; e++)
		{
			// Neighbours are reached through HubB of each edge in EdgesAll and join the same
			// graph.
			CollectGraphElement(hub.EdgesAll[e].HubB, graph);
		}
	}

	Graph GetGraph()
	{
		Graph graph = null;
		graphIncrement++;
		// The last pooled graph is reused with a new id; otherwise a fresh one is built.
		if (graphPool.Count > 0)
		{
			int idx = graphPool.Count - 1;
			graph = graphPool[idx];
			graphPool.RemoveAt(idx);
			graph.Init(graphIncrement);
		}
		else
		{
			graph = new Graph(graphIncrement);
		}
		graphs.Add(graph);
		return graph;
	}

	void ReturnAllGraphs()
	{
		// Runs backwards because ReturnGraph removes from graphs.
		for (int i = graphs.Count - 1; i >= 0; i--)
		{
			Graph graph = graphs[i];
			ReturnGraph(graph);
		}
	}

	void ReturnGraph(Graph graph)
	{
		graphs.Remove(graph);
		graph.ClearGraph();
		graphPool.Add(graph);
	}

	void StartGraphsWalk(Tick tick)
	{
		//base data that all graphs share
		for (int i = 0; i < graphs.Count; i++)
		{
			Graph graph = graphs[i];
			// Only graphs not already walking start, so a sync message does not restart running
			// graphs.
			if (!graph.IsPlaying)
			{
				GraphScoreData scoreData = graph.ScoreData;
				scoreData.excludedNodes = nodeManager.FindExcludedLoopMembers(graph);
				// hasAllNodes holds when the graph's hub count reaches its AggregateCount.
				scoreData.hasAllNodes = graph.hubs.Count >= graph.AggregateCount();
				if (Main.DebugGraph) Debug.LogFormat("{0}_START WALK islandID {1} ", tick.tickTime, graph.GraphID);
				GraphData data = GraphData.Create(tick, true);
				graph.StartWalk(data);
			}
		}
	}
	
	void PrintExcludedNodes(GraphScoreData score)
	{
		string msg = "Excluded nodes: ";

		for (int i = 0; i < score.excludedNodes.Count; i++)
		{
			msg += ", " + score.excludedNodes[i].uid;
		}

		Debug.Log(msg);
	}
	
	void HandleMetronomeTick(Tick t)
	{
		bool trigger = false;
		// Sub-steps start at the previous tick time. Example: tickTime 1920 with deltaTicks 960
		// starts at 960; a graph predicting an event at 1440 gives steps 960 to 1440 and 1440 to
		// 1920.
		Tick nextTick = t;
		nextTick.tickTime = t.tickTime - t.deltaTicks;
		nextTick.deltaTicks = 0; //how far ahead we are processing un-moving from the time tick
		
		//take small steps up to the real delta time
		do
		{
			//find next event so we can jump to it
			int stepTime = t.tickTime;
			for (int i = 0; i < graphs.Count; i++)
			{
				Graph graph = graphs[i];
				if (graph.IsPlaying)
				{
					// With no graph playing the step jumps straight to t.tickTime; do-while still
					// runs one step even with zero delta.
					stepTime = Mathf.Min(stepTime, graph.PredictNextEvent(nextTick.tickTime, t.tickTime));
				}
			}
			nextTick.deltaTicks = stepTime - nextTick.tickTime;
			nextTick.tickTime = stepTime;
			
			if (Main.DebugGraph) Debug.LogFormat("{0}_SET STEP TIME    step delta {1} nextevt {2} t.tickTime {3} t.deltatime {4}", nextTick.tickTime, nextTick.deltaTicks, stepTime, t.tickTime, t.deltaTicks);

			//new tick so reset all hubs
			for (int i = 0; i < graphs.Count; i++)
			{
				// Visited flags are cleared each sub-step so each hub can be walked again in the
				// new step.
				for (int h = 0; h < graphs[i].hubs.Count; h++)
				{
					graphs[i].hubs[h].Visited = false;
				}
			}

			// Solve before start 
			bool doKillReset = busKill.Advance(nextTick.tickTime, 960);
			// The kill bus is advanced before the sync bus; a sync arriving in this step starts
			// idle graphs before they are walked.
			if (busSync.Advance(nextTick.tickTime, 960))
			{
				StartGraphsWalk(nextTick);
			}
			
			if (doKillReset)
			{
				GraphEvent evt = evtPool.GetItem();
				// The kill stop is queued at the target tick so it fires with the audio queue
				// rather than mid-tick.
				evt.ResetWithItem(false, t.tickTime, StopWalk);
				evtList.Write(evt);
			}
			
			for (int i = 0; i < graphs.Count; i++)
			{
				if (Main.DebugGraph) Debug.LogFormat("{0}_WALK GRAPH  islandID {1} deltaTicks {2} target tick {3} target delta {4}", nextTick.tickTime, graphs[i].GraphID, nextTick.deltaTicks, t.tickTime, t.deltaTicks);
				GraphData data = GraphData.Create(nextTick, true);
				// WalkGraph is called first so every graph walks even after trigger is already
				// true.
				trigger = graphs[i].WalkGraph(data) || trigger;
			}
			
			if (trigger)
			{
				lastEventTime = nextTick.tickTime;
			}
			
			for (int i = 0; i < graphs.Count; i++)
			{
				graphs[i].EvaluateWalk(nextTick);
			}
			
		} while (nextTick.tickTime < t.tickTime);

		// Example: lastEventTime 960 and tickTime 1921 gives 1920 < 1921, so a stop is queued.
		if (lastEventTime + 960 < t.tickTime)
		{
			GraphEvent evt = evtPool.GetItem();
			evt.ResetWithItem(false, t.tickTime, StopWalk);
			evtList.Write(evt);
		}

		audioManager.TransferReadyEvents(t.tickTime - t.ahead, t.ahead);
		// Events ready by tickTime minus ahead are dispatched and returned to the pool.
		while (evtList.HasNext(t.tickTime - t.ahead))
		{
			IAudioEvent evt = evtList.Dequeue(t.tickTime - t.ahead);
			evt.Dispatch();
			evtPool.ReleaseItem(evt);
		}
	}

	void HandleNodeTriggered(Node node, int tick)
	{
		if (Main.DebugGraph) Debug.LogFormat("{0}_NODE TRIGGER   island {1} {2}", tick, node.IslandID.Value, node.instance.name);
		// The sound is scheduled at the trigger tick now; the NodePlayed broadcast waits in
		// evtList until the tick catches up.
		audioManager.PlaySound(node, tick);

		// Any tick that is not a multiple of 960 is logged as an error but still queued.
		if (tick % 960 > 0)
		{
			Debug.LogError("Triggered out of time note tick: " + tick);
		}
		GraphEvent evt = evtPool.GetItem();
		evt.ResetWithItem(node, tick, BroadcastNodeTriggered);
		evtList.Write(evt);
	}

	void HandleNodeChangedWhileStopped(Node node)
	{
		if (metronome.playing) return;
		audioManager.PlaySound(node);
	}

	void HandleEdgeShorted(Edge edge, int tick)
	{
		GraphEvent evt = evtPool.GetItem();
		evt.ResetWithItem(edge, tick, BroadcastShortCircuit);
		evtList.Write(evt);
	}

	void HandlePulseBlocked(Pulse pulse, int tick)
	{
		GraphEvent evt = evtPool.GetItem();
		evt.ResetWithItem(pulse, tick, BroadcastPulseBlocked);
		evtList.Write(evt);
	}

	void HandleGraphDestroyed(Graph graph)
	{
		RemoveGraphHandlers(graph);
	}

	void HandleEdgeCreated(Edge edge)
	{
		Invalidate();
	}
	
	void HandleEdgeDeleted()
	{
		Invalidate();
	}
	
	void HandleNodeCreated(Node node)
	{
		Invalidate();
	}
	
	void HandleNodeDeleted()
	{
		Invalidate();
	}
	
	void HandleNodeTypeChanged(Node node)
	{
		Invalidate();
	}
	void HandleTileCreated(Tile tile)
	{
		Invalidate();
	}
	
	void HandleTileDeleted(Tile tile)
	{
		Invalidate();
	}
	
	void BroadcastNodeTriggered(Node node)
	{
		NodePlayed.Dispatch(node);
	}
	
	void BroadcastShortCircuit(Edge edge)
	{
		fxManager.PlayShortCircuit(edge.ShortCircuitPos);
		audioManager.PlayError();
		ShortCircuit?.Invoke(edge);
	}
	
	void BroadcastPulseBlocked(Pulse pulse)
	{
	}

	public void StopWalk()
	{
		StopWalk(true);
	}
	
	void StopWalk(bool killAll)
	{
		// Playing state is read before Stop so Stopped is raised only if a walk was running.
		bool p = metronome.playing;
		Tick now = metronome.currentTick;
		metronome.Stop();
		pulseManger.DeleteAllPulses();
		audioManager.StopNotes();
		// Clearing the buses keeps queued sync messages from restarting the walk on the next
		// Update.
		busSync.Clear();
		busKill.Clear();
		GraphData data = GraphData.Create(now, true);
		for (int i = 0; i < graphs.Count; i++)
		{
			RemoveGraphHandlers(graphs[i]);
			graphs[i].StopWalk(data);
		}

		// Pending events are dropped without dispatch and returned to the pool.
		while (evtList.HasNext())
		{
			IAudioEvent evt = evtList.Dequeue();
			evtPool.ReleaseItem(evt);
		}

		if (p) Stopped.Dispatch();
		
		if (killAll) audioManager.StopSound();
	}

	public void SendSyncMesssage(string triggerID)
	{
		// While stopped the message is stamped at tick 0.
		int tick = Playing ? metronome.currentTick.tickTime : 0;
		busSync.AddMessage(triggerID, tick);
	}
	
	void HandlePulseCreated(Pulse pulse)
	{
		pulseManger.AddPulse(pulse);
	}
}
