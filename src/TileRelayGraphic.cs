/*
 * Draws the four sides of a relay tile from its hub's edges. Each side index 0–3 has a LineType, a
 * pooled prefab instance and a property store whose adapter collects the Instant edges that side's
 * graphic shows. Hub changes only set a dirty flag, and LateUpdate then rebuilds at most once per
 * frame. The rebuild runs UpdateEdges, which sorts edges by side, then ScoreEdges, which picks the
 * line shapes, then Redraw, which swaps prefabs for sides whose shape changed. The stores are
 * created once in Awake and never replaced, so their adapters are cleared and refilled in place on
 * every rebuild.
 */
using System;
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;

public class TileRelayGraphic : MonoBehaviour, ITileGraphic
{
	/// <summary>
	/// Shape drawn on one side. Nil draws nothing, because GetPrefab returns null for it. Nil is
	/// also the default value of both side arrays, so the first rebuild with a hub spawns a graphic
	/// on every side.
	/// </summary>
	public enum LineType
	{
		Nil,
		OutLong,
		InLong,
		OutCont,
		InCont,
		CornerL,
		CornerR,
		Notch,
		Terminus
	}

	public GameObject graphicInLong;
	public GameObject graphicOutLong;

	public GameObject graphicInCont;
	public GameObject graphicOutCont;

	public GameObject graphicCorner1;
	public GameObject graphicCorner2;

	public GameObject graphicNotch;

	public GameObject graphicTerminus;

	/// <summary>
	/// Shape per side for the current and the previous rebuild; Redraw compares the two so only
	/// sides whose shape changed are respawned.
	/// </summary>
	LineType[] data = new LineType[4];
	LineType[] dataPrev = new LineType[4];

	/// <summary>
	/// Sides, as ints from RingInstance.GetPosition, of Instant input and output edges. cacheIns
	/// and cacheOuts hold the sides of Default and Forward edges, which only count toward the
	/// special cases in ScoreEdges.
	/// </summary>
	List<int> cacheInsInstants = new List<int>(4);
	List<int> cacheOutsInstants = new List<int>(4);
	List<int> cacheIns = new List<int>(4);
	List<int> cacheOuts = new List<int>(4);
	GameObject[] instances = new GameObject[4];

	/// <summary>
	/// One store per side, handed to the RingGraphicEdge of that side's instance when it is
	/// attached and removed.
	/// </summary>
	PropertyStore<IEdgeGraphicProvider>[] edges = new PropertyStore<IEdgeGraphicProvider>[4];
	Hub hub;
	bool isDirty = false;

	private void Awake()
	{
		for (int i = 0; i < 4; i++)
		{
			edges[i] = new PropertyStore<IEdgeGraphicProvider>(new RingEdgeGraphicAdapter());
		}
	}

	public void OnAttach(Tile tile)
	{
		tile.Hub.Changed += OnHubChanged;
		hub = tile.Hub;
		isDirty = true;
	}

	public ITileBehaviour TileBehaviour => null;

	public void OnRemove(Tile tile)
	{
		tile.Hub.Changed -= OnHubChanged;
		// Clearing hub first makes UpdateEdges set every side to Nil and take its early Redraw
		// path, which releases all instances without touching the hub.
		hub = null;

		UpdateEdges();
	}

	public void OnClicked()
	{
		throw new NotImplementedException();
	}

	public void OnRub()
	{
		throw new NotImplementedException();
	}

	void OnHubChanged()
	{
		isDirty = true;
	}

	void LateUpdate()
	{
		// Many Changed events in one frame cost a single rebuild.
		if (isDirty)
		{
			UpdateEdges();
		}
	}

