using System;
using System.Collections.Generic;

namespace MonsterLove.Data
{
    /// <summary>
    /// A value that tells its listeners about every set, even a set to the same value. Handlers
    /// bound with Bind hear the current value at once; stores bound with Bind follow this one.
    /// </summary>
    public class PropertyStore<T>
    {
        public event Action<T> Changed;

        protected Func<T> ValueGetter;
        protected Action<T> ValueSetter;

        protected T value;

        List<PropertyStore<T>> targets;
        bool broadcasting;

        public PropertyStore() : this(default(T)) { }

        public PropertyStore(T defaultValue)
        {
            value = defaultValue;
            ValueGetter = DefaultGetter;
            ValueSetter = DefaultSetter;
        }

        public T Value
        {
            get { return ValueGetter(); }
            set { ValueSetter(value); }
        }

        protected T DefaultGetter()
        {
            return value;
        }

        protected void DefaultSetter(T newValue)
        {
            value = newValue;
            BroadcastChange();
        }

        /// <summary>
        /// Stores the value without telling listeners or bound stores.
        /// </summary>
        public void SetValueSilently(T newValue)
        {
            value = newValue;
        }

        /// <summary>
        /// Tells the Changed listeners, then the bound stores, the current value.
        /// </summary>
        protected void BroadcastChange()
        {
            T current = ValueGetter();
            bool outer = !broadcasting;
            broadcasting = true;
            try
            {
                Changed?.Invoke(current);

                if (targets != null && targets.Count > 0)
                {
                    // A copy, so a handler that binds or unbinds does not upset this pass.
                    var copy = targets.ToArray();
                    for (int i = 0; i < copy.Length; i++)
                    {
                        // A store already broadcasting is part of a binding loop; it is skipped to
                        // stop the loop.
                        if (copy[i] == null || copy[i].broadcasting) continue;
                        copy[i].Value = current;
                    }
                }
            }
            finally
            {
                if (outer) broadcasting = false;
            }
        }

        /// <summary>
        /// Subscribes the handler and calls it at once with the current value. Binding the same
        /// handler twice subscribes it twice.
        /// </summary>
        public void Bind(Action<T> onChange)
        {
            Changed += onChange;
            onChange(ValueGetter());
        }

        public void Unbind(Action<T> onChange)
        {
            Changed -= onChange;
        }

        /// <summary>
        /// The target takes this store's value now and on every later set.
        /// </summary>
        public void Bind(PropertyStore<T> target)
        {
            if (target == null) return;
            if (targets == null) targets = new List<PropertyStore<T>>();
            targets.Add(target);
            target.Value = ValueGetter();
        }

        public void Unbind(PropertyStore<T> target)
        {
            if (targets == null) return;
            targets.Remove(target);
        }

        /// <summary>
        /// Drops every handler and every bound store.
        /// </summary>
        public void UnbindAll()
        {
            Changed = null;
            if (targets != null) targets.Clear();
        }

        public static implicit operator T(PropertyStore<T> store)
        {
            return store == null ? default(T) : store.Value;
        }

        public override string ToString()
        {
            T current = ValueGetter();
            // A store whose value is itself (PropertyList) would recurse here.
            if (current == null) return string.Empty;
            if (ReferenceEquals(current, this)) return base.ToString();
            return current.ToString();
        }
    }
}
