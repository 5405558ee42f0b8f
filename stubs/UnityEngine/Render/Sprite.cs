// Stand-in for UnityEngine's Sprite (rendering): a named region of a texture with its pivot and pixels-per-unit;
// bounds are worked out from them as Unity does.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		Vector2 pivotNormalized = new Vector2(0.5f, 0.5f);

		public Texture2D texture { get; private set; }
		/// <summary>Region of the texture, in pixels.</summary>
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		/// <summary>Local bounds in world units around the pivot (a thin box in z, as Unity's).</summary>
		public Bounds bounds
		{
			get
			{
				float ppu = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
				float w = rect.width / ppu, h = rect.height / ppu;
				var center = new Vector3((0.5f - pivotNormalized.x) * w, (0.5f - pivotNormalized.y) * h, 0f);
				return new Bounds(center, new Vector3(w, h, 0.2f));
			}
		}

		// Sprites come from Sprite.Create (or are blank placeholders made by the engine stand-in).
		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		/// <summary>pivot is normalized: (0.5, 0.5) is the rect's centre.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			var sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivotNormalized = pivot;
			sprite.pixelsPerUnit = pixelsPerUnit;
			return sprite;
		}
	}
}
