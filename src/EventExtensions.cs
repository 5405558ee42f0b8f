using System;

/// <summary>
/// Null-safe raising of Action events: an event with no listeners is a null delegate, and
/// Dispatch on it does nothing.
/// </summary>
public static class EventExtensions
{
    public static void Dispatch(this Action action)
    {
        if (action != null) action();
    }

    public static void Dispatch<T>(this Action<T> action, T arg)
    {
        if (action != null) action(arg);
    }

    public static void Dispatch<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null) action(arg1, arg2);
    }
}
