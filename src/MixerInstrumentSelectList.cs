using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pop-up list of instrument buttons (MixerAddInstrBtn children); picking one reports its module
/// type.
/// </summary>
public class MixerInstrumentSelectList : MonoBehaviour
{
    public event Action<EnsembleManager.ModuleTypes> Triggered;

    private List<MixerAddInstrBtn> buttons;

    private void Awake()
    {
        HookButtons();
    }

    /// <summary>
    /// Also runs from SetVisible, since the list may be hidden before its own Awake.
    /// </summary>
    private void HookButtons()
    {
        if (buttons != null)
        {
            return;
        }
        buttons = new List<MixerAddInstrBtn>();
        GetComponentsInChildren(true, buttons);
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].Triggered += OnButtonTriggered;
        }
    }

    public void SetVisible(bool isVisible)
    {
        HookButtons();
        gameObject.SetActive(isVisible);
    }

    private void OnButtonTriggered(EnsembleManager.ModuleTypes moduleType)
    {
        Triggered.Dispatch(moduleType);
    }
}
