// Stand-in for Vectrosity's VectorLine (plug-in Vectrosity): keeps points, colours and settings. Inert: nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
		Discrete
	}

	public class VectorLine
	{
		public string name;
		public List<Vector3> points3;
		public Material material;
		public float lineWidth;
		public LineType lineType;

		readonly List<Color> segmentColors;
		bool normals;
		bool tangents;

		/// <summary>A discrete line has one segment per pair of points, a continuous one between neighbours.</summary>
		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
		{
			this.name = name;
			this.points3 = new List<Vector3>(points ?? new Vector3[0]);
			this.material = material;
			this.lineWidth = width;
			this.lineType = lineType;
			segmentColors = new List<Color>();
			for (int i = 0; i < SegmentCount; i++) segmentColors.Add(Color.white);
		}

		int SegmentCount
		{
			get
			{
				if (lineType == LineType.Discrete) return points3.Count / 2;
				return Mathf.Max(0, points3.Count - 1);
			}
		}

		public void AddNormals()
		{
			normals = true;
		}

		public void AddTangents()
		{
			tangents = true;
		}

		/// <summary>Colours one segment.</summary>
		public void SetColor(Color color, int index)
		{
			while (segmentColors.Count < SegmentCount) segmentColors.Add(Color.white);
			if (index >= 0 && index < segmentColors.Count) segmentColors[index] = color;
		}

		/// <summary>Sets every point to zero.</summary>
		public void ZeroPoints()
		{
			for (int i = 0; i < points3.Count; i++) points3[i] = Vector3.zero;
		}

		public void Draw3D()
		{
		}
	}
}
