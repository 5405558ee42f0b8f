// Stand-in for UnityEngine's LayerMask (engine maths): a bit mask of layers, convertible to and from int, with Unity's built-in layer names.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		// Unity's built-in layers; the others have no name here.
		static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static string LayerToName(int layer)
		{
			if(layer < 0 || layer >= layerNames.Length) return "";
			return layerNames[layer];
		}

		public static int NameToLayer(string layerName)
		{
			if(string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(layerNames, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach(string name in layerNames)
			{
				int layer = NameToLayer(name);
				if(layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
