/*
 * Verlet integration for a point: Iterate takes the transform position raised by Main's
 * verletOffset and extrapolates it by the last step, and Apply writes the result back.
 */
using UnityEngine;

	public class VerletPoint : MonoBehaviour
	{
		public bool isFixed = false;
		public float dev = 1;

		Vector3 current;
		Vector3 prev;

		void Awake ()
		{
			Init ();
		}

		public void Init ()
		{
			current = transform.position;
			prev = current;
		}

		public void Iterate ()
		{
			if (isFixed) {
				return;
			}

			current = transform.position + Vector3.up * Main.instance.verletOffset;

			Vector3 temp = current;
			// For example, with prev (0,0,0) and current (0,1,0), current becomes (0,2,0) and prev
			// becomes (0,1,0).
			current += current - prev;
			prev = temp;
		}

		public void Trigger (bool violent = false)
		{
			dev = Main.instance.nodeDev;

			Vector3 dir;
			if (!violent) {
				dir = Vector3.forward * -dev;
			} else {
				// Violent triggers push sideways by twice dev, with a random sign.
				float v = (dev + dev) * (Random.value > 0.5f ? -1 : 1);
				dir = Vector3.left * v;
			}

			transform.position += dir;
			Position += dir;
		}

		public Vector3 velocity => current - prev;

		public Vector3 Position {
			get {
				return current;
			}
			set {
				current = value;
			}
		}

		public void Apply ()
		{
			transform.position = current;
		}
	}
