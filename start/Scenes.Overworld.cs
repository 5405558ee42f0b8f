using UnityEngine;
using Views.IAP;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildOverworld(Parts p)
		{
			Add<CameraManager>(p.managers, "CameraManager");
			Add<OverworldController>(p.managers, "OverworldController");
			Add<OverworldPModel>(p.managers, "OverworldPModel");
			Add<AppStoreUpsellPModel>(p.managers, "AppStoreUpsellPModel");
		}
	}
}
