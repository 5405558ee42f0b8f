using UnityEngine;
using Views.Credits;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildScreens(Parts p)
		{
			Add<DialogPModel>(p.controllers, "DialogPModel");
			Add<MenuPModel>(p.controllers, "MenuPModel");
			Add<SettingsPModel>(p.controllers, "SettingsPModel");
			Add<CreditsPModel>(p.controllers, "CreditsPModel");
			Add<GospelPModel>(p.controllers, "GospelPModel");
			Add<HudPModel>(p.controllers, "HudPModel");
			Add<PlayButtonPModel>(p.controllers, "PlayButtonPModel");
			Add<NextButtonPModel>(p.controllers, "NextButtonPModel");
			Add<KindsPModel>(p.controllers, "KindsPModel");
			Add<TutorialController>(p.controllers, "TutorialController");
			Add<NodeHintController>(p.controllers, "NodeHintController");
			Add<TooltipContainer>(p.controllers, "TooltipContainer");
		}
	}
}
