// Stand-in for UnityEngine's Graphics and DepthTextureMode (rendering, inert): there is no GPU, so a blit copies nothing.
using System;

namespace UnityEngine
{
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	/// <summary>Which extra textures a camera renders.</summary>
	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2,
		MotionVectors = 4
	}
}
