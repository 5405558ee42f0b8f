using UnityEngine;

namespace Host
{
	/// <summary>
	/// The scenes, built in code as Unity's loader would leave them: each scene's objects are made inactive,
	/// their serialized fields filled (strings and lists empty, blank placeholders for unset references),
	/// the references a job needs set for real, and then the scene is woken.
	/// </summary>
	public static class Scenes
	{
		public const int Home = 0;
		public const int Game = 1;
		public const int First = Game;

		public static void Register()
		{
			Engine.RegisterScene(Game, BuildGame);
		}

		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static T Add<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		/// <summary>Scene 1: Main with the managers and views, the main camera and the event system.</summary>
		public static void BuildGame()
		{
			var root = new GameObject("Main");
			root.SetActive(false);
			root.AddComponent<Main>();
			var managers = Child(root, "Managers");
			Add<InputManager>(managers, "InputManager");
			var views = Child(root, "Views");
			Add<ViewController>(views, "ViewController");

			SerializedFields.FillPlaceholders(root);
			root.SetActive(true);
		}
	}
}
