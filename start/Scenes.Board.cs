using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildBoard(Parts p)
		{
			Add<Metronome>(p.managers, "Metronome");
			Add<GraphManager>(p.managers, "GraphManager");
			Add<IslandManager>(p.managers, "IslandManager");
			Add<NodeManager>(p.managers, "NodeManager");
			Add<EdgeManager>(p.managers, "EdgeManager");
			Add<TileManager>(p.managers, "TileManager");
			Add<PulseManger>(p.managers, "PulseManger");
		}
	}
}
