/*
 * Button view for PlayButtonPModel: clicks call the model's Trigger, and the mode binding swaps
 * imageRenderer between the play and pause sprites, so the icon shows what the next click will do.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayButtonView : MonoBehaviour {

    public Sprite spritePlay;
    public Sprite spritePause;

    public Image imageRenderer;

    private PlayButtonPModel viewModel;
    private Button button;

    void Awake() {
        viewModel = Main.GetView<PlayButtonPModel>();
        viewModel.mode.Bind(OnModeChanged);

        button = GetComponent<Button>();
        button.onClick.AddListener(OnTriggered);
    }

    void OnModeChanged(PlayButtonPModel.Modes mode) {
        switch (mode) {
            case PlayButtonPModel.Modes.Play:
                imageRenderer.sprite = spritePlay;
                break;
            case PlayButtonPModel.Modes.Pause:
                imageRenderer.sprite = spritePause;
                break;
        }
    }

    void OnTriggered() {
        viewModel.Trigger();
    }
}
