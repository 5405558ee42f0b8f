/*
 * Resolves the game actor behind a hit area from the object in tileInstanceOrGraphic. It first
 * tries an IActorInstance component with a non-null Actor, then falls back to an ITileGraphic's
 * tile. It returns null when no object is set and throws when neither component is found.
 */
using System;
using UnityEngine;

public class ActorLocator : MonoBehaviour {
    [UnityEngine.Serialization.FormerlySerializedAs("isInteractable")]
    public bool isHitAreaInteractableElement = false;

    public bool hasCustomCursor = false;
    public CursorIcons customCursor;
    public GameObject tileInstanceOrGraphic;

    public IActor GetActor()
    {
        if(tileInstanceOrGraphic == null) { return null; }

        var actorInst = tileInstanceOrGraphic.GetComponent<IActorInstance>();
        if(actorInst != null)
        {
            var actor = actorInst.Actor;
            if(actor != null)
            {
                return actor;
            }
        }

        var graphic = tileInstanceOrGraphic.GetComponent<ITileGraphic>();
        if(graphic != null)
        {
            // The null-conditional chain returns null when the graphic has no behaviour or tile,
            // instead of reaching the exception.
            return graphic?.TileBehaviour?.Tile;
        }

        throw new Exception($"Could not find actor in from graphic tile instnace. Ensure {name} on {tileInstanceOrGraphic} is configured properly. ");
    }
}
