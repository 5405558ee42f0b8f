/*
 * Drop-down control: the button toggles a panel of CadenceDropdownItem children. Picking an item
 * copies its label (as a localization term when possible) and its icon onto the closed control,
 * dispatches Triggered with that item and collapses the panel. Items are gathered in Awake and the
 * first one is selected in Start, so listeners get one Triggered call at startup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System;
using I2.Loc;

[RequireComponent(typeof(Button))]
public class CadenceDropdown : MonoBehaviour
{
    public Action<CadenceDropdownItem> Triggered;
    public TextMeshProUGUI text;
    public Image icon;
    public GameObject panel;
    private Localize localize;
    private Button button;
    private List<CadenceDropdownItem> items;
    private void Awake()
    {
        localize = text.GetComponent<Localize>();
        button = GetComponent<Button>();
        button.onClick.AddListener(OnButtonTriggered);
        // The true argument includes inactive children, so items are found even while the panel is
        // collapsed.
        items = new List<CadenceDropdownItem>(panel.GetComponentsInChildren<CadenceDropdownItem>(true));
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Triggered += OnItemTriggered;
        }
    }

    public void Start()
    {
        if (items.Count > 0)
        {
            SelectItem(items[0]);
        }
    }

    private void OnButtonTriggered()
    {
        SetExpanded(!panel.gameObject.activeSelf);
    }

    private void OnItemTriggered(CadenceDropdownItem item)
    {
        SelectItem(item);
    }

    private void SetExpanded(bool isExpanded)
    {
        panel.gameObject.SetActive(isExpanded);
    }

    private void SelectItem(CadenceDropdownItem item)
    {
        // When the header label has a Localize component, the item's term is applied so the text
        // follows language changes. An item without a term falls back to copying its raw text.
        if (localize != null)
        {
            var term = item.GetLocID();
            if(!string.IsNullOrEmpty(term))
            {
                localize.SetTerm(term);
            }
            else if(text != null)
            {
                this.text.text = item.text.text;
            }
        }
        else if (text != null)
        {
            this.text.text = item.text.text;
        }

        if (icon != null)
        {
            icon.sprite = item.icon.sprite;
        }

        Triggered.Dispatch(item);

        SetExpanded(false);
    }

    /// <summary>
    /// Hands the current items to the caller through clearedItems, which is emptied first, then
    /// forgets them. The item objects themselves stay where they are. If Awake has not run yet,
    /// clearedItems is left empty.
    /// </summary>
    public void ClearItems(List<CadenceDropdownItem> clearedItems)
    {
        clearedItems.Clear();
        if (items == null) return;
        clearedItems.AddRange(items);
        items.Clear();
    }

    /// <summary>
    /// Needs Awake to have run, because items is created there. The item is moved under the panel
    /// so it appears when the panel expands.
    /// </summary>
    public void AddItem(CadenceDropdownItem item)
    {
        items.Add(item);
        item.Triggered += OnItemTriggered;
        item.transform.SetParent(panel.transform);
    }
}
