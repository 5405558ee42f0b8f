/*
 * Binds one mixer channel row to its view model: visibility, the add-track button versus the
 * active panel, solo and mute highlighting, selection and the instrument icon. Clicks on the
 * channel tab and the solo and mute buttons are forwarded to the view model as select and toggle
 * requests. Colors and the numbered label come from the channel index.
 */
using MonsterLove.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MixerChannelView: MonoBehaviour
{
	public TrackDefinitionCollection trackDefs;
	public ResourceIdentifier id;
	[HideInInspector]
	public MixerChannelPModel viewModel;
	
	/// <summary>
	/// Zero-based channel index; it indexes trackDefs.definitions and is shown one-based, so
	/// channel 0 is labelled "1.".
	/// </summary>
	public int channel;

	public DropdownLabelView presetSelect;
	public MixerChannelAnim channelButton;
	public TextMeshProUGUI channelLabel;
	public Image instrIcon;
	public Button addTrackButton;
	public GameObject activePanel;
	public MixerSelecteableButton soloButton;
	public MixerSelecteableButton muteButton;
	public Image dropDownBgImage;
	public Image activeSep;

	void Awake()
	{
		channelButton.Triggered += OnChannelTriggered;
		soloButton.Triggered += OnSoloTriggered;
		muteButton.Triggered += OnMuteTriggered;
		
		viewModel = Main.GetView<MixerChannelPModel>(id);
		viewModel.visible.Bind(OnVisibleChanged);
		viewModel.addButtonVisible.Bind(OnAddButtonVisibleChanged);
		viewModel.soloActive.Bind(OnSoloActiveChanged);
		viewModel.muteActive.Bind(OnMuteActiveChanged);
		viewModel.selected.Bind(OnSelectedChanged);
		viewModel.icon.Bind(OnIconChanged);
		
		dropDownBgImage.color = trackDefs.definitions[channel].tileColor;
		activeSep.color = trackDefs.definitions[channel].tileColor;
		channelLabel.text = $"{channel+1}.";
	}

	void OnSelectedChanged(bool isSelected)
	{
		// Both buttons learn the channel selection so their labels can use the channel-selected
		// color when not themselves active.
		soloButton.SetChannelSelected(isSelected);
		muteButton.SetChannelSelected(isSelected);
	}

	void OnMuteActiveChanged(bool isActive)
	{
		muteButton.SetSelected(isActive);
	}

	void OnSoloActiveChanged(bool isActive)
	{
		soloButton.SetSelected(isActive);
	}

	void OnIconChanged(Sprite icon)
	{
		if (instrIcon != null)
		{
			instrIcon.sprite = icon;
		}
	}

	void OnAddButtonVisibleChanged(bool isVisible)
	{
		// The add button and the active panel are opposites: showing the add button hides the
		// active panel.
		if (addTrackButton != null)
		{
			addTrackButton.gameObject.SetActive(isVisible);
		}

		if (activePanel != null)
		{
			activePanel.gameObject.SetActive(!isVisible);
		}
	}

	void OnVisibleChanged(bool isVisible)
	{
		gameObject.SetActive(isVisible);
	}

	void OnDeleteTriggered()
	{
		viewModel.DeleteTrack();
	}

	void OnChannelTriggered()
	{
		viewModel.SelectTrack();
	}

	void OnSoloTriggered()
	{
		viewModel.ToggleSolo();
	}

	void OnMuteTriggered()
	{
		viewModel.ToggleMute();
	}
}
