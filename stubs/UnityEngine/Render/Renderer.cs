// Stand-in for UnityEngine's Renderer family (rendering, inert): Renderer, MeshRenderer, SkinnedMeshRenderer,
// SpriteRenderer, LineRenderer (with LineAlignment) and TrailRenderer. Nothing is drawn; each keeps what it is given.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;
		Material instance;
		// Instance id of the renderer that made the copy: a clone made by Instantiate holds the same reference but
		// not the same id, so its first read makes its own copy, as in Unity.
		int instanceOwner;

		public bool enabled { get; set; } = true;

		/// <summary>The material asset as assigned; after <see cref="material"/> is read this is the renderer's own copy.</summary>
		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; instance = null; }
		}

		/// <summary>
		/// This renderer's own material: the first read copies the shared material (named "... (Instance)") so that
		/// changes don't reach other renderers; setting it assigns the given material as is.
		/// </summary>
		public Material material
		{
			get
			{
				if(instance == null || instanceOwner != GetInstanceID())
				{
					instance = shared != null ? new Material(shared) : new Material((Shader)null);
					instance.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
					instanceOwner = GetInstanceID();
					shared = instance;
				}
				return instance;
			}
			set { shared = value; instance = value; instanceOwner = GetInstanceID(); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		Color? tint;
		Vector2? drawSize;

		public Sprite sprite { get; set; }

		/// <summary>Tint; white until set.</summary>
		public Color color { get { return tint ?? Color.white; } set { tint = value; } }

		/// <summary>Drawn size in world units: the sprite's own size until set.</summary>
		public Vector2 size
		{
			get
			{
				if(drawSize.HasValue) return drawSize.Value;
				if(sprite == null) return Vector2.zero;
				var s = sprite.bounds.size;
				return new Vector2(s.x, s.y);
			}
			set { drawSize = value; }
		}
	}

	public enum LineAlignment
	{
		View = 0,
		TransformZ = 1
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] points;
		float? widthStart, widthEnd;
		Color? colorStart, colorEnd;

		Vector3[] Points
		{
			// A new line renderer holds the two points (0,0,0) and (0,0,1), as Unity's.
			get { return points ??= new[] { Vector3.zero, new Vector3(0f, 0f, 1f) }; }
		}

		public LineAlignment alignment { get; set; }
		public float startWidth { get { return widthStart ?? 1f; } set { widthStart = value; } }
		public float endWidth { get { return widthEnd ?? 1f; } set { widthEnd = value; } }
		public Color startColor { get { return colorStart ?? Color.white; } set { colorStart = value; } }
		public Color endColor { get { return colorEnd ?? Color.white; } set { colorEnd = value; } }

		/// <summary>Resizing keeps the points that remain; new points are at the origin.</summary>
		public int positionCount
		{
			get { return Points.Length; }
			set
			{
				if(value < 0) throw new ArgumentOutOfRangeException(nameof(value));
				var p = Points;
				Array.Resize(ref p, value);
				points = p;
			}
		}

		/// <summary>The old name for setting <see cref="positionCount"/>.</summary>
		[Obsolete("Use positionCount")]
		public void SetVertexCount(int count) { positionCount = count; }

		public void SetPosition(int index, Vector3 position)
		{
			var p = Points;
			if(index < 0 || index >= p.Length)
				throw new ArgumentOutOfRangeException(nameof(index), "LineRenderer.SetPosition index " + index + " out of bounds (" + p.Length + " points)");
			p[index] = position;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		float? lifetime;

		/// <summary>How long a trail point lives, in seconds (5 until set).</summary>
		public float time { get { return lifetime ?? 5f; } set { lifetime = value; } }
	}
}
