/*
 * Adds an icon to a sibling DropdownLabelView, bound to the preset view model's icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class PresetLabelView:MonoBehaviour
{
	public Image icon;
	private DropdownLabelView view;
	private PresetSelectPModel presetSelectPModel;

	void Start()
	{
		// Runs in Start so the sibling's Awake has already fetched its view model.
		view = GetComponent<DropdownLabelView>();
		presetSelectPModel = view.viewModel as PresetSelectPModel;
		presetSelectPModel.icon.Bind(OnIconChanged);
		
	}

	void OnIconChanged(Sprite sprite)
	{
		icon.sprite = sprite;
	}

}
