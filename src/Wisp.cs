/*
 * Bobs an object's local Y along a sine wave from WispMoveProps, with each instance given a random
 * phase in Awake. OnEnable puts the object back at its starting local position.
 */
using System;

using UnityEngine;

public class Wisp : MonoBehaviour
{
		public WispMoveProps yProps;
		float startOffset;
		Vector3 startPos;

		void Awake()
		{
				startPos = transform.localPosition;
			startOffset = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
		}

		void OnEnable()
		{
			transform.localPosition = startPos;

		}

		void Update()
		{
			Vector3 p = transform.localPosition;
				p.y =   	yProps.Evaluate(Time.time, startOffset);
			transform.localPosition = p;
		}
}

[System.Serializable]
public class WispMoveProps
{
		public float min;
		public float max;
		public float speed;

		public float Evaluate(float time, float angleOffset)
		{
				// speed is the period in seconds. The result spans min − (max − min) to max, e.g.
				// min 1 and max 2 give 0 to 2.
				return min + Mathf.Sin(angleOffset + time / speed * Mathf.PI * 2f) * (max - min);
		}
}
