/*
 * Keeps class items in a fixed array of slots. Add fills the lowest free index, and Remove empties
 * the slots that match. GetCount and the indexer scan the whole array on each call. The indexer
 * counts only used slots, so index k returns the k-th used slot in array order.
 */
using System;
using System.Runtime.CompilerServices;
namespace MonsterLove.Data
{
	public class SlottedList<T> where T : class
	{
		Slot<T>[] list;

		public SlottedList( int capacity )
		{
			list = new Slot<T>[capacity];
		}

		public int GetCount()
		{
			int amt = 0;
			for( int i = 0; i < Capacity; i++ ) {
				if( list[i].used ) {
					amt++;
				}
			}
			return amt;
		}

		public int Capacity { get { return list.Length; } }

		public int NextSlot
		{
			get
			{
				for( int i = 0; i < list.Length; i++ ) {
					if( list[i].used == false ) {
						return i;
					}
				}
				return -1;
			}
		}

		public Slot<T> Add( T item )
		{
			// The list is full when every slot is used; with capacity 4 and 4 used slots, Add
			// throws.
			if( GetCount() >= Capacity ) {
				throw new IndexOutOfRangeException( string.Format( "Cannot add item {0} to slottedList, as all slots {1} are full", item, Capacity ) );
			}

			for( int i = 0; i < list.Length; i++ ) {
				if( list[i].used == false ) {
					// The caller gets a copy of the struct, with the array index as its id.
					list[i] = Slot<T>.CreateUsed( i, item );
					return list[i];
				}
			}

			return Slot<T>.CreateEmpty(-1);
		}

		public void Remove( T item )
		{
			for( int i = 0; i < list.Length; i++ ) {
				// This compares by reference, since T is a class, and empties every matching slot,
				// not just the first.
				if( list[i].item == item ) {
					list[i] = Slot<T>.CreateEmpty(i);
				}
			}
		}

		public void Clear()
		{
			for( int i = 0; i < Capacity; i++ ) {
				list[i] = Slot<T>.CreateEmpty(i);
			}
		}

		public Slot<T> this[int key]
		{
			get {
				// key is bounded by the used count rather than by capacity, because the lookup
				// counts used slots only.
				int cap = GetCount();
				if( key >= cap ) {
					throw new IndexOutOfRangeException( string.Format( "Index {0} is out of range of list {1}", key, cap ) );
				}

				// With slots [used, free, used] and key 1, amt reaches 0 at index 0 and 1 at index
				// 2, so the slot at index 2 is returned.
				int amt = -1;
				for( int i = 0; i < list.Length; i++ ) {
					if( list[i].used ) {
						amt++;
					}
					if( amt == key ) {
						return list[i];
					}
				}
				return Slot<T>.CreateEmpty(-1);
			}
		}
	}
}
