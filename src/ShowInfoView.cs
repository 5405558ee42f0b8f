/*
 * Keeps a child selectable button in step with the view model's show-info flag, toggles that flag
 * when clicked, and follows the model's visibility.
 */
using UnityEngine;

public class ShowInfoView:MonoBehaviour
{
	private ShowInfoPModel viewModel;
	
	SimpleSelectableBtn button;

	void Awake()
	{
		button = GetComponentInChildren<SimpleSelectableBtn>();
		button.Triggered += OnTriggered;
	}

	void Start()
	{
		viewModel = Main.GetView<ShowInfoPModel>();
		viewModel.showInfo.Bind(OnShowInfoChanged);
		viewModel.visible.Bind(OnVisibleChanged);
	}

	void OnVisibleChanged(bool isVisible)
	{
		gameObject.SetActive(isVisible);
	}

	void OnShowInfoChanged(bool isShown)
	{
		button.Selected = isShown;
	}

	void OnTriggered()
	{
		viewModel.ToggleShowInfo();
	}

}
