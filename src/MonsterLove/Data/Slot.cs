/*
 * Holds one item with its slot index and used flag. The factories build empty, used or nil slots,
 * and a nil slot has id -1.
 */
namespace MonsterLove.Data
{
	public struct Slot<T>
	{
		public int id { get; private set; }
		public T item;
		internal bool used { get; private set; }

		internal static Slot<T> CreateNil()
		{
			return CreateEmpty(-1);
		}

		internal static Slot<T> CreateEmpty( int id )
		{
			Slot<T> ss;
			ss = new Slot<T>();
			ss.id = id;
			ss.used = false;
			ss.item = default(T);
			return ss;
		}

		internal static Slot<T> CreateUsed( int id, T item )
		{
			return new Slot<T>{ id = id, used = true, item = item };
		}
	}
}
