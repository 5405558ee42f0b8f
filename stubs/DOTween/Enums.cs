// Stand-in for DOTween's enums and callback delegates (plug-in DG.Tweening): the members the game names.
namespace DG.Tweening
{
	/// <summary>Callback without arguments, as OnStart/OnUpdate/OnComplete/OnKill take.</summary>
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		InQuad,
		OutQuad,
		InOutQuad,
		OutBack
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum LogBehaviour
	{
		Default,
		Verbose,
		ErrorsOnly
	}
}

namespace DG.Tweening.Core
{
	/// <summary>Reads the current value of a tweened property (DOTween.To).</summary>
	public delegate T DOGetter<out T>();

	/// <summary>Writes a new value of a tweened property (DOTween.To).</summary>
	public delegate void DOSetter<in T>(T pNewValue);
}
