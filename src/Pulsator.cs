/*
 * Oscillates localScale evenly on every axis around the scale captured in Start, adding sin(angle)
 * times amplitude, with angle advancing speed radians per second. Start replaces any inspector
 * value of scaleBase.
 */
using UnityEngine;

/** Simple, reusable pulsating)/normalish(/scalish Transform behaviour	*/
public class Pulsator : MonoBehaviour
{
		public float speed;
		public Vector3 scaleBase;
		public float amplitude;

		float angle = 0f;
		Transform trans;

		void Start()
		{
			trans = transform;
			scaleBase = trans.localScale;
		}

		void Update()
		{
				angle += speed * Time.deltaTime;
				float offset = Mathf.Sin(angle) * amplitude;

				trans.localScale = scaleBase + (Vector3.one * offset);
		}
}
