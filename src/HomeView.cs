/*
 * Home screen view that wires its create, play, community and quit buttons to the matching methods
 * of the HomePModel it gets from Main in Awake; it keeps no state of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeView : MonoBehaviour {
    public Button createBtn;
    public Button playBtn;
    public Button communityBtn;
    public Button quitBtn;

    private HomePModel viewModel;

    void Awake() {
        viewModel = Main.GetView<HomePModel>();

        playBtn.onClick.AddListener(OnPlayTriggered);
        createBtn.onClick.AddListener(OnCreateTriggered);
        communityBtn.onClick.AddListener(OnCommunityTriggered);
        quitBtn.onClick.AddListener(OnQuitTriggered);
    }

    void OnCreateTriggered() {
        viewModel.LoadCreate();
    }
    void OnPlayTriggered() {
        Debug.Log("Play Triggered");
        viewModel.LoadPlay();
    }
    void OnCommunityTriggered() {
        viewModel.LoadCommunity();
    }
    void OnQuitTriggered() {
        viewModel.Quit();
    }
}
