// Stand-in for the Shapes plug-in's Line component (plug-in Shapes): keeps its end points. Inert: nothing is drawn.
using UnityEngine;

namespace Shapes
{
	public class Line : MonoBehaviour
	{
		[SerializeField] Vector3 start = Vector3.zero;
		[SerializeField] Vector3 end = Vector3.right;

		/// <summary>Start point in local space.</summary>
		public Vector3 Start
		{
			get { return start; }
			set { start = value; }
		}

		/// <summary>End point in local space.</summary>
		public Vector3 End
		{
			get { return end; }
			set { end = value; }
		}
	}
}
