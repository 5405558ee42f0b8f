using UnityEngine;
using MonsterLove.StateMachine;

public class HomePModel : MonoBehaviour
{
	void Awake() {

	}

	public void LoadPlay()
	{
		ViewController.VIEW_MODE = ViewController.Modes.Play;
		UnityEngine.SceneManagement.SceneManager.LoadScene(1);
	}

	public void LoadCreate()
	{
		ViewController.VIEW_MODE = ViewController.Modes.Edit;
		UnityEngine.SceneManagement.SceneManager.LoadScene(1);
	}

	internal void LoadCommunity()
    {
		ViewController.VIEW_MODE = ViewController.Modes.Browse;
		UnityEngine.SceneManagement.SceneManager.LoadScene(1);
	}

	public void Quit()
    {
        #if UNITY_EDITOR
		UnityEditor.EditorApplication.isPlaying = false;
        #else
        Application.Quit();
        #endif
    }
}
