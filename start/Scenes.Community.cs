using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildCommunity(Parts p)
		{
			Add<SteamGalleryManager>(p.managers, "SteamGalleryManager");
			Add<GalleryPModel>(p.managers, "GalleryPModel");
			Add<BrowsePModel>(p.managers, "BrowsePModel");
			Add<UploadFormPModel>(p.managers, "UploadFormPModel");
			Add<ShareToPModel>(p.managers, "ShareToPModel");
			Add<DemoCommunityPModel>(p.managers, "DemoCommunityPModel");
			Add<EditController>(p.managers, "EditController");
		}
	}
}
