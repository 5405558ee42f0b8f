// Stand-in for UnityEngine.SceneManagement (engine): LoadScene by build index runs the builder the host registered for it.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
	}
}
