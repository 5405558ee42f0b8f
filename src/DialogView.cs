/*
 * Renders DialogPModel on screen. Awake binds one handler per observable property, so each change
 * updates a TMPro text, the icon, a button's visibility or color, and the GameObject's active
 * state follows visible. Input flows the other way: the confirm button calls Confirm, while the
 * cancel button, close button and background overlay all call Cancel, and every input-field edit
 * is pushed back through FieldResult.
 */
using MonsterLove.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class DialogView : MonoBehaviour {

    public TMPro.TextMeshProUGUI title;
    public TMPro.TextMeshProUGUI textArea;
    public InputField inputField;
    public Button confirmButton;
    public Button cancelButton;
    public TMPro.TextMeshProUGUI confirmLabel;
    public TMPro.TextMeshProUGUI cancelLabel;

    public ButtonTrigger closeButton;
    public PointerTrigger overlay;

    public Image icon;

    public Color destructiveColor;

    private DialogPModel viewModel;
    private CanvasGroup canvasGroup;
    private Color startColor;

    void Awake() {
        viewModel = Main.GetView<DialogPModel>();
        // Keeps the button's designed highlight color so OnConfirmIsDestructiveChanged can put it
        // back after a destructive dialog.
        startColor = confirmButton.colors.highlightedColor;

    	viewModel.titleText.Bind(OnTitleChanged);
        viewModel.text.Bind(OnTextChanged);
        viewModel.icon.Bind(OnIconChanged);
      	viewModel.labelConfirm.Bind(OnLabelConfirmChanged);
        viewModel.labelCancel.Bind(OnLabelCancelChanged);
		viewModel.fieldEnabled.Bind(OnFieldEnabledChanged);
		viewModel.fieldText.Bind(OnFieldTextChanged);
        viewModel.cancelEnabled.Bind(OnCancelEnableChanged);
        viewModel.visible.Bind(OnVisibleChanged);
        viewModel.confirmIsDestructive.Bind(OnConfirmIsDestructiveChanged);

        confirmButton.onClick.AddListener(OnConfirmTriggered);
        cancelButton.onClick.AddListener(OnCancelTriggered);
        closeButton.Triggered += OnCancelTriggered;
        overlay.Triggered += OnCancelTriggered;

        inputField.onValueChange.AddListener(OnFieldTrigger);
    }

    private void OnTitleChanged(string text) {
        title.text = text;
    }

    private void OnIconChanged(Sprite icon) {
        this.icon.sprite = icon;
    }

    protected void OnTextChanged(string text) {
        // Null or empty text hides the text area. ForceMeshUpdate makes the new text's layout
        // current before its preferred height is read, and only the height is changed to fit that
        // height; the width stays as it is.
        var active = !string.IsNullOrEmpty(text);

        textArea.gameObject.SetActive(active);
        textArea.text = text;
        textArea.ForceMeshUpdate();

        var prefValues = textArea.GetPreferredValues();
        textArea.rectTransform.sizeDelta = new Vector2(textArea.rectTransform.sizeDelta.x, prefValues.y);
    }

    protected void OnVisibleChanged(bool visible) {
        gameObject.SetActive(visible);
    }

    protected void OnLabelConfirmChanged(string text) {
        confirmLabel.text = text;
    }

    private void OnConfirmIsDestructiveChanged(bool isDestructive) {
        // ColorBlock is a struct, so it is copied, changed and assigned back for the change to
        // take effect.
        var colors = confirmButton.colors;
        colors.highlightedColor = isDestructive ? destructiveColor : startColor;
        confirmButton.colors = colors;
    }

    protected void OnLabelCancelChanged(string text) {
        cancelLabel.text = text;
    }

    protected void OnCancelEnableChanged(bool enabled) {
        cancelButton.gameObject.SetActive(enabled);
    }

    protected void OnFieldEnabledChanged(bool enabled) {
        inputField.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Selects the whole text from 0 to its length, for example 0 to 8 for an 8-character default,
    /// so typing replaces it.
    /// </summary>
    protected void OnFieldTextChanged(string text) {
        inputField.text = text;
        inputField.selectionAnchorPosition = 0;
        inputField.selectionFocusPosition = text.Length;
    }

    private void OnFieldTrigger(string newText) {
        viewModel.FieldResult(inputField.text);
    }

    private void OnConfirmTriggered() {
        viewModel.Confirm();
    }

    private void OnCancelTriggered() {
        viewModel.Cancel();
    }
}
