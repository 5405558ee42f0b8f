// Stand-in for UnityEngine's ParticleSystem (rendering, inert): keeps its start settings; no particle is simulated
// or drawn.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		float? size, lifetime;
		Color? color;

		public float startSize { get { return size ?? 1f; } set { size = value; } }
		public float startLifetime { get { return lifetime ?? 5f; } set { lifetime = value; } }
		public Color startColor { get { return color ?? Color.white; } set { color = value; } }

		/// <summary>Emits one particle with the given settings (the old single-particle form).</summary>
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color)
		{
		}
	}
}
