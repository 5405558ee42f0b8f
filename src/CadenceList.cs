/*
 * Generic scrolling list that mirrors an IListDataProvider. Each data change clears the rows and
 * spawns one pooled listItemPrefab per provider item. Each selection change re-marks the selected
 * row by comparing its data with SelectedItem through Equals. Row clicks and transfer clicks go to
 * virtual hooks that subclasses override, and the base versions do nothing. Awake must run before
 * PopulateList, since it creates the row list and finds the ScrollRect content that rows are
 * parented to.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MonsterLove.Collections;
using I2.Loc;
using MonsterLove.StateMachine;
using DG.Tweening;

public class CadenceList<T>: MonoBehaviour where T: IListItemData
{
    public GameObject listItemPrefab;
    public MonsterLove.TweenInstance tween;
    public TextMeshProUGUI header;

    private ScrollRect scrollRect;
    private RectTransform scrollContainer;
    private List<CadenceListItem<T>> items;
    private IListDataProvider<T> currentDataProvider;
    private bool initialized = false;

    protected virtual void Awake() {
        items = new List<CadenceListItem<T>>();
        scrollRect = GetComponentInChildren<ScrollRect>();
        scrollContainer = scrollRect.content;
    }

    protected virtual void Start()
    {
        // Pre-creates 50 instances so the first population needs fewer new objects.
        PoolManager.WarmPool(listItemPrefab, 50);
    }

    /// <summary>
    /// Unsubscribing from the previous provider first stops its later events from rebuilding this
    /// list. Passing null detaches without clearing, so the existing rows stay on screen. A new
    /// provider is drawn once right away and is then followed through Changed and SelectionChanged.
    /// </summary>
    public void PopulateList(IListDataProvider<T> dataProvider, bool sort = true)
    {
        if(currentDataProvider != null)
        {
            currentDataProvider.Changed -= OnDataChanged;
            currentDataProvider.SelectionChanged -= OnSelectionChanged;
        }

        currentDataProvider = dataProvider;

        if (currentDataProvider != null)
        {
            OnDataChanged();
            currentDataProvider.Changed += OnDataChanged;
            currentDataProvider.SelectionChanged += OnSelectionChanged;
        }
    }

    void OnSelectionChanged()
    {
        // Example: with three rows and SelectedItem equal to the second row's data, that row gets
        // Selected = true and the other two false. If nothing matches, every row is deselected.
        for (var i = 0; i < items.Count; i++)
        {
            bool isSelected = items[i].Data.Equals(currentDataProvider.SelectedItem);
            items[i].Selected = isSelected;
        }
    }

    void OnDataChanged()
    {
        ClearList();

        var itemsData = currentDataProvider.Items;
        for (var i = 0; i < itemsData.Count; i++)
        {
            GameObject go = (GameObject)PoolManager.SpawnObject(listItemPrefab);
            CadenceListItem<T> item = (CadenceListItem<T>)go.GetComponent(typeof(CadenceListItem<T>));
            // worldPositionStays false lets the row take the container's layout instead of keeping
            // its old world placement.
            item.GetComponent<RectTransform>().SetParent(scrollContainer, false);
            item.Load(itemsData[i], i);
            // Each row's transfer button visibility follows the provider's TransferEnabled as it
            // stands at the time of the rebuild.
            item.TransferEnabeld = currentDataProvider.TransferEnabled;
            item.Selected = itemsData[i].Equals(currentDataProvider.SelectedItem);
            item.Triggered += OnItemTriggered;
            item.TransferTriggered += OnItemTransferTriggered;
            items.Add(item);
        }
    }

    protected virtual void OnItemTriggered(T listItemData)
    {
    }

    protected virtual void OnItemDeleteTriggered(T listItemData)
    {
    }

    protected virtual void OnItemTransferTriggered(T listItemData)
    {

    }



    public void ClearList() {



        // Walks backwards because items.Remove shrinks the list during the loop. Handlers are
        // removed before a row goes back to the pool, so a respawned instance does not carry this
        // list's subscriptions twice.
        for (var i = items.Count - 1; i >= 0; i--)
        {
            CadenceListItem<T> item = items[i];
            item.Kill();

            item.Triggered -= OnItemTriggered;
            item.TransferTriggered -= OnItemTransferTriggered;
            if (item == null) continue;
            PoolManager.ReleaseObject(item.gameObject);
            items.Remove(item);
        }
    }
}
