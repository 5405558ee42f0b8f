/*
 * Lists the current trigger IDs as pooled buttons followed by an add button, highlights the
 * selected ID, and forwards clicks to InfoTriggerPModel. The subscriptions to list updates and
 * selectedID exist only while selectVisible is true; OnVisibleChanged adds and removes them. On
 * each list change every existing button goes back to the pool, fresh ones are spawned, and one
 * forced layout pass sizes the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfoTriggerSelectView : MonoBehaviour
{
    List<InfoPanelButton<string>> buttons = new List<InfoPanelButton<string>>();

    InfoTriggerPModel viewModel;

    public InfoTriggerButton prefab;
    public Button addTriggerButton;
    public bool isCompact;

    GridLayoutGroup gridLayout;
    ContentSizeFitter contentSizeFitter;

    void Awake()
    {
        // Pre-spawns four instances so the first rebuilds can reuse pooled objects.
        PoolManager.WarmPool(prefab.gameObject, 4);

        viewModel = Main.GetView<InfoTriggerPModel>();
        gridLayout = GetComponent<GridLayoutGroup>();
        contentSizeFitter = GetComponent<ContentSizeFitter>();

        addTriggerButton.onClick.AddListener(OnAddClicked);
        viewModel.selectVisible.Bind(OnVisibleChanged);
    }

    void OnVisibleChanged(bool visible)
    {
        gameObject.SetActive(visible);

        if (visible)
        {
            // Builds from the current list straight away, because TriggerListUpdated only reports
            // later changes.
            OnTriggerListChanged(viewModel.TriggerList);
            viewModel.TriggerListUpdated += OnTriggerListChanged;
            viewModel.selectedID.Bind(OnSelectedChanged);
        }
        else
        {
            viewModel.TriggerListUpdated -= OnTriggerListChanged;
            viewModel.selectedID.Unbind(OnSelectedChanged);
        }
    }

    void OnTriggerListChanged(List<string> triggerIDs)
    {
        // Walks backwards so RemoveAt never shifts an entry that has not been visited yet. The
        // handler is removed before release, so a reused pooled button does not keep calling this
        // view.
        for (int i = buttons.Count - 1; i >= 0; --i)
        {
            var btn = buttons[i];
            btn.Triggered -= OnButtonClicked;
            PoolManager.ReleaseObject(btn.gameObject);
            buttons.RemoveAt(i);
        }

        for (var i = 0; i < triggerIDs.Count; i++)
        {
            // In compact mode the check i > 10 stops after index 10, so 15 IDs show 11 buttons.
            if(isCompact && i > 10)
                break;
            
            var triggerID = triggerIDs[i];
            var btnObj = PoolManager.SpawnObject(prefab.gameObject);
            var btn = btnObj.GetComponent<InfoTriggerButton>();
            btn.Data = triggerID;
            btn.Triggered += OnButtonClicked;
            btn.transform.SetParent(transform, false);
            btn.gameObject.SetActive(true);
            buttons.Add(btn);
        }

        // Moves the add button after the newly spawned ones.
        addTriggerButton.transform.SetAsLastSibling();

        // The fitter is on only for this forced pass and is then switched off, so the computed
        // size stays fixed until the next list change.
        contentSizeFitter.enabled = true;
        gridLayout.SetLayoutHorizontal();
        gridLayout.SetLayoutVertical();
        contentSizeFitter.SetLayoutVertical();
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform) transform.parent);
        contentSizeFitter.enabled = false;
    }

    void OnSelectedChanged(string triggerID)
    {
        for (var i = 0; i < buttons.Count; i++)
        {
            var btn = buttons[i];
            // Only buttons whose Data equals triggerID are marked selected; a null ID clears them
            // all.
            btn.Selected = btn.Data == triggerID;
        }
    }

    void OnButtonClicked(string triggerID)
    {
        viewModel.RequestSetTrigger(triggerID);
    }

    void OnAddClicked()
    {
        viewModel.SetMode(InfoTriggerPModel.Modes.Input);
    }
}
