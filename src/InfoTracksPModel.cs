/*
 * Follows the active selection and binds selectedTrackID to the selected actor's TrackID. Child
 * InfoTrackPModel instances compare that id against their own to show which slot is selected.
 */
using MonsterLove.Data;
using System.Collections.Generic;
using UnityEngine;

public class InfoTracksPModel : MonoBehaviour
{
	public PropertyStore<bool> visible = new PropertyStore<bool>(false);
	public PropertyStore<int> selectedTrackID = new PropertyStore<int>(-1);

	public ToolbarPModel toolbarPModel;

	private List<InfoTrackPModel> childModels = new List<InfoTrackPModel>(4);
	private DrawManager drawManager;
	private IActor selectedActor;

	void Start()
	{
		this.drawManager = Main.GetManager<DrawManager>();

		this.drawManager.activeSelection.Bind(OnSelectionChanged);
	}

    public void ShowMixerPanel(int channelId)
    {
		this.toolbarPModel.ShowMixerWithChannel(channelId);
    }

    public void Register(InfoTrackPModel childModel)
	{
		childModels.Add(childModel);
	}

	private void OnSelectionChanged(IActor selected)
	{
		// unbind from last one
		if (this.selectedActor != null)
		{
			// The old actor must be unbound first, or its track id would keep writing into
			// selectedTrackID.
			this.selectedActor.TrackID.Unbind(this.selectedTrackID);
		}

		this.selectedActor = selected;

		// bind to new source
		if (this.selectedActor != null)
		{
			this.visible.Value = true;

			selected.TrackID.Bind(this.selectedTrackID);
		}
		else
		{
			this.visible.Value = false;
			// -1 matches no slot, so every child shows as unselected.
			this.selectedTrackID.Value = -1;
		}
	}
}
