using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tile for one track, using an inspector-assigned view model. It shows the select button once the
/// track is created and the add button before that, with a ring while the track is selected. Both
/// tiles take the track definition's color. Picking an instrument from the list, hidden at start,
/// adds a track of that module type, assigns it and hides the list.
/// </summary>
public class InfoTrackView : MonoBehaviour
{
    public InfoTrackPModel viewModel;
    public TrackDefinitionCollection trackDefs;
    public Button selectTrackButton;
    public Button addTrackButton;
    public Image selectTrackBg;
    public Image addTrackBg;
    public Image selectionRing;
    public MixerInstrumentSelectList instrumentList;
    
    private void Awake()
    {
        viewModel.selected.Bind(OnSelectedChanged);
        viewModel.created.Bind(OnTrackCreatedChanged);
        
        // Set look
        TrackDefinition trackDef = trackDefs.GetTrackDefinition(viewModel.trackID);
        selectTrackBg.color = trackDef.tileColor;
        addTrackBg.color = trackDef.tileColor;
     
        selectTrackButton.onClick.AddListener(OnSelectClicked);
        addTrackButton.onClick.AddListener(OnAddTrackClicked);
        
        instrumentList.SetVisible(false);
        instrumentList.Triggered += OnInstrumentClicked;
    }

    private void OnSelectedChanged(bool isSelected)
    {
        selectionRing.gameObject.SetActive(isSelected);
    }

    private void OnTrackCreatedChanged(bool isCreated)
    {
        addTrackButton.gameObject.SetActive(!isCreated);
        selectTrackButton.gameObject.SetActive(isCreated);
    }

    private void OnSelectClicked()
    {
        viewModel.AssignTrackID();
    }

    private void OnAddTrackClicked()
    {
        viewModel.ShowMixerPanel();
    }

    private void OnInstrumentClicked(EnsembleManager.ModuleTypes moduleType)
    {
        // The order is: add the track, then assign its id, then hide the list.
        viewModel.AddNewTrack(moduleType);
        viewModel.AssignTrackID();
        instrumentList.SetVisible(false);
    }
}
