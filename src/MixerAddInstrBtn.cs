/*
 * Instrument option button. Awake fills its icon, title and localized description from the
 * assigned ModuleDef, and a click raises Triggered with that definition's module type.
 */
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MixerAddInstrBtn : MonoBehaviour
{
    public ModuleDef instrModuleDef;

    public TextMeshProUGUI label;
    public TextMeshProUGUI desc;
    public Image icon;

    ButtonTrigger button;

    public event Action<EnsembleManager.ModuleTypes> Triggered;

    void Awake()
    {
        button = GetComponent<ButtonTrigger>();
        button.Triggered += OnTriggered;

        icon.sprite = instrModuleDef.icons.iconHD;

        label.text = instrModuleDef.displayTitle;
        // Sets a localization term rather than raw text, so the description follows the active
        // language.
        desc.GetComponent<Localize>().SetTerm(instrModuleDef.descId);
    }

    void OnTriggered()
    {
        Triggered.Dispatch(instrModuleDef.moduleType);
    }
}
