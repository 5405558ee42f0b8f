// Stand-in for UnityEngine.Animations.Rigging's MultiAimConstraint (animation rigging, nothing is posed): the
// constraint weight, its weighted source list and its offset are kept as set.
namespace UnityEngine.Animations.Rigging
{
	/// <summary>A transform with the weight it has among a constraint's sources.</summary>
	public struct WeightedTransform
	{
		public Transform transform;
		public float weight;

		public WeightedTransform(Transform transform, float weight)
		{
			this.transform = transform;
			this.weight = weight;
		}
	}

	/// <summary>A value list of weighted transforms: a copy read from a constraint is written back by assigning it.</summary>
	public struct WeightedTransformArray
	{
		WeightedTransform[] items;

		public WeightedTransformArray(int size)
		{
			items = new WeightedTransform[size];
		}

		public int Count { get { return items == null ? 0 : items.Length; } }

		public WeightedTransform this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		internal WeightedTransformArray Copy()
		{
			var copy = new WeightedTransformArray(Count);
			if(items != null) items.CopyTo(copy.items, 0);
			return copy;
		}
	}

	public struct MultiAimConstraintData
	{
		WeightedTransformArray sources;

		/// <summary>Reading gives a copy; changes take effect when the copy is assigned back.</summary>
		public WeightedTransformArray sourceObjects
		{
			get { return sources.Copy(); }
			set { sources = value.Copy(); }
		}

		public Vector3 offset { get; set; }
	}

	public class MultiAimConstraint : MonoBehaviour
	{
		MultiAimConstraintData m_Data;
		float? constraintWeight;

		/// <summary>How much the constraint applies, 0 to 1 (1 until set).</summary>
		public float weight { get { return constraintWeight ?? 1f; } set { constraintWeight = Mathf.Clamp01(value); } }

		/// <summary>The constraint's settings, by reference so that fields can be set in place.</summary>
		public ref MultiAimConstraintData data { get { return ref m_Data; } }
	}
}
