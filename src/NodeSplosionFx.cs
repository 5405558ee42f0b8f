/*
 * Builds up a node overload and then sets it off while the graph plays. In play mode, when
 * GraphManager starts a looping score that excludes nodes, each excluded node gets a pooled
 * BrownianTweener. Once the beat passes mu + lamda, Update ramps the jitter and a hum by t. When t
 * passes 1, the nodes shatter and are feinted, the walk is stopped, and Reactivate restores them
 * after cooldownTime. CleanUp runs on graph stop, on level load and at the end of Reactivate; it
 * undoes feints, stops the hum and resets every tweener.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/** Graph/node overload FX, should be triggered/applied upon graph update (NODE_SCORE) */
public class NodeSplosionFx : MonoBehaviour
{
		public float minOverheatBeats, maxOverheatBeats;
		public float cooldownTime;
		public BrownianMontionProps brownianMontion;

		/// <summary>
		/// Kept as a string so CleanUp can stop the coroutine by name, because
		/// StopCoroutine(string) only matches coroutines started by name.
		/// </summary>
		string reactivateRoutine = "Reactivate";

		NodeManager nodeManager;
		GraphManager graphManager;
		AudioManager audioManager;
		FxManager fxManager;
		ViewController viewController;

		bool run = false;
		GraphScoreData scoreData;
		// Score whose excluded nodes are feinted until Reactivate or CleanUp restores them.
		GraphScoreData feintedScore;
		float t = 0f;
		float overheatBeats;

		List<BrownianTweener> tweeners;
		BrownianTweener currentTweener;

		AudioSource nodeBurnoutHumSource;
		float nodeBurnoutHumMaxVolume;

		void Start ()
		{
				nodeManager = Main.GetManager<NodeManager>();
				graphManager = Main.GetManager<GraphManager>();
				audioManager = Main.GetManager<AudioManager>();
				fxManager = Main.GetManager<FxManager>();
				viewController = Main.GetView<ViewController>();

				graphManager.Started += HandleGraphStarted;
				graphManager.Stopped += HandleGraphStopped;

				tweeners = new List<BrownianTweener>();
		}

		//OnLevelLoad
		public void OnLevelLoad()
		{
				CleanUp();
		}

		void Update()
		{
				if(!run) return;

				int realTick = Metronome.CurrentTick.RealTick;

				// Integer division floors, so ticks 0 to 959 give 0 and tick 2400 gives 2; the
				// value steps once per 960 ticks.
				int fakeFirstBeat = realTick / 960; // HACK
				if(fakeFirstBeat - scoreData.mu > scoreData.lamda)
				{
						// HandleGraphStarted sets t to 0, and with a positive overheatBeats it is
						// above 0 on later frames past the threshold. The hum therefore starts
						// once per run at volume 0, and its original volume becomes the cap.
						if(t == 0f)
						{
								nodeBurnoutHumSource = audioManager.PlayNodeBurnoutHum();
								nodeBurnoutHumMaxVolume = nodeBurnoutHumSource.volume;
								nodeBurnoutHumSource.volume = 0f;
						}

						// E.g. beat 10, mu 2, lamda 4 and overheatBeats 8 give t = 0.5: half the
						// hum volume and half-way along amplitudeEase.
						t = (fakeFirstBeat - (scoreData.mu + scoreData.lamda)) / overheatBeats;
						for(int i = 0; i < tweeners.Count; i++)
						{
							if(tweeners[i].used)
							tweeners[i].Update(t);
						}

						if(nodeBurnoutHumSource != null)
								nodeBurnoutHumSource.volume = t * nodeBurnoutHumMaxVolume;

						// Fail/overload: detonate nodes
						if(t > 1f)
						{
								for(int i = 0; i < scoreData.excludedNodes.Count; i++)
								{
										fxManager.PlayShortCircuit(scoreData.excludedNodes[i].WorldPosition);
										fxManager.PlayNodeShatter(scoreData.excludedNodes[i].WorldPosition, scoreData.excludedNodes[i].NodeType);
										scoreData.excludedNodes[i].Feint(true);
								}

								audioManager.PlayNodeBurnout();

								// Force GraphManager to stop without obeying to loops
								graphManager.Stopped -= HandleGraphStopped;
								// With the handler still attached, a Stopped event would reach
								// CleanUp and undo the feint that was just applied.
								graphManager.StopWalk();

								run = false;
								feintedScore = scoreData;
								nodeManager.NotifyFeign(true);

								StartCoroutine(reactivateRoutine);
						}
				}
		}

