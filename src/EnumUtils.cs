using System;
using System.Collections.Generic;

/// <summary>
/// Enum names and values by type, as used for saving kinds, scales and level types as text.
/// </summary>
public static class EnumUtils
{
    /// <summary>
    /// The member's name; a value with no member of its own gives its number as text.
    /// </summary>
    public static string GetName<T>(T value) where T : struct, IConvertible
    {
        string name = Enum.GetName(typeof(T), value);
        return name ?? value.ToString();
    }

    /// <summary>
    /// The member with this name (or number). An unknown name throws an ArgumentException.
    /// </summary>
    public static T Parse<T>(string name) where T : struct, IConvertible
    {
        return (T)Enum.Parse(typeof(T), name);
    }

    /// <summary>
    /// Every member in declaration value order.
    /// </summary>
    public static List<T> GetEnumList<T>() where T : struct, IConvertible
    {
        var list = new List<T>();
        foreach (T value in Enum.GetValues(typeof(T)))
        {
            list.Add(value);
        }
        return list;
    }
}
