/*
 * One entry of a CadenceDropdown: a click dispatches Triggered with this item, and GetLocID
 * exposes the localization term of its label for the drop-down to copy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using I2.Loc;

public class CadenceDropdownItem : MonoBehaviour
{
    public Action<CadenceDropdownItem> Triggered;
    public TextMeshProUGUI text;
    public Image icon;
    private Button button;
    private Localize localize;

    private void Awake()
    {
        localize = text.GetComponent<Localize>();
        button = GetComponent<Button>();
        button.onClick.AddListener(OnButtonTriggered);
    }

    private void OnButtonTriggered()
    {
        Triggered.Dispatch(this);
    }

    public string GetLocID()
    {
        // Returns null when the label has no Localize component, which makes CadenceDropdown copy
        // the raw text instead.
        if (localize != null)
        {
            return localize.Term;
        }
        return null;
    }
}
