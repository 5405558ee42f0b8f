using System;
using System.Collections.Generic;

/// <summary>
/// ForEach on any sequence (dictionaries included), as List has it.
/// </summary>
public static class EnumerableExtensions
{
	public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
	{
		foreach (var item in items)
		{
			action(item);
		}
	}
}
