/*
 * A mixer toggle button whose background colors follow its own on state and whose label color
 * reflects both that state and whether its channel is selected.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MixerSelecteableButton : MonoBehaviour
{
	public Button button;
	public Image bg;
	public TextMeshProUGUI label;
	public Color colorSelected;
	public Color colorChannelSelected;
	public Color colorDeselected;
	public Color bgColorSelected;
	public Color bgColorDeselected;
	
	public Color bgColorSelectedHighlighted;
	public Color bgColorDeselectedHighlighted;
	public event Action Triggered;

	bool btnSelected;
	bool channelSelected;

	void Awake()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(OnButtonClicked);
	}
	
	public void SetSelected(bool selected)
	{
		// ColorBlock is a struct, so it is copied, edited and assigned back.
		var cols = button.colors;
		cols.normalColor = selected ? bgColorSelected : bgColorDeselected;
		cols.highlightedColor = selected ? bgColorSelectedHighlighted : bgColorDeselectedHighlighted;
		button.colors = cols;

		btnSelected = selected;
		RedrawLabel();
	}

	public void SetChannelSelected(bool isSelected)
	{
		channelSelected = isSelected;
		RedrawLabel();
	}

	public void RedrawLabel()
	{
		// Own selection wins over channel selection: selected gives colorSelected, otherwise a
		// selected channel gives colorChannelSelected, otherwise colorDeselected.
		if (btnSelected)
		{
			label.color = colorSelected;
		}
		else if (channelSelected)
		{
			label.color = colorChannelSelected;
		}
		else
		{
			label.color = colorDeselected;
		}
	}

	void OnButtonClicked()
	{
		Triggered.Dispatch();
	}
}