		IEnumerator Reactivate()
		{
				// The handler comes back one frame later, so it stays off for the rest of the
				// frame StopWalk ran in.
				yield return null;
				graphManager.Stopped += HandleGraphStopped;

				yield return new WaitForSeconds(cooldownTime);

				for(int i = 0; i < feintedScore.excludedNodes.Count; i++)
				{
					feintedScore.excludedNodes[i].Feint(false);
				}

				nodeManager.NotifyFeign(false);
				feintedScore = null;

				// Reset
				CleanUp();
		}

		void HandleGraphStarted(GraphScoreData scoreData)
		{
				if(!viewController.IsInPlayMode) return;

				if(scoreData.excludedNodes.Count > 0)
				{
						if(scoreData.hasLoop || scoreData.hasInnerLoop)
						{
								this.scoreData = scoreData;
								run = true;

								t = 0f;
								overheatBeats = Mathf.Clamp(scoreData.lamda, minOverheatBeats, maxOverheatBeats);
								for(int i = 0; i < scoreData.excludedNodes.Count; i++)
								{
										currentTweener = FindTweener();
										currentTweener.Setup(scoreData.excludedNodes[i]);
								}
						}
				}
		}

		void HandleGraphStopped()
		{
				// Clean up
				CleanUp();
		}

		void CleanUp()
		{
				StopCoroutine(reactivateRoutine);
				EndFeint();

				run = false;
				scoreData = null;

				if(nodeBurnoutHumSource != null)
				{
						nodeBurnoutHumSource.Stop();
						nodeBurnoutHumSource = null;
				}

				for(int i = 0; i < tweeners.Count; i++)
				{
						tweeners[i].Reset();
				}
		}

		void EndFeint()
		{
				if(feintedScore == null) return;

				for(int i = 0; i < feintedScore.excludedNodes.Count; i++)
				{
						feintedScore.excludedNodes[i].Feint(false);
				}
				feintedScore = null;
				nodeManager.NotifyFeign(false);

				// Removing before adding leaves exactly one subscription, whether or not
				// Reactivate has already resubscribed.
				graphManager.Stopped -= HandleGraphStopped;
				graphManager.Stopped += HandleGraphStopped;
		}

		// Pool
		BrownianTweener FindTweener()
		{
				// Returns the first idle tweener; a new one is created and kept only when all of
				// them are in use.
				for(int i = 0; i < tweeners.Count; i++)
				{
						if(!tweeners[i].used)
						{
								return tweeners[i];
						}
				}

				BrownianTweener newTweener = new BrownianTweener(brownianMontion);
				tweeners.Add(newTweener);
				return newTweener;
		}
}

/// <summary>
/// Shared settings for every pooled tweener; edgeDamper scales the jitter of nodes that have edges.
/// </summary>
[System.Serializable]
public class BrownianMontionProps
{
		public float amplitudeMax;
		public float exponent;
		[Range(0f,1f)]
		public float edgeDamper;

		public AnimationCurve amplitudeEase;
}

/// <summary>
/// Jitters one node around its Origin through SetVirtualPosition while used; Reset moves the node
/// back and frees the tweener for the pool.
/// </summary>
public class BrownianTweener
{
		// props
		public BrownianMontionProps props;
		public bool used = false;

		// instance
		Node node;
		float amplitude;
		float frequency;
		float damp;

		public BrownianTweener(BrownianMontionProps props)
		{
				this.props = props;
		}

		public void Setup(Node node)
		{
				this.node = node;
				used = true;
		}

		public void Update(float t)
		{
				t = Mathf.Clamp01(t);

				amplitude = Mathf.Lerp(0f, props.amplitudeMax, props.amplitudeEase.Evaluate(t));
				// Nodes with any edges move by edgeDamper times the amplitude, and nodes without
				// edges move by the full amount.
				damp = node.Hub.EdgesAll.Count > 0 ? props.edgeDamper : 1f;

				// Each axis is Random.value raised to exponent, then mapped to [-1, 1]. With
				// exponent 2, a value of 0.5 becomes 0.25 and then -0.5, so larger exponents push
				// offsets toward -1.
				Vector3 r = new Vector3(
						Mathf.Pow(UnityEngine.Random.value, props.exponent) * 2f - 1f,
						Mathf.Pow(UnityEngine.Random.value, props.exponent) * 2f - 1f,
						Mathf.Pow(UnityEngine.Random.value, props.exponent) * 2f - 1f);

				Vector3 target = node.Origin + r * amplitude * damp;

				node.instance.SetVirtualPosition(target);
		}

		public void Reset()
		{
				if(node != null)
				{
						node.instance.SetVirtualPosition(node.Origin);
						node = null;
				}

				used = false;
		}
}
