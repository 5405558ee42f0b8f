/*
 * Shows the song settings panel according to the toolbar model's flag and clears that flag when
 * the close button is triggered.
 */
using UnityEngine;

public class SongSettingsView : MonoBehaviour
{
	public ButtonTrigger closeButton;
	
	private ToolbarPModel toolbarPModel;

	void Awake()
	{
		closeButton.Triggered += OnCloseTriggered;
		toolbarPModel = Main.GetView<ToolbarPModel>();
		toolbarPModel.songSettingsVisible.Bind(OnVisibleChanged);
	}

	void OnEnable()
	{
		// Re-applies the current flag whenever the object is enabled, so enabling it while the
		// flag is false deactivates it again.
		OnVisibleChanged(toolbarPModel.songSettingsVisible.Value);
	}


	public void OnVisibleChanged(bool isVisible)
	{
		gameObject.SetActive(isVisible);
	}

	void OnCloseTriggered()
	{
		toolbarPModel.SetSongSettingsVisible(false);
	}
}
