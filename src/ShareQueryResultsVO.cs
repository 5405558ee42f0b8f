/*
 * Carries share query results as two integer counts plus an item list.
 */
using System.Collections.Generic;

public class ShareQueryResultsVO
{
    public int totalItems;
    public int numberItems;
    /// <summary>
    /// Starts as an empty list, not null.
    /// </summary>
    public List<ShareQueryItemResultVO> items = new List<ShareQueryItemResultVO>();
}
