using UnityEngine;
using System.Collections.Generic;
using Febucci.UI;
using MonsterLove.Data;

#region UI namespaces
#if UI_TOOLKIT
using UnityEngine.UIElements;
#else
using UnityEngine.UI;
#endif
#endregion

public class GridTimeDropDown : MonoBehaviour
{
    private GridTimePModel viewModel;
    private List<GridTimeButton> buttons;

    private void Awake()
    {
        buttons = new List<GridTimeButton>();
        GetComponentsInChildren(buttons);

        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].Triggered += OnBtnTriggered;
        }
    }

    private void Start()
    {
        viewModel = Main.GetView<GridTimePModel>();
        viewModel.expanded.Bind(OnExpandedChanged);
    }

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            viewModel.SetExpanded(false);
        }
    }

    private void OnExpandedChanged(bool isExpanded)
    {
        gameObject.SetActive(isExpanded);
    }

    private void OnBtnTriggered(GridTimeButton gridTimeButton)
    {
        viewModel.SetValue(gridTimeButton.value);
    }
}
