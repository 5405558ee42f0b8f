/*
 * Mirrors a dropdown view model's label text and color onto an optional label and background, and
 * toggles the model's expanded state when an attached Button is clicked.
 */
using MonsterLove.Data;
using UnityEngine;
using UnityEngine.UI;
using Views;

public class DropdownLabelView : MonoBehaviour
{
	public ResourceIdentifier id;
	[HideInInspector]
	public DropdownLabelPModel viewModel;
	public FallbackLabel label;
	public Image bg;
	
	Button button;

	void Awake()
	{
		button = GetComponent<Button>();
		// The Button is optional; without one this view only displays and never toggles.
		if (button != null)
		{
			button.onClick.AddListener(OnTriggered);
		}

		
		viewModel = Main.GetView <DropdownLabelPModel>(id);
		viewModel.label.Bind(OnLabelChanged);
		viewModel.color.Bind(OnColorChanged);
	}
	
	void OnLabelChanged(string text)
	{
		if (label != null)
		{
			label.Text = text;
		}
		
	}

	void OnExpandChanged(bool isExpanded)
	{
		
	}

	void OnColorChanged(Color color)
	{
		if (bg != null)
		{
			bg.color = color;
		}
	}

	void OnTriggered()
	{
		viewModel.ToggleExpanded();
	}
}
