/*
 * Wires every active ShareToBtn beneath it to publish its target through the view model, and
 * follows the model's visibility.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShareToView : MonoBehaviour
{
	private ShareToPModel viewModel;
	private List<ShareToBtn> buttons;

	void Awake()
	{
		buttons = new List<ShareToBtn>();
		GetComponentsInChildren(buttons);
		for (int i = 0; i < buttons.Count; i++)
		{
			buttons[i].Triggered += OnButtonTriggered;
		}
	}
	
	/// <summary>
	/// The model is fetched and bound again on every enable, not once.
	/// </summary>
	void OnEnable()
	{
		viewModel = Main.GetView<ShareToPModel>();
		
		viewModel.visible.Bind(OnVisibleChanged);
	}

	void OnVisibleChanged(bool isVisible)
	{
		gameObject.SetActive(isVisible);
	}
	
	void OnButtonTriggered(ShareToPModel.Targets target)
	{
		viewModel.Publish(target);
	}

}
