using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildMusic(Parts p)
		{
			Add<AudioManager>(p.managers, "AudioManager");
			Add<EnsembleManager>(p.managers, "EnsembleManager");
			Add<TrackManager>(p.managers, "TrackManager");
			Add<ToneManager>(p.managers, "ToneManager");
			Add<FxManager>(p.managers, "FxManager");
		}
	}
}
