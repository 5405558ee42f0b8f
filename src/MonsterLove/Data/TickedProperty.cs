/*
 * Holds a value with two views. Value changes as soon as SetValue is called, but ValueReal only
 * advances when Update gets a tick whose RealTick has reached the tick a queued value was set for.
 * Each view dispatches its own event through getter and setter delegates, which subclasses may
 * replace. Reset clears the queue and sets both views at once.
 */
using System.Collections.Generic;
using System;

namespace MonsterLove.Data
{
	public class TickedProperty<T>
	{
		public event Action<T> Changed;
		protected Func<T> ValueGetter;
		protected Func<T> ValueGetterReal;
		protected Action<T> ValueSetter;
		protected Action<T> ValueSetterReal;
		public event Action<T> ChangedReal;

		protected T value;
		protected T valueReal;
		protected Tick tick;

		protected Queue<KeyValuePair<Tick, T>> values = new Queue<KeyValuePair<Tick, T>>();

		public TickedProperty( T defaultValue )
		{
			ValueGetter = DefaultGetter;
			ValueSetter = DefaultSetter;
			
			ValueGetterReal = DefaultGetterReal;
			ValueSetterReal = DefaultSetterReal;
			Reset( defaultValue );
		}
		public TickedProperty(  )
		{
			ValueGetter = DefaultGetter;
			ValueSetter = DefaultSetter;

			ValueGetterReal = DefaultGetterReal;
			ValueSetterReal = DefaultSetterReal;
			Reset( default(T) );
		}

		protected T DefaultGetter()
		{
			return value;
		}
		
		protected T DefaultGetterReal()
		{
			return valueReal;
		}

		protected void DefaultSetter( T newValue )
		{
			value = newValue;
			Changed.Dispatch( value );
		}

		protected void DefaultSetterReal( T newValue )
		{
			valueReal = newValue;
			ChangedReal.Dispatch( valueReal );
		}

		public T Value { get{ return ValueGetter(); } }
		public T ValueReal { get{ return ValueGetterReal(); } }

		public void Reset( T value )
		{
			values.Clear();
			ValueSetter(value);
			ValueSetterReal(value);
		}

		public void SetValue( T newValue, Tick tick )
		{
			var pair = new KeyValuePair<Tick, T>( tick, newValue );
			// The value is queued for the real view and shown on the immediate view at once.
			values.Enqueue( pair );
			ValueSetter(newValue);
		}

		public void Update( Tick tick )
		{
			// Queued values apply in order. With values at ticks 3 and 5 and RealTick 4, only the
			// tick-3 value moves into ValueReal, and the tick-5 one stays queued.
			while( values.Count > 0 && values.Peek().Key.tickTime <= tick.RealTick ) {
				var pair = values.Dequeue();
				ValueSetterReal(pair.Value);
			}
		}

		public virtual void Bind( Action<T> onChange )
		{
			// Unbinding first keeps a repeated Bind from subscribing the handler twice, and the
			// handler then gets the current value at once.
			Unbind( onChange );
			Changed += onChange;
			onChange( value );
		}

		public virtual void BindReal( Action<T> onChange )
		{
			// The same rule as Bind, applied to the real view.
			UnbindReal( onChange );
			ChangedReal += onChange;
			onChange( valueReal );
		}

		public void Unbind( Action<T> onChange )
		{
			Changed -= onChange;
		}

		public void UnbindReal( Action<T> onChange )
		{
			ChangedReal -= onChange;
		}
	}
}
