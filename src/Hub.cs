/*
 * Keeps a graph node's edges and its timed playing flag. AddEdge, RemoveEdge and any edge's
 * Changed event rebuild the input, output, dependency and kill lists from the master edge list,
 * then raise Changed. Walk runs once per tick and turns playing off a fixed number of ticks after
 * SetPlayingTrue. CacheEdges turns the cacheable input and output edges into records keyed by the
 * other hub's cell position.
 */
using System;
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// A hub is a node of the reactive graph that tracks its edges and playing state
/// </summary>
public class Hub
{
	#region Static Property
	/// <summary>
	/// Shared by every hub. Each constructor takes the current value and then increments it, so the
	/// first hub gets 0 and the next gets 1.
	/// </summary>
	private static uint indexCount;
	#endregion



	#region Property Publics
	public uint index;
	public bool isLoopMember;
	#endregion



	#region Property Privates
	private IHubOwner owner;
	/// <summary>
	/// Set by SetPlayingTrue and read by Walk to decide when playing ends.
	/// </summary>
	private int playingStartTick;
	#endregion



	#region Events
	public event Action Changed;
	public event Action Destroyed;
	#endregion



	#region Properties Public
	public TickedProperty<bool> playing = new TickedProperty<bool>(false);
	public PropertyStore<bool> allEdgesOutInstant = new PropertyStore<bool>(false);

	public List<Edge> EdgesAll => edgesAll;
	public List<Edge> EdgesInput => edgesInput;
	public List<Edge> EdgesOutput => edgesOutput;

	public List<Edge> DependenciesIn => dependenciesIn;
	public List<Edge> DependenciesOut => dependenciesOut;

	public List<Edge> KillIn => killIn;
	public List<Edge> KillOut => killOut;

	public IActor Actor => owner as IActor;

	public INodeBehaviour Behaviour { get; set; }

	public Transform Transform { get { return Actor.Instance.Transform;} }
	public Vector3 WorldPosition => Actor.Instance.Transform.position;
	public Vector3 CellPosition => Actor.Cell.position;

	public int Length => 960;
	public bool Visited { get; set; }

	public Kind Kind => owner.Kind;
	#endregion



	#region Property Privates
	private List<Edge> edgesAll = new List<Edge>(6);
	private List<Edge> edgesInput = new List<Edge>(6);
	private List<Edge> edgesOutput = new List<Edge>(6);

	private List<Edge> dependenciesIn = new List<Edge>();
	private List<Edge> dependenciesOut = new List<Edge>();

	private List<Edge> killIn = new List<Edge>();
	private List<Edge> killOut = new List<Edge>();

	/// <summary>
	/// Playing duration in ticks used by Walk. A hub started at tick 100 stops on the first Walk
	/// whose tickTime is 1060 or more.
	/// </summary>
	private int length = 960;
	#endregion



	#region Logic Life Cycle Controls
	public Hub(IHubOwner owner)
	{
		this.owner = owner;

		owner.HubOwnerDestroyed += OnHubOwnerDestroyed;
		index = indexCount++;
	}
	#endregion



	#region Publics
	public void AddEdge(Edge edge)
	{
		// The duplicate check stops a second Changed subscription for the same edge. The lists are
		// rebuilt either way.
		if (!edgesAll.Contains(edge))
		{
			edgesAll.Add(edge);
			edge.Changed += OnEdgeChanged;
		}

		RefreshEdges();
	}

	public void RemoveEdge(Edge edge)
	{
		edgesAll.Remove(edge);
		edge.Changed -= OnEdgeChanged;

		RefreshEdges();
	}

	public Edge FindEdge(Hub otherHub)
	{
		for (int i = 0; i < edgesAll.Count; i++)
		{
			// Only HubB is compared, so this finds a stored edge whose far end is otherHub. It
			// returns the first match, or null.
			if (edgesAll[i].HubB == otherHub)
			{
				return edgesAll[i];
			}
		}

		return null;
	}

	public void Clear()
	{
		edgesAll.Clear();
		edgesInput.Clear();
		edgesOutput.Clear();

		dependenciesIn.Clear();
		dependenciesOut.Clear();

		Changed.Dispatch();
	}

	public void Walk(Tick tick)
	{
		// The end is checked before Update, so a hub can turn off on the same Walk that reaches
		// the deadline.
		if (playing.Value && playingStartTick + length <= tick.tickTime)
		{
			playing.SetValue(false, tick);
		}

		playing.Update(tick);
	}

	public void Reset(GraphData graphData)
	{
		playing.Reset(false);
	}

	public void SetPlayingTrue(Tick tick)
	{
		playingStartTick = tick.tickTime;
		playing.SetValue(true, tick);
	}

