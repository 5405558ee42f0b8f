// Stand-in for UnityEngine's Animator, AnimatorStateInfo, Animation, AnimationState, AnimationClip and PlayMode
// (animation, nothing is posed). The Animator keeps its parameters and which state plays since when, so state info
// reports the played state and its normalized time (no controller assets here: every state lasts one second, as
// an empty state does in Unity).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int hash;
		internal float normalized;

		public int fullPathHash { get { return hash; } }
		public float normalizedTime { get { return normalized; } }
	}

	public class Animator : Behaviour
	{
		const float StateLength = 1f;

		Dictionary<int, bool> bools;
		Dictionary<int, float> floats;

		int currentHash;
		float currentStart;
		bool fading;
		int nextHash;
		float fadeStart, fadeDuration;

		/// <summary>Hash of a state or parameter name; equal names give equal hashes.</summary>
		public static int StringToHash(string name)
		{
			// FNV-1a over the UTF-16 characters: stable from run to run.
			unchecked
			{
				uint h = 2166136261;
				foreach(char c in name ?? "")
				{
					h ^= c;
					h *= 16777619;
				}
				return (int)h;
			}
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { (bools ??= new Dictionary<int, bool>())[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id)
		{
			bool value;
			return bools != null && bools.TryGetValue(id, out value) && value;
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { (floats ??= new Dictionary<int, float>())[id] = value; }

		/// <summary>
		/// Jumps to the state. With no normalizedTime given, a state that is already playing carries on; otherwise it
		/// starts at normalizedTime (0 when not given).
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Settle();
			float now = Time.time;
			fading = false;
			if(float.IsNegativeInfinity(normalizedTime))
			{
				if(stateNameHash == currentHash) return;
				normalizedTime = 0f;
			}
			currentHash = stateNameHash;
			currentStart = now - normalizedTime * StateLength;
		}

		/// <summary>Fades into the state over fixedTransitionDuration seconds; during the fade it is the next state.</summary>
		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration)
		{
			Settle();
			if(fixedTransitionDuration <= 0f)
			{
				Play(stateHashName, -1, 0f);
				return;
			}
			fading = true;
			nextHash = stateHashName;
			fadeStart = Time.time;
			fadeDuration = fixedTransitionDuration;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Settle();
			return Info(currentHash, currentStart);
		}

		/// <summary>During a cross-fade, the state faded into; otherwise an empty info (hash 0).</summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			Settle();
			return fading ? Info(nextHash, fadeStart) : new AnimatorStateInfo();
		}

		AnimatorStateInfo Info(int hash, float start)
		{
			return new AnimatorStateInfo
			{
				hash = hash,
				normalized = (Time.time - start) / StateLength
			};
		}

		// A finished cross-fade makes the next state the current one.
		void Settle()
		{
			if(fading && Time.time - fadeStart >= fadeDuration)
			{
				fading = false;
				currentHash = nextHash;
				currentStart = fadeStart;
			}
		}
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public class AnimationClip : Object { }

	/// <summary>Playback of one clip in a legacy Animation.</summary>
	public sealed class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		internal bool enabled;
	}

	/// <summary>The legacy animation player: keeps a state per clip and which one plays.</summary>
	public sealed class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states;

		/// <summary>The default clip, played by Play().</summary>
		public AnimationClip clip { get; set; }

		/// <summary>The state for the clip of that name (created on first use for the default clip or a named one).</summary>
		public AnimationState this[string name]
		{
			get { return State(name, clip != null && clip.name == name ? clip : null); }
		}

		AnimationState State(string name, AnimationClip forClip)
		{
			states ??= new Dictionary<string, AnimationState>();
			AnimationState state;
			if(!states.TryGetValue(name ?? "", out state))
			{
				state = new AnimationState { name = name ?? "", clip = forClip };
				states.Add(name ?? "", state);
			}
			else if(forClip != null)
			{
				state.clip = forClip;
			}
			return state;
		}

		/// <summary>Plays the default clip from the start; other states stop.</summary>
		public bool Play(PlayMode mode)
		{
			if(clip == null) return false;
			var state = State(clip.name, clip);
			if(states != null) foreach(var s in states.Values) s.enabled = false;
			state.time = 0f;
			state.enabled = true;
			return true;
		}
	}
}
