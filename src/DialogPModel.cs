/*
 * Drives one shared modal dialog. A caller passes an alert, confirm or prompt request to the
 * matching Show method, which translates its terms and copies title, text, labels, icon and flags
 * into observable PropertyStore fields, then switches the state machine to Shown. A bound view
 * renders those fields and calls Confirm, Cancel and FieldResult back. Confirm and Cancel finish
 * the current request through its callbacks, with the request's kind choosing which callbacks run.
 * DialogSequencer, added in Awake, chains alert requests through the same dialog, and while it is
 * active Confirm leaves the dialog shown for the next one.
 */
using MonsterLove.Data;
using MonsterLove.StateMachine;
using System.Collections;
using UnityEngine;
using I2.Loc;

// -------
// REQUESTS
[System.Serializable]
public class DialogRequest {

    /// <summary>
    /// Receives true when the dialog is confirmed and false when it is cancelled; DialogSequencer
    /// overwrites it with its own Iterate to advance a sequence.
    /// </summary>
    public System.Action<bool> onCompleted;

    /// <summary>
    /// These are localization term keys, translated through LocalizationManager when the request is
    /// shown.
    /// </summary>
    [Localized] public string titleID;
    [Localized] public string textID;
    [Localized] public string confirmLabelID;

    public DialogPModel.Icons icon;
    /// <summary>
    /// When set, customText is shown as is and textID is ignored; useCustomIcon picks customIcon
    /// over icon in the same way.
    /// </summary>
    public bool useCustomText;
    public string customText;
    public bool useCustomIcon;
    public Sprite customIcon;
    public bool confirmIsDestructive;

    /// <summary>
    /// Defaults to Alert, the enum's first value; the subclass constructors set Confirm or Prompt,
    /// and Confirm reads it to choose how the request is completed.
    /// </summary>
    [HideInInspector]
    public DialogPModel.Kind kind;

    /// <summary>
    /// Lets Cancel skip a request that is already finished, so it does not report false after a
    /// confirm; each Show method resets it to false.
    /// </summary>
    public bool Handled { get; set; }

    public void Complete(bool result) {
        Handled = true;

        if (onCompleted != null) {
            onCompleted(result);
        }
    }
}

[System.Serializable]
public class DialogConfirmRequest : DialogRequest {
    [Localized] public string cancelLabelID;

    public DialogConfirmRequest() {
        kind = DialogPModel.Kind.Confirm;
    }
}

[System.Serializable]
public class DialogPromptRequest : DialogConfirmRequest {
    public System.Action<string> onPromptCompleted;
    public string fieldText;

    public DialogPromptRequest() {
        kind = DialogPModel.Kind.Prompt;
    }

    /// <summary>
    /// A prompt caller gets both callbacks: onPromptCompleted with the text first, then onCompleted
    /// with true through Complete.
    /// </summary>
    public void CompletePrompt(string text) {
        Handled = true;

        if (onPromptCompleted != null) {
            onPromptCompleted(text);
        }

        Complete(true);
    }
}


public class DialogPModel : MonoBehaviour {

    public enum Icons {
        Info,
        Warning
    }

    public enum Kind {
        Alert,
        Confirm,
        Prompt
    }

    public enum States {
        Shown,
        Hidden
    }

    public Sprite infoIcon;
    public Sprite warningIcon;

    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<string> titleText = new PropertyStore<string>(string.Empty);
    public PropertyStore<Sprite> icon = new PropertyStore<Sprite>(null);
    public PropertyStore<string> text = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> fieldText = new PropertyStore<string>(string.Empty);
    public PropertyStore<string> labelConfirm = new PropertyStore<string>();
    public PropertyStore<string> labelCancel = new PropertyStore<string>();
    public PropertyStore<bool> confirmIsDestructive = new PropertyStore<bool>(false);
    
    public PropertyStore<bool> cancelEnabled = new PropertyStore<bool>();
    public PropertyStore<bool> fieldEnabled = new PropertyStore<bool>();

    protected virtual void Awake() {
		labelConfirm.Value = ScriptLocalization.DialogOk;
  		labelCancel.Value = ScriptLocalization.DialogCancel;

        // DialogSequencer looks up this DialogPModel on the same GameObject, so both must live
        // together.
        sequencer = gameObject.AddComponent<DialogSequencer>();
        fsm = StateMachine<States>.Initialize(this);
        visible.Value = false;
    }

    DialogRequest currentRequest;
    DialogSequencer sequencer;
    StateMachine<States> fsm;

