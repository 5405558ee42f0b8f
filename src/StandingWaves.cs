/*
 * Billboards a pair of wave objects. Each frame both children spin about their local Y at their
 * own speeds, while the root faces the main camera and then tips 90° about its own X axis. The
 * AnchorToNode on the same object drives it: activation grows the root from 0.35 to full scale
 * with an overshoot, and deactivation shrinks it back to 0.35 in half the time. Disabling raises
 * Destroyed.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

public class StandingWaves : MonoBehaviour
{
		public event Action<StandingWaves> Destroyed;

		PoolManager poolManager;
		AnchorToNode anchor;

		public Node Node
		{
				get
				{
						return anchor.Node;
				}
				set
				{
						anchor.Node = value;
				}
		}

		// Trans cache
		Transform transA, transB;
		Transform trans, camTrans;

		public GameObject waveA;
		public GameObject waveB;

		public float speedA, speedB;
		public float animDuration = 0.4f;
		float startScale = 0.35f; // * maxscale

		void Awake()
		{
				trans = transform;

				transA = waveA.transform;
				transB = waveB.transform;

				anchor = GetComponent<AnchorToNode>();
				anchor.NodeUpdated += AnchorOnNodeUpdated;
		}

		void OnEnable()
		{
				if(camTrans == null)
				{
						camTrans = Camera.main.transform;
				}
		}

		void OnDisable()
		{
				Destroyed.Dispatch(this);
		}

		void AnchorOnNodeUpdated(bool activated)
		{
				if(activated)
				{
						Activate();
						return;
				}

				DeActivate();
		}

		public void Activate()
		{
				// Activation always restarts from the small scale, even in the middle of a shrink.
				trans.localScale = Vector3.one * startScale;

				// Killing the tweens on trans first keeps an unfinished grow or shrink from
				// fighting the new one.
				DOTween.Kill(trans);
				trans.DOScale(Vector3.one, animDuration).SetEase(Ease.OutBack);
		}

		void Update()
		{
				// Rotate
				transA.Rotate(0f, speedA * Time.deltaTime, 0f);
				transB.Rotate(0f, speedB * Time.deltaTime, 0f);

				// Rotate towards cam
				trans.LookAt(camTrans);
				trans.Rotate(90f, 0f, 0f, Space.Self);
		}

		public void DeActivate()
		{
				DOTween.Kill(trans);
				trans.DOScale(Vector3.one * startScale, animDuration / 2f).SetEase(Ease.InQuad).OnComplete(DeactivateComplete);
		}

		void DeactivateComplete()
		{
		}
}
