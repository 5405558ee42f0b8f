/*
 * Holds ProgressGraphItem entries in a list, plus an integer index.
 */
using System.Collections.Generic;

public class ProgressGraph
{
    public int index = 0;
    /// <summary>
    /// Reads items each time, so it follows any replaced list.
    /// </summary>
    public int Count => items.Count;

    public List<ProgressGraphItem> items = new List<ProgressGraphItem>();



}