	public bool MurderTest()
	{
		// Short-circuit order matters: Actor and the island are only dereferenced for Node or Tile
		// owners.
		return (owner.Kind == (Kind) Genus.Node || owner.Kind == (Kind) Genus.Tile) && Actor.Island.killBus.Hub.Behaviour.Marked;
	}

	public void CacheEdges(List<HubEdgeCacheData> results)
	{
		results.Clear();

		for (var i = 0; i < edgesInput.Count; i++)
		{
			var edge = edgesInput[i];
			if (!IsEdgeCacheable(edge.EdgeType))
			{
				continue;
			}

			// Input records take the position of the edge's HubA, and output records take the
			// position of HubB.
			var edgeData = new HubEdgeCacheData
			{
				cellPos = edge.HubA.CellPosition,
				input = true,
				edgeType = edge.EdgeType
			};

			results.Add(edgeData);
		}

		for (var i = 0; i < edgesOutput.Count; i++)
		{
			var edge = edgesOutput[i];
			if (!IsEdgeCacheable(edge.EdgeType))
			{
				continue;
			}

			var edgeData = new HubEdgeCacheData
			{
				cellPos = edge.HubB.CellPosition,
				input = false,
				edgeType = edge.EdgeType
			};

			results.Add(edgeData);
		}
	}

	public static bool IsEdgeCacheable(Edge.Types edgeType)
	{
		switch (edgeType)
		{
			// cacheable edge types
			case Edge.Types.Default:
			case Edge.Types.Forward:
			case Edge.Types.Instant:
			case Edge.Types.Kill:
				return true;

			// non-cacheable edge type
			case Edge.Types.AntiForward:
			case Edge.Types.MapMeta:
			case Edge.Types.Map:
			case Edge.Types.Virtual:
				return false;
		}

		// An enum value matched by no case is logged and treated as not cacheable.
		Debug.LogError($"Now mapping found for edge Kind {edgeType}");

		return false;
	}
	#endregion



	#region Privates
	private void OnHubOwnerDestroyed(IHubOwner owner)
	{
		Destroyed.Dispatch();
	}

	private void OnEdgeChanged(Edge edge)
	{
		RefreshEdges();
	}

	private void RefreshEdges()
	{
		// All derived lists are rebuilt from scratch, so they always reflect edgesAll after any
		// edge change.
		edgesInput.Clear();
		edgesOutput.Clear();

		dependenciesIn.Clear();
		dependenciesOut.Clear();

		killIn.Clear();
		killOut.Clear();

		for (var i = 0; i < edgesAll.Count; i++)
		{
			var edge = edgesAll[i];
			switch (edge.EdgeType)
			{
				// A Default edge counts in both directions. Its Reverse is added as an input.
				case Edge.Types.Default:
					edgesInput.Add(edge.Reverse);
					edgesOutput.Add(edge);
					break;

				// An AntiForward edge only says something points here. Its reverse gives the real
				// type that decides the lists.
				case Edge.Types.AntiForward:
					var reverse = edge.Reverse;
					switch (reverse.EdgeType)
					{
						case Edge.Types.Forward:
							edgesInput.Add(reverse);
							break;

						case Edge.Types.Instant:
						case Edge.Types.Virtual:
						case Edge.Types.Map:
						case Edge.Types.MapMeta:
							dependenciesIn.Add(reverse);
							edgesInput.Add(reverse);
							break;

						case Edge.Types.Kill:
							// Incoming kill edges go to dependenciesIn and killIn but not to
							// edgesInput.
							dependenciesIn.Add(reverse);
							killIn.Add(reverse);
							break;
					}
					break;

				case Edge.Types.Forward:
					edgesOutput.Add(edge);
					break;

				case Edge.Types.Instant:
				case Edge.Types.Virtual:
				case Edge.Types.Map:
				case Edge.Types.MapMeta:
					dependenciesOut.Add(edge);
					edgesOutput.Add(edge);
					break;

				// Outgoing kill edges are kept out of edgesOutput, so the count below ignores
				// them.
				case Edge.Types.Kill:
					dependenciesOut.Add(edge);
					killOut.Add(edge);
					break;

				default:
					Debug.LogError($"Now mapping found for edge Kind {edge.EdgeType}");
					break;
			}
		}

		var numForwards = 0;
		var numInstants = 0;
		for (int i = 0; i < edgesOutput.Count; i++)
		{
			switch (edgesOutput[i].EdgeType)
			{
				case Edge.Types.Default:
				case Edge.Types.Forward:
					numForwards++;
					break;
				case Edge.Types.Instant:
					numInstants++;
					break;
			}
		}

		// Two Instant outputs and no Default or Forward give true. One Forward plus any Instants
		// gives false, and no outputs gives false.
		allEdgesOutInstant.Value = numForwards == 0 && numInstants > 0;
		Changed.Dispatch();
		
	}
	#endregion
}
