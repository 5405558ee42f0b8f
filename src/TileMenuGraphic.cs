using UnityEngine;
using TMPro;
using DG.Tweening;
using I2.Loc;
using UnityEngine.EventSystems;

/// <summary>
/// The menu button to open the community browser in edit mode.
/// This not an interactive tile and can only be triggered by pointer events.
/// </summary>
public class TileMenuGraphic : MonoBehaviour, ITileGraphic, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public TextMeshProUGUI text;
    public Vector3 overOffset;



    // =============
    // === TILES ===
    // =============
    
    Vector3 textStartPos;
    TileMenuBehaviour behaviour;
    Localize localize;



    /// <summary>
    /// Called on attached to a tile.
    /// </summary>
    public void OnAttach(Tile tile)
    {
        // Cached once here because OnLabelChanged may fire from the Bind below before any later
        // setup.
        localize = text.GetComponent<Localize>();

        // Assumes the tile carries a TileMenuBehaviour; any other behaviour leaves this null and
        // the Bind below throws.
        behaviour = tile.Behaviour as TileMenuBehaviour;
        behaviour.locID.Bind(OnLabelChanged);
        
        // Rest position that hover offsets from and OnRemove restores; it is captured at attach
        // time, so moving the tile afterwards shifts the base.
        textStartPos = text.transform.position;
    }

    public ITileBehaviour TileBehaviour => behaviour;


    /// <summary>
    /// Called when the graphic is detached from the tile or the tile is removed from the network.
    /// </summary>
    public void OnRemove(Tile tile)
    {
        // Unbinds the same handler bound in OnAttach so a removed graphic stops receiving label
        // changes.
        behaviour.locID.Unbind(OnLabelChanged);
        text.transform.position = textStartPos;
    }


    /// <summary>
    /// This is an interactive tile that uses Unity Pointer Events so these methods don't do anything but are required by the inheritance.
    /// </summary>
    public void OnClicked()
    {
    }


    /// <summary>
    /// This is an interactive tile that uses Unity Pointer Events so these methods don't do anything but are required by the inheritance.
    /// </summary>
    public void OnRub()
    {
    }






    public void OnLabelChanged(string locID)
    {
        localize.SetTerm(locID);
    }



    public void OnPointerEnter(PointerEventData eventData)
    {
        // Offset is added to the stored start, not the current position, so repeated enters never
        // accumulate.
        text.transform.position = textStartPos + overOffset;
    }



    public void OnPointerDown(PointerEventData eventData)
    {
        // Browse mode opens the community browser rather than switching view; every other mode is
        // passed straight to SetViewMode.
        if (behaviour.viewMode.Value == ViewController.Modes.Browse)
        {
            Main.GetView<ViewController>().OpenCommunityBrowser();
        }
        else
        {
            Main.GetView<ViewController>().SetViewMode(behaviour.viewMode.Value, true);
        }
    }



    public void OnPointerExit(PointerEventData eventData)
    {
        text.transform.position = textStartPos;
    }
}
