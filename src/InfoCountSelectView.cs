/*
 * Builds four count buttons labeled 1 to 4 from a pooled copy of the prefab and highlights the one
 * equal to the view model's selected count. The visible binding shows or hides the object and
 * binds selectedCount only while it is visible. A click sends that button's count to SetCount.
 */
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;

public class InfoCountSelectView : MonoBehaviour
{
    private InfoCountPModel viewModel;
    public InfoCountButton prefab;
    private List<InfoCountButton> buttons;

    private void Awake()
    {
        viewModel = Main.GetView<InfoCountPModel>();
        viewModel.visible.Bind(OnVisibleChanged);

        // Create buttons
        const int max = 4;
        buttons = new List<InfoCountButton>();
        for (int i = 0; i < max; i++)
        {
            GameObject instance = PoolManager.SpawnObject(prefab.gameObject);
            instance.transform.SetParent(transform, false);
            instance.SetActive(true);
        
            InfoCountButton iButton = instance.GetComponent<InfoCountButton>();
            // Data sets the label and is also the value sent when the button is clicked.
            iButton.Data = i + 1;
            iButton.Triggered += OnButtonClicked;
            buttons.Add(iButton);
        }

        // Only the template is hidden, after the four copies have been made.
        prefab.gameObject.SetActive(false);
    }

    private void OnVisibleChanged(bool visible)
    {
        gameObject.SetActive(visible);
        if (visible)
        {
            viewModel.selectedCount.Bind(OnSelectedChanged);
        }
        else
        {
            viewModel.selectedCount.Unbind(OnSelectedChanged);
        }
    }

    private void OnSelectedChanged(int count)
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            InfoCountButton iButton = buttons[i];
            // Selected also makes the button non-interactable, so the current count cannot be
            // clicked again.
            iButton.Selected = iButton.Data == count;
        }
    }

    private void OnButtonClicked(int count)
    {
        viewModel.SetCount(count);
    }
}
