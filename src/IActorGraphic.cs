/// <summary>
/// A type-specific graphic on an actor's instance, told when it is attached to or removed from an actor.
/// </summary>
public interface IActorGraphic
{
    void OnAttach(IActor actor);
    void OnRemove(IActor actor);
}