	void UpdateEdges()
	{
		isDirty = false;
		cacheInsInstants.Clear();
		cacheOutsInstants.Clear();
		cacheIns.Clear();
		cacheOuts.Clear();

		// Adapters are emptied in place so attached graphics keep the same store while its
		// contents are rebuilt.
		for (int i = 0; i < 4; i++)
		{
			((RingEdgeGraphicAdapter)edges[i].Value).Clear();
		}

		// Each side starts as Terminus, an open end, while a hub exists; ScoreEdges then
		// overwrites the sides that carry Instant edges.
		for (int i = 0; i < 4; i++)
		{
			dataPrev[i] = data[i];
			data[i] = hub == null? LineType.Nil : LineType.Terminus;
		}

		if (hub == null)
		{
			Redraw();
			return;
		}

		for (int i = 0; i < hub.EdgesInput.Count; i++)
		{
			Edge edge = hub.EdgesInput[i];

			if (edge.EdgeType == Edge.Types.Virtual)
			{
				continue;
			}

			// Input edges pass (HubB, HubA) and output edges (HubA, HubB) to GetPosition. The
			// resulting side indexes data, edges and instances, so it must lie in 0–3.
			var pos = RingInstance.GetPosition(edge.HubB, edge.HubA);
			switch (edge.EdgeType)
			{
				case Edge.Types.Default:
					cacheIns.Add((int)pos);
					break;
				case Edge.Types.Forward:
					cacheIns.Add((int)pos);
					break;
				// Only Instant edges are registered with the side's adapter and drawn as lines.
				case Edge.Types.Instant:
					cacheInsInstants.Add((int)pos);
					((RingEdgeGraphicAdapter)edges[((int)pos)].Value).Add(edge);
					break;
				default:
					Debug.LogErrorFormat("TileRelayGraphic: type {0} not mapped", edge.EdgeType);
					break;
			}

		}

		for (int i = 0; i < hub.EdgesOutput.Count; i++)
		{
			Edge edge = hub.EdgesOutput[i];

			if (edge.EdgeType == Edge.Types.Virtual)
			{
				continue;
			}

			var pos = RingInstance.GetPosition(edge.HubA, edge.HubB);
			switch (edge.EdgeType)
			{
				case Edge.Types.Default:
					cacheOuts.Add((int)pos);
					break;
				case Edge.Types.Forward:
					cacheOuts.Add((int)pos);
					break;
				case Edge.Types.Instant:
					cacheOutsInstants.Add((int)pos);
					((RingEdgeGraphicAdapter)edges[((int)pos)].Value).Add(edge);
					break;
				default:
					Debug.LogErrorFormat("TileRelayGraphic: type {0} not mapped", edge.EdgeType);
					break;
			}
		}

		ScoreEdges();
		Redraw();
	}