    public void ShowAlert(DialogRequest request) {
        currentRequest = request;

        currentRequest.Handled = false;
        cancelEnabled.Value = false;
        fieldEnabled.Value = false;

        titleText.Value = LocalizationManager.GetTermTranslation(request.titleID);
        text.Value = request.useCustomText ? request.customText : LocalizationManager.GetTermTranslation(request.textID);
		labelConfirm.Value = LocalizationManager.GetTermTranslation(request.confirmLabelID);
        confirmIsDestructive.Value = request.confirmIsDestructive;

        icon.Value = request.useCustomIcon ? currentRequest.customIcon : GetIcon(currentRequest.icon);

        fsm.ChangeState(States.Shown);
    }

    public void ShowConfirm(DialogConfirmRequest request) {
        currentRequest = request;

        currentRequest.Handled = false;
        cancelEnabled.Value = true;
        fieldEnabled.Value = false;

        titleText.Value = LocalizationManager.GetTermTranslation(request.titleID);
        text.Value = request.useCustomText ? request.customText : LocalizationManager.GetTermTranslation(request.textID);
        labelConfirm.Value = LocalizationManager.GetTermTranslation(request.confirmLabelID);
        labelCancel.Value = LocalizationManager.GetTermTranslation(request.cancelLabelID);
        confirmIsDestructive.Value = request.confirmIsDestructive;

        icon.Value = request.useCustomIcon ? currentRequest.customIcon : GetIcon(currentRequest.icon);

        fsm.ChangeState(States.Shown);
    }

    public void ShowPrompt(DialogPromptRequest request) {
        currentRequest = request;

        currentRequest.Handled = false;
        cancelEnabled.Value = true;
        fieldEnabled.Value = true;

        titleText.Value = LocalizationManager.GetTermTranslation(request.titleID);
        text.Value = request.useCustomText ? request.customText : LocalizationManager.GetTermTranslation(request.textID);
        fieldText.Value = request.fieldText;
        labelConfirm.Value = LocalizationManager.GetTermTranslation(request.confirmLabelID);
        labelCancel.Value = LocalizationManager.GetTermTranslation(request.cancelLabelID);
        confirmIsDestructive.Value = request.confirmIsDestructive;

        icon.Value = request.useCustomIcon ? currentRequest.customIcon : GetIcon(currentRequest.icon);

        // Input focus goes to the prompt while it is open; Confirm and Cancel release it.
        InputManager.StealFocus(request);
        fsm.ChangeState(States.Shown);
    }

    public void ShowSequence(DialogSequence sequence) {
        sequencer.ShowSequence(sequence);
    }

    /// <summary>
    /// visible turns true one frame after the state change, not at once.
    /// </summary>
    private IEnumerator Shown_Enter() {
        yield return null;
        visible.Value = true;
    }

    private IEnumerator Hidden_Enter() {
        yield return null;
        visible.Value = false;
    }

    Sprite GetIcon(DialogPModel.Icons icon) {
        switch(icon) {
            case DialogPModel.Icons.Info: return infoIcon;
            case DialogPModel.Icons.Warning: return warningIcon;
        }

        // Reached only for a cast Icons value outside Info and Warning, which falls back to the
        // info icon.
        return infoIcon;
    }

    public void Confirm() {
        // Alert and Confirm requests report true; a Prompt request first hands over the stored
        // field text through CompletePrompt, which then also reports true.
        switch (currentRequest.kind) {
            case DialogPModel.Kind.Alert:
            case DialogPModel.Kind.Confirm:
                currentRequest.Complete(true);
                break;
            case DialogPModel.Kind.Prompt:
                ((DialogPromptRequest)currentRequest).CompletePrompt(fieldText.Value);
                InputManager.ReleaseFocus(null);
                break;
        }

        // In a sequence, completing the request has already made DialogSequencer show the next
        // alert, so the dialog stays up. After the last request, Iterate clears the sequence
        // before returning, so Active is false and the dialog hides.
        if (!sequencer.Active) {
            fsm.ChangeState(States.Hidden);
        }
    }

    public void Cancel() {
        // Works with no current request too, in which case it only releases focus and hides the
        // dialog.
        if (currentRequest != null && !currentRequest.Handled) {
            currentRequest.Complete(false);
        } 

        InputManager.ReleaseFocus(null);
        fsm.ChangeState(States.Hidden);
    }

    /// <summary>
    /// The view calls this on each edit; Confirm later passes the stored text to a prompt.
    /// </summary>
    public void FieldResult(string text) {
        fieldText.SetValueSilently(text);
    }
}
