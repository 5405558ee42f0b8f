/*
 * Connects the gallery panel's dropdowns and close controls to the gallery model. On Awake it
 * binds visibility and the date-enabled flag to the GameObject and the date container. Dropdown
 * choices are read from a data component on the selected item and passed to the model.
 */
using UnityEngine;

public class GalleryView : MonoBehaviour
{
	public CadenceDropdown sourceDropdown;
	public CadenceDropdown filterDropdown;
	public CadenceDropdown dateDropdown;
	public GameObject dateContainer;
	public ButtonTrigger closeButton;
	public PointerTrigger overlay;

	GalleryPModel viewModel;

	void Awake()
	{
		viewModel = Main.GetView<GalleryPModel>();
		viewModel.visible.Bind(OnVisibleChanged);
		viewModel.dateEnabled.Bind(OnDateEnabledChanged);
		sourceDropdown.Triggered += OnSourceTriggered;
		filterDropdown.Triggered += OnFilterTriggered;
		dateDropdown.Triggered += OnDateTriggered;
		closeButton.Triggered += OnCloseTriggered;
		// The close button and a trigger on the overlay both hide the panel. Hiding works through
		// the model's visible property, which deactivates this GameObject.
		overlay.Triggered += OnCloseTriggered;
	}

	void OnVisibleChanged(bool isVisible)
	{
		gameObject.SetActive(isVisible);
	}

	void OnDateEnabledChanged(bool isEnabled)
	{
		dateContainer.gameObject.SetActive(isEnabled);
	}

	void OnSourceTriggered(CadenceDropdownItem item)
	{

	}

	void OnFilterTriggered(CadenceDropdownItem item)
	{
		var vo = item.GetComponent<GalleryFilterItemData>().data;
		viewModel.SetFilter(vo);
	}

	void OnDateTriggered(CadenceDropdownItem item)
	{
		var vo = item.GetComponent<GalleryDateItemData>().data;
		viewModel.SetDate(vo);
	}

	void OnCloseTriggered()
	{
		viewModel.SetVisible(false);
	}
}
