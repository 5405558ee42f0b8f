/*
 * Tracks which keys are filtered on a message bus, with one reference count per key and a list of
 * the keys currently in use. AddFilter and RemoveFilter keep that count, and queries check the
 * filtered keys against the bus's current messages.
 */
using System.Collections.Generic;
using System;
public class MessageBusMask<T, U> where T: IComparable
{
    public MessageBusMask(MessageBus<T> messageBus)
    {
        bus = messageBus;
    }
    /// <summary>
    /// An owner registers at most one filter. A second call with the same owner is ignored, even
    /// for a different key. A key joins the list when its count goes from 0 to 1.
    /// </summary>
    public void AddFilter(U owner, T key)
    {
        if (!owners.Contains(owner))
        {
            owners.Add(owner);
            if (!count.ContainsKey(key))
            {
                count.Add(key, 0);
            }
            count[key]++;

            if (count[key] == 1)
            {
                set.Add(key);
            }
        }
    }
    /// <summary>
    /// Only owners that were registered change the count. The key leaves the list once its count
    /// drops below 1.
    /// </summary>
    public void RemoveFilter(U owner, T key)
    {
        if (owners.Remove(owner))
        {
            if (!count.ContainsKey(key))
            {
                return;
            }
            count[key]--;
            if (count[key] < 1)
            {
                set.Remove(key);
            }
        }
    }

    /// <summary>
    /// Looks only at keys in the list and skips any that compare equal to the given key. It returns
    /// true as soon as one of them is present in the bus this step.
    /// </summary>
    public bool HasAnyOtherMessage(T key)
    {
        for (int i=0; i<set.Count; i++)
        {
            var filterKey = set[i];
            if (filterKey.CompareTo(key) != 0)
            {
                if (bus.HasMessage(filterKey))
                {
                    return true;
                }
            }

        }
        return false;
    }

    public bool HasFilter(T key)
    {
        if (count.TryGetValue(key, out int filterCount))
        {
            if (filterCount > 0)
            {
                return true;
            }

        }
        return false;
    }

    private MessageBus<T> bus = null;
    private HashSet<U> owners = new HashSet<U>();
    private Dictionary<T, int> count = new Dictionary<T,int>();
    private List<T> set = new List<T>();

}
