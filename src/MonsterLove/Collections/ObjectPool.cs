using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MonsterLove.Collections
{
	/// <summary>
	/// Plain-object pool: items are made by the factory, handed out by GetItem and taken back by
	/// ReleaseItem. The pool grows by one item when every item is in use.
	/// </summary>
	public class ObjectPool<T>
	{
		List<ObjectPoolContainer<T>> list;
		Dictionary<T, ObjectPoolContainer<T>> lookup;
		Func<T> factoryFunc;
		int lastIndex = 0;

		public ObjectPool(Func<T> factoryFunc, int initialSize)
		{
			this.factoryFunc = factoryFunc;

			list = new List<ObjectPoolContainer<T>>(initialSize);
			lookup = new Dictionary<T, ObjectPoolContainer<T>>(initialSize, new IdentityComparer());

			Warm(initialSize);
		}

		void Warm(int capacity)
		{
			for (int i = 0; i < capacity; i++)
			{
				CreateContainer();
			}
		}

		ObjectPoolContainer<T> CreateContainer()
		{
			var container = new ObjectPoolContainer<T>();
			container.Item = factoryFunc();
			list.Add(container);
			return container;
		}

		public T GetItem()
		{
			ObjectPoolContainer<T> container = null;
			// Starts after the last item handed out, so free items are found without rescanning
			// the front of the list each time.
			for (int i = 0; i < list.Count; i++)
			{
				lastIndex++;
				if (lastIndex > list.Count - 1) lastIndex = 0;

				if (list[lastIndex].Used)
				{
					continue;
				}
				container = list[lastIndex];
				break;
			}

			if (container == null)
			{
				container = CreateContainer();
			}

			container.Consume();
			lookup[container.Item] = container;
			return container.Item;
		}

		/// <summary>
		/// Takes the item under any type it is held as (an event pool gets its events back as the
		/// interface they were dispatched through). An item the pool did not hand out is reported
		/// and ignored.
		/// </summary>
		public void ReleaseItem(object item)
		{
			if (item is T pooled && lookup.TryGetValue(pooled, out var container))
			{
				container.Release();
				lookup.Remove(pooled);
			}
			else
			{
				UnityEngine.Debug.LogWarning("This object pool does not contain the item provided: " + item);
			}
		}

		/// <summary>
		/// Items are told apart by identity, so two equal-looking items are still two items.
		/// </summary>
		class IdentityComparer : IEqualityComparer<T>
		{
			public bool Equals(T a, T b)
			{
				if (typeof(T).IsValueType) return EqualityComparer<T>.Default.Equals(a, b);
				return ReferenceEquals(a, b);
			}

			public int GetHashCode(T obj)
			{
				if (typeof(T).IsValueType) return EqualityComparer<T>.Default.GetHashCode(obj);
				return RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
