/*
 * Shows a list of DialogRequests one after another through the DialogPModel on the same
 * GameObject, always as alerts. Each request's onCompleted is replaced with Iterate, so finishing
 * one dialog moves the cursor on and shows the next entry.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DialogSequence {
    public List<DialogRequest> sequence;
    public System.Action onComplete;
    public int cursor;
}

public class DialogSequencer : MonoBehaviour {

    private DialogPModel dialogPModel;
    private DialogSequence current;

	void Awake () {
        dialogPModel = GetComponent<DialogPModel>();
	}

    public void ShowSequence(DialogSequence sequence) {
        current = sequence;
        // Starting at -1 makes the first Iterate land on index 0; an empty list completes at once.
        current.cursor = -1;
        Iterate(true);
    }

    void Iterate(bool confirmed) {
        if (current != null) {
            current.cursor++;

            if (current.cursor >= current.sequence.Count) {
                // The sequence is cleared before onComplete runs, so Active is already false
                // inside the callback.
                var onComplete = current.onComplete;
                current = null;
                if (onComplete != null) {
                    onComplete();
                }

                return;
            }

            var request = current.sequence[current.cursor];
            request.onCompleted = Iterate;
            dialogPModel.ShowAlert(request);
        }
    }

    public bool Active { get { return current != null; } }
}
