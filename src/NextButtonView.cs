/*
 * Shows the next button as NextButtonPModel says: visible switches the GameObject on or off,
 * disabled turns off the Button's interactable flag, and clicks go to the model's Trigger.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class NextButtonView : MonoBehaviour {

    public Image icon;

    private NextButtonPModel viewModel;
    private Button button;

    void Awake() {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnButtonClick);
    }

    void Start() {
        viewModel = Main.GetView<NextButtonPModel>();
        viewModel.visible.Bind(OnVisibleChanged);
        viewModel.disabled.Bind(OnDisabledChanged);
    }

    void OnVisibleChanged(bool visible) {
        gameObject.SetActive(visible);
    }

    void OnDisabledChanged(bool isDisabled) {
        button.interactable = !isDisabled;
    }

    void OnButtonClick() {
        viewModel.Trigger();
    }
}
