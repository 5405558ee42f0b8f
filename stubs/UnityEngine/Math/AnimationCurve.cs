// Stand-in for UnityEngine's AnimationCurve, Keyframe and WrapMode (engine maths): keyed curves evaluated by cubic Hermite interpolation with the keys' tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	/// <summary>
	/// Unity's Keyframe also has inWeight, outWeight and weightedMode; this stub has none, so every
	/// segment is evaluated unweighted.
	/// </summary>
	[Serializable]
	public struct Keyframe
	{
		float m_Time;
		float m_Value;
		float m_InTangent;
		float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys.Clear();
				if(value != null) m_Keys.AddRange(value);
				Sort();
			}
		}

		void Sort()
		{
			// Stable sort by time.
			var ordered = new List<Keyframe>(m_Keys);
			ordered.Sort((a, b) => a.time.CompareTo(b.time));
			m_Keys.Clear();
			m_Keys.AddRange(ordered);
		}

		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if(n == 0) return 0f;
			if(n == 1) return m_Keys[0].value;

			float first = m_Keys[0].time;
			float last = m_Keys[n - 1].time;
			float span = last - first;

			if(time < first) time = Wrap(time, first, span, preWrapMode);
			else if(time > last) time = Wrap(time, first, span, postWrapMode);

			if(time <= first) return m_Keys[0].value;
			if(time >= last) return m_Keys[n - 1].value;

			int i = 0;
			while(i < n - 2 && time >= m_Keys[i + 1].time) i++;
			return Hermite(m_Keys[i], m_Keys[i + 1], time);
		}

		static float Wrap(float time, float first, float span, WrapMode mode)
		{
			if(span <= 0f) return first;
			switch(mode)
			{
				case WrapMode.Loop:
					return first + Mathf.Repeat(time - first, span);
				case WrapMode.PingPong:
					return first + Mathf.PingPong(time - first, span);
				default:
					return Mathf.Clamp(time, first, first + span);
			}
		}

		// Cubic Hermite segment between two keys, using k0's out-tangent and k1's in-tangent
		// (slopes in value per unit time). An infinite tangent makes a step that holds k0's value.
		static float Hermite(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if(dt <= 0f) return k1.value;
			if(float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

			float t = (time - k0.time) / dt;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if(timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if(timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
