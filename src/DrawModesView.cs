/*
 * Collects every DrawModeButton beneath it, inactive ones included, forwards their clicks to the
 * draw-mode view model as mode requests, and highlights the button whose mode matches the model's
 * current mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawModesView: MonoBehaviour
{
	DrawModePModel viewModel;
	List<DrawModeButton> buttons;
	void Awake()
	{
		viewModel = Main.GetView<DrawModePModel>();
		buttons = new List<DrawModeButton>();
		GetComponentsInChildren(true, buttons);
		for (int i = 0; i < buttons.Count; i++)
		{
			buttons[i].Triggered += OnTriggered;
		}

	}

	void Start()
	{
		viewModel.mode.Bind(OnModeChanged);
		viewModel.visible.Bind(OnVisibleChanged);
		
	}

	void OnVisibleChanged(bool visible)
	{
		gameObject.SetActive(visible);
	}
	void OnModeChanged(DrawManager.Modes newMode)
	{
		Debug.Log("View is seeing new mode "+newMode);
		foreach (var button in buttons)
		{
			// Every button is assigned, so the previously highlighted button is cleared.
			button.Selected = button.mode == newMode;
		}	
	}
	void OnTriggered(DrawManager.Modes mode)
	{
		viewModel.SetMode(mode);
	}
}
