// Stand-in for DOTween's static entry class and its hidden update component (plug-in DG.Tweening).
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
	/// <summary>
	/// Creates tweens and keeps the list of running ones, which a hidden runner object advances
	/// each frame with Time.deltaTime.
	/// </summary>
	public static class DOTween
	{
		static readonly List<Tween> running = new List<Tween>();
		static DOTweenComponent runner;
		static bool safeMode = true;

		public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
		{
			safeMode = useSafeMode;
			EnsureRunner();
		}

		public static Sequence Sequence()
		{
			var s = new Sequence();
			Register(s);
			return s;
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			var t = new ValueTweener<Vector3>(getter, setter, endValue, duration, LerpVector3, AddVector3);
			Register(t);
			return t;
		}

		/// <summary>Kills every running tween whose target is the given object; returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			var snapshot = running.ToArray();
			foreach (var t in snapshot)
			{
				if (t.active && !t.isSequenced && ReferenceEquals(t.target, targetOrId))
				{
					t.Kill(complete);
					count++;
				}
			}
			running.RemoveAll(t => !t.active);
			return count;
		}

		internal static Tweener ToFloat(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			var t = new ValueTweener<float>(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b);
			Register(t);
			return t;
		}

		internal static Tweener ToVector3(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return To(getter, setter, endValue, duration);
		}

		static Vector3 LerpVector3(Vector3 a, Vector3 b, float p)
		{
			return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
		}

		static Vector3 AddVector3(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		static void Register(Tween t)
		{
			EnsureRunner();
			running.Add(t);
		}

		/// <summary>A sequence takes over a tween: the runner no longer advances it on its own.</summary>
		internal static void Adopt(Tween t)
		{
			running.Remove(t);
		}

		static void EnsureRunner()
		{
			if (runner != null) return;
			var go = new GameObject("[DOTween]");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<DOTweenComponent>();
		}

		/// <summary>Advances every running tween; finished and killed ones drop out.</summary>
		internal static void Update(float dt)
		{
			if (running.Count == 0) return;
			var snapshot = running.ToArray();
			foreach (var t in snapshot)
			{
				if (!t.active || t.isSequenced) continue;
				if (safeMode && t.TargetIsDestroyed())
				{
					t.Kill();
					continue;
				}
				if (safeMode)
				{
					try
					{
						t.Tick(dt);
					}
					catch (System.Exception ex)
					{
						Debug.LogWarning("DOTween: a tween's target or callback failed, the tween is killed: " + ex);
						t.Kill();
					}
				}
				else
				{
					t.Tick(dt);
				}
			}
			running.RemoveAll(t => !t.active || t.isSequenced);
		}
	}

	/// <summary>The hidden object whose Update drives all tweens.</summary>
	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}
