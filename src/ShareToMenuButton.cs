/*
 * Toggles the share-to view model's visibility on each click of the attached Button; viewModel is
 * not fetched here and must be set from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareToMenuButton : MonoBehaviour
{
	public ShareToPModel viewModel;
	private Button button;

	void Awake()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(OnButtonClicked);
	}

	void OnButtonClicked()
	{
		viewModel.ToggleVisible();
	}
}
