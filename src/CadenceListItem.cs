/*
 * One row of a CadenceList: Load stores the data item and shows its Label, and Selected shows or
 * hides the cursor image. Clicks on the row or on its transfer button dispatch Triggered or
 * TransferTriggered with the stored data. The owning list sets Selected and TransferEnabeld after
 * each Load.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Views;
using DG.Tweening;

public class CadenceListItem<T>: MonoBehaviour where T: IListItemData
{
    public event Action<T> Triggered;
    public event Action<T> TransferTriggered;
    public FallbackLabel label;
    public Image cursor;

    public Button transferButton;
    private bool selected;
    private T data;
    private Button button;
    private float labelStartWidth;
    private float labelFullWidth;

    // Use this for initialization
    protected virtual void Awake () {
        button = GetComponent<Button>();
        button.onClick.AddListener(Trigger);

        transferButton.onClick.AddListener(OnTransferClick);


        labelStartWidth = label.RectTransform.sizeDelta.x;
        labelFullWidth = labelStartWidth;
        // Going through the property hides the cursor, so a fresh row starts unselected.
        Selected = false;
    }

    public virtual void Load(T dataItem, int index) {
        this.label.Text = dataItem.Label;
        data = dataItem;
    }

    private void OnDataChanged(bool isSelected)
    {
        Selected = isSelected;
    }

    public bool Selected {
        get {
            return selected;
        }
        set {
            selected = value;
            cursor.gameObject.SetActive(selected);
        }
    }

    public void Kill() {
    }

    public T Data {
        get {
            return data;
        }
    }

    /// <summary>
    /// Reads and writes the transfer button's active state directly, so the visible button is the
    /// only record of this value.
    /// </summary>
    public bool TransferEnabeld
    {
        get
        {
            return transferButton.gameObject.activeSelf;
        }
        set
        {
            transferButton.gameObject.SetActive(value);
        }
    }

    void Trigger()
    {
        Triggered.Dispatch(data);
    }

    void OnTransferClick()
    {
        TransferTriggered.Dispatch(data);
    }
}

public class ListPanelItemData
{
    public string title;
    public object payload;
}
