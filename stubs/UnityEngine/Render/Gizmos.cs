// Stand-in for UnityEngine's Gizmos (editor scene-view drawing, inert): colour and matrix are kept, the draw calls do nothing.
namespace UnityEngine
{
	public static class Gizmos
	{
		static Matrix4x4? drawMatrix;

		public static Color color { get; set; } = Color.white;

		/// <summary>Identity until set.</summary>
		public static Matrix4x4 matrix { get { return drawMatrix ?? Matrix4x4.identity; } set { drawMatrix = value; } }

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
