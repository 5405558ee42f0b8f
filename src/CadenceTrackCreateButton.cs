/*
 * Button that raises Triggered with its ModuleDef's module type when clicked, so a listener can
 * create a track of that type; Selected is passed through to the attached SelectableButton.
 */
using System;
using Cadence;
using UnityEngine;
using UnityEngine.UI;

public class CadenceTrackCreateButton : MonoBehaviour {

    public ModuleDef instrument;
    public event Action<EnsembleManager.ModuleTypes> Triggered;

    private Button button;
    private SelectableButton selectable;

    void Awake() {
        selectable = GetComponent<SelectableButton>();
        button = GetComponent<Button>();
        button.onClick.AddListener(Trigger);
    }
    public void Trigger() {
        Triggered.Dispatch(instrument.moduleType);
    }

    public bool Selected {
        get { return selectable.Selected; }
        set { selectable.Selected = value; }
    }
}
