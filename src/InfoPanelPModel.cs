/*
 * Drives the info panel's state. The panel is shown only while the toolbar has no tool selected.
 * Its enable flags and track ID follow whichever actor the draw manager reports as selected. Start
 * subscribes to the draw manager's activeSelection and the toolbar's selectedState, so both
 * handlers run on changes after Start. The selected actor's TrackID store is bound into trackID
 * and unbound again when the selection moves, so only one actor feeds the panel at a time.
 */
using MonsterLove.Data;
using UnityEngine;

public class InfoPanelPModel : MonoBehaviour
{
    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<bool> trackEnabled = new PropertyStore<bool>(false);
    public PropertyStore<bool> notesEnabled = new PropertyStore<bool>(false);
    public PropertyStore<bool> triggerEnabled = new PropertyStore<bool>(false);
    public PropertyStore<bool> countEnabled = new PropertyStore<bool>(false);
    public PropertyStore<int> trackID = new PropertyStore<int>(0);
    public PropertyStore<string> triggerID = new PropertyStore<string>("A");
    public PropertyStore<int> countID = new PropertyStore<int>(1);

    public ToolbarPModel toolbarPModel;

    private DrawManager drawManager;
    /// <summary>
    /// Actor whose TrackID is currently bound into trackID. It is kept so that binding can be
    /// undone on the next selection change.
    /// </summary>
    private IActor selected;

    private void Start()
    {
        drawManager = Main.GetManager<DrawManager>();
        drawManager.activeSelection.Bind(OnTileSelectionChanged);

        toolbarPModel.selectedState.Bind(OnEditorSelectionChanged);
    }

    private void OnEditorSelectionChanged(ToolbarPModel.ToolbarStates state)
    {
        visible.Value = (state == ToolbarPModel.ToolbarStates.Nil);
    }

    private void OnTileSelectionChanged(IActor actor)
    {
        // Unbind the outgoing actor first; otherwise it would keep writing into trackID after
        // another actor, or nothing, is selected.
        if (selected != null)
        {
            selected.TrackID.Unbind(trackID);
        }

        selected = actor;

        // A null actor clears the selection. trackID is then left unbound, and the enable flags
        // keep their last values.
        if (selected != null)
        {
            selected.TrackID.Bind(trackID);

            switch (actor.ActorType)
            {
                // Nodes expose both track and notes, and triggers are switched off.
                case ActorTypes.Node:
                    trackEnabled.Value = true;
                    notesEnabled.Value = true;
                    triggerEnabled.Value = false;
                    break;

                case ActorTypes.Tile:
                    trackEnabled.Value = true;
                    notesEnabled.Value = false;

                    switch (actor.GetActorAs<Tile>().TileType)
                    {
                        case Tile.Types.Blank:
                        case Tile.Types.Sync:
                        case Tile.Types.Send:
                        case Tile.Types.Recieve:
                        case Tile.Types.Count:
                        case Tile.Types.Kill:
                        case Tile.Types.Loop:
                        case Tile.Types.Out:
                        case Tile.Types.Cooldown:
                        case Tile.Types.Timer:
                        case Tile.Types.Teleport:
                        case Tile.Types.Scaffold:
                        case Tile.Types.Switch:
                        case Tile.Types.Transistor:
                        case Tile.Types.Programmer:
                        case Tile.Types.Trigger:
                        case Tile.Types.State:
                        case Tile.Types.Random:
                            break;
                    }
                    break;
                
                // Any other actor type only logs an error, and the enable flags stay as they were
                // for the previous selection.
                default:
                    Debug.LogError("InfoPanelPModel.OnSelectionChanged - actor type not supported: " + actor.ActorType.ToString());
                    break;
            }
        }
    }
}
