// Stand-in for UnityEngine.SceneManagement (engine): LoadScene by build index runs the builder the host registered for it.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
		public string name { get { return "Scene" + buildIndex; } }
		public bool isLoaded { get { return true; } }
	}

	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Engine.LoadScene(sceneBuildIndex); }
		public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.activeScene }; }
	}
}
