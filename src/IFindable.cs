using System;

/// <summary>
/// An item that can be looked up by its Identity uid; it raises FindableDestroyed so the lookup can drop it.
/// </summary>
public interface IFindable
{
    event Action<IFindable> FindableDestroyed;
}
