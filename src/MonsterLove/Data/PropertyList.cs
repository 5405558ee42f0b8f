/*
 * A list whose value is the list itself, so anything watching it is told when items are added,
 * removed, cleared or edited. Each entry sits in a PropertyListItem wrapper. The list subscribes
 * to an item's Changed event on Add and unsubscribes when the item leaves, so edits to a single
 * item show up as one list change. Removed items are killed and parked in a pool, and Add reuses
 * them before it creates new ones.
 */
using System.Collections.Generic;

namespace MonsterLove.Data
{
    public class PropertyList<T> : PropertyStore<PropertyList<T>>
    {
        List<PropertyListItem<T>> list;
        /// <summary>
        /// Holds killed wrappers; Add takes from it before allocating a new one.
        /// </summary>
        Queue<PropertyListItem<T>> pool;

        public PropertyList()
        {
            list = new List<PropertyListItem<T>>();
            pool = new Queue<PropertyListItem<T>>();
            // Makes the value of the inherited store the list itself.
            value = this;
            ValueGetter = DefaultGetter;
            ValueSetter = DefaultSetter;
        }

        public void Add(T item)
        {
            PropertyListItem<T> itm;
            // A pooled wrapper was reset by Kill, so its Value must be overwritten with the new
            // item.
            if (pool.Count > 0)
            {
                itm = pool.Dequeue();
                itm.Value = item;
            }
            else
                itm = new PropertyListItem<T>(item);

            itm.Changed += OnItemChanged;
            list.Add(itm);
            BroadcastChange();
        }

        public void Remove(T item)
        {
            // Only the first match is removed, using the default equality for T; with no match
            // nothing changes and nothing is broadcast.
            for (int i = 0; i < list.Count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(list[i].Value, item))
                {
                    var itm = list[i];
                    list.Remove(itm);
                    // Unsubscribes before Kill and pooling, so the parked wrapper can no longer
                    // trigger list broadcasts.
                    itm.Changed -= OnItemChanged;
                    itm.Kill();
                    pool.Enqueue(itm);
                    BroadcastChange();
                    return;
                }
            }
        }
        public void Clear()
        {
            // Walks from the end so removing each item leaves earlier indices unchanged; it
            // broadcasts once at the end, even for an empty list.
            for (int i = list.Count - 1; i > -1; i--)
            {
                var item = list[i];
                list.Remove(item);
                item.Changed -= OnItemChanged;
                item.Kill();
                pool.Enqueue(item);
            }
            BroadcastChange();
        }

        public int Count => list.Count;

        public T this[int i]
        {
            get => list[i].Value;
            set
            {
                // A wrapper already in the slot takes the value itself; a null slot is given a new
                // wrapper and a broadcast.
                if (list[i] != null)
                    list[i].Value = value;
                else
                {
                    list[i] = new PropertyListItem<T>(value);
                    BroadcastChange();
                }
            }
        }

        protected void OnItemChanged(T item) => BroadcastChange();
    }
}
