using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildLevels(Parts p)
		{
			Add<UserManager>(p.managers, "UserManager");
			Add<LevelManager>(p.managers, "LevelManager");
			Add<ProgressManager>(p.managers, "ProgressManager");
			Add<VersionManager>(p.managers, "VersionManager");
		}
	}
}