	/// <summary>
	/// Instant sides become InLong or OutLong. Exactly one Instant in and one out with nothing else
	/// becomes a straight or a corner. Three Instants with nothing else turn the free side into a
	/// Notch. Any side still Terminus then collects the adapters of all Instant sides.
	/// </summary>
	void ScoreEdges()
	{
		int countOtherCones = cacheIns.Count + cacheOuts.Count;
		int countInsInstants = cacheInsInstants.Count;
		int countOutsInstants = cacheOutsInstants.Count;
		int countInstants = countInsInstants + countOutsInstants;

		for (int i = 0; i < cacheInsInstants.Count; i++)
		{
			var pos = cacheInsInstants[i];
			data[pos] = LineType.InLong;
		}

		for (int i = 0; i < cacheOutsInstants.Count; i++)
		{
			var pos = cacheOutsInstants[i];
			data[pos] = LineType.OutLong;
		}

		if (countOtherCones == 0 && countInsInstants == 1 && countOutsInstants == 1)
		{
			var posIn = cacheInsInstants[0];
			var posOut = cacheOutsInstants[0];

			// Opposite sides differ by 2, e.g. in on 1 and out on 3: the line runs straight
			// through, so the open ends on 0 and 2 are dropped and both halves use the Cont
			// shapes.
			if (Mathf.Abs(posOut - posIn) == 2)
			{
				//cont is one-way and there are cons on both sides
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i] == LineType.Terminus)
					{
						data[i] = LineType.Nil;
					}
					
					if (data[i] == LineType.InLong)
					{
						data[i] = LineType.InCont;
					}
					
					if (data[i] == LineType.OutLong)
					{
						data[i] = LineType.OutCont;
					}
				}
			}
			else
			{
				// Adjacent sides get corner pieces on the two sides that have no edge. In 0, out
				// 1: left is true, so CornerL goes on 2 and CornerR on 3. In 1, out 0: left is
				// false, giving 2 and 3 as well. In 3, out 0 gives 1 and 2.
				bool left = (posIn + 1) % 4 == posOut;

				int indexL = 0;
				int indexR = 0;
				if (left)
				{
					indexL = (posIn + 2) % 4;
					indexR = (posIn + 3) % 4;
				}
				else
				{
					indexL = (posIn + 1) % 4;
					indexR = (posIn + 2) % 4;
				}

				data[indexL] = LineType.CornerL;
				data[indexR] = LineType.CornerR;
			}
		}

		// Three Instants leave any side they do not use as Terminus. Each such side becomes a
		// Notch whose adapter also gathers the adapters of its neighbours i+1 and i+3 mod 4.
		if (countOtherCones == 0 && countInstants == 3)
		{
			//Notch;

			for (int i = 0; i < data.Length; i++)
			{
				if (data[i] == LineType.Terminus)
				{
					data[i] = LineType.Notch;

					var indexL = (i + 1) % 4;
					var indexR = (i - 1 + 4) % 4;
					((RingEdgeGraphicAdapter)edges[i].Value).Add(edges[indexL].Value);
					((RingEdgeGraphicAdapter)edges[i].Value).Add(edges[indexR].Value);
				}
			}
		}

		//Add in-out pass-throughs
		for (int i = 0; i < data.Length; i++)
		{
			// Runs after the cases above, which leave no Terminus sides, so it only applies to
			// other mixes such as one Instant plus Default edges. A side listed twice in the
			// caches adds its adapter twice.
			if (data[i] == LineType.Terminus)
			{
				for (int j = 0; j < cacheInsInstants.Count; j++)
				{
					var index = cacheInsInstants[j];
					((RingEdgeGraphicAdapter) edges[i].Value).Add(edges[index].Value);
				}
				for (int j = 0; j < cacheOutsInstants.Count; j++)
				{
					var index = cacheOutsInstants[j];
					((RingEdgeGraphicAdapter) edges[i].Value).Add(edges[index].Value);
				}
			}
		}
	}

	/// <summary>
	/// Only sides whose shape differs from the previous rebuild are touched. The old instance is
	/// detached from the store and returned to the pool. Then the new prefab, if any, is spawned
	/// 0.2 below the hub's cell position, rotated to the side's bearing and parented to the hub's
	/// actor with its world pose kept.
	/// </summary>
	void Redraw()
	{
		for (int i = 0; i < data.Length; i++)
		{
			if (data[i] != dataPrev[i])
			{
				var ins = instances[i];
				RingGraphicEdge graphic;

				if (ins != null)
				{
					graphic = ins.GetComponent<RingGraphicEdge>();
					if (graphic != null)
					{
						graphic.OnRemove(edges[i]);
					}
					PoolManager.ReleaseObject(ins);
					instances[i] = null;
				}

				var type = data[i];
				var prefab = GetPrefab(type);

				if (prefab == null)
				{
					continue;
				}

				var index = i;
				var vector = CellEntity.TransformCellToWorldTile(hub.CellPosition) - new Vector3(0, 0.2f, 0);
				var rotation = RingInstance.GetRotation((RingInstance.Bearing) index);

				var p = PoolManager.SpawnObject(prefab, vector, rotation);
				p.transform.SetParent(hub.Actor.Instance.Transform, true);
				graphic = p.GetComponent<RingGraphicEdge>();
				
				if (graphic != null)
				{
					graphic.OnAttach(edges[i]);
				}

				instances[i] = p;
			}
		}
	}

	/// <summary>
	/// Nil maps to no prefab; any value not listed throws.
	/// </summary>
	GameObject GetPrefab(LineType lineType)
	{
		switch (lineType)
		{
			case LineType.OutLong:
				return graphicOutLong;
			case LineType.InLong:
				return graphicInLong;

			case LineType.OutCont:
				return graphicOutCont;
			case LineType.InCont:
				return graphicInCont;

			case LineType.CornerL:
				return graphicCorner1;
			case LineType.CornerR:
				return graphicCorner2;

			case LineType.Notch:
				return graphicNotch;
			case LineType.Terminus:
				return graphicTerminus;
			case LineType.Nil:
				return null;
			default:
				throw new ArgumentOutOfRangeException("lineType", lineType, "No item mapped");
		}
	}
}
