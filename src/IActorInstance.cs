using UnityEngine;

/// <summary>
/// The scene object that shows an actor (NodeInstance, TileInstance).
/// </summary>
public interface IActorInstance
{
    IActor Actor { get; }
    Transform Transform { get; }

    Vector3 GetEdgeAnchorPos(Edge edge);
    void OnClicked(bool isInteractableElement);
    void OnRub();
    void SetDragPosition(Vector3 position);
}
