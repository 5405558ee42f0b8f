/*
 * A single list entry whose Kill sends out the current value on Killed, then resets it to the
 * default.
 */
using System;

namespace MonsterLove.Data
{
    public class PropertyListItem<T> : PropertyStore<T>
    {
        public Action<T> Killed;

        public PropertyListItem(T defaultValue) : base(defaultValue) { }

        public void Kill()
        {
            Killed.Dispatch(value);
            value = default(T);
        }
    }
}
