/*
 * One button per track slot, identified by trackID. It registers with InfoTracksPModel and marks
 * itself selected when the selected actor's track id matches. created follows track add and delete
 * events. The slot can assign its track to the selection's island, add a track in that slot or
 * open the mixer for it.
 */
using Cadence;
using MonsterLove.Data;
using UnityEngine;

public class InfoTrackPModel : MonoBehaviour
{
	public PropertyStore<bool> selected = new PropertyStore<bool>(false);
	public PropertyStore<bool> created = new PropertyStore<bool>(false);

	private InfoTracksPModel parentModel;

	public int trackID;

	private TrackManager trackManager;
	private DrawManager drawManager;

	void Awake() 
	{
		this.parentModel = Main.GetView<InfoTracksPModel>();
		// Registration happens in Awake, so the parent holds every slot before any Start runs.
		this.parentModel.Register(this);

		this.parentModel.selectedTrackID.Bind(OnSelectedTrackID);
	}

	void Start()
	{
		this.drawManager = Main.GetManager<DrawManager>();

		this.trackManager = Main.GetManager<TrackManager>();
		this.trackManager.TrackAdded += OnTrackAdded;
		this.trackManager.TrackDeleted += OnTrackDeleted;

		// Tracks that exist before the subscription are replayed, so created is correct from the
		// start.
		for(int i = 0; i < this.trackManager.Tracks.Count; i++)
		{
			OnTrackAdded(this.trackManager.Tracks[i]);
		}
	}

    public void AssignTrackID()
    {
		if(this.drawManager.activeSelection.Value != null)
		{
			// The whole island of the selected actor gets the track id, not just the actor.
			this.drawManager.activeSelection.Value.Island.SetTrackID(trackID);

			// select this track now
			this.trackManager.SelectTrack(trackManager.FindTrackByID(trackID));
		}
    }

    public void AddNewTrack(EnsembleManager.ModuleTypes moduleType)
	{
		this.trackManager.AddTrack(moduleType, trackID);
	}

	public void ShowMixerPanel()
	{
		this.parentModel.ShowMixerPanel(trackID);
	}

	private void OnSelectedTrackID(int trackID)
	{
		this.selected.Value = this.trackID == trackID;
	}

    private void OnTrackAdded(Track track)
    {
		if(track.trackID == this.trackID)
		{
			this.created.Value = true;
		}
    }

	private void OnTrackDeleted(Track track, bool onTeardown)
	{
		if (track.trackID == this.trackID)
		{
			this.created.Value = false;
		}
	}
}
