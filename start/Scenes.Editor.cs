using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildEditor(Parts p)
		{
			Add<DrawManager>(p.managers, "DrawManager");
			Add<UndoManager>(p.managers, "UndoManager");
			Add<VerletManager>(p.managers, "VerletManager");
			Add<GhostManager>(p.managers, "GhostManager");
		}
	}
}
