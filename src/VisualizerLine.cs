/*
 * Each frame it reads samplesAmount spectrum bins from aSource and places one LineRenderer vertex
 * per bin around a circle of radius x_scale. Each vertex's height comes from the bin's boosted
 * magnitude. The buffer and vertex count are rebuilt whenever samplesAmount changes.
 * SpawnParticles emits a particle, every m_particleSpawnIntervals seconds, at each bin whose
 * scaled height clears a threshold, laid out in a straight row.
 */
using System.Collections;
using UnityEngine;

/** Draws the audio spectrum as a ring of line points */
public class VisualizerLine : MonoBehaviour
{
		public AudioSource aSource;
		public ParticleSystem m_particleSystem;

		/// <summary>
		/// GetSpectrumData requires a power of two between 64 and 8192.
		/// </summary>
		public int samplesAmount = 256;
		public float x_scale = 1f;
		public float y_scale = 1f;
		public float m_particleSpawnIntervals = 0.15f;
		public float m_particlethreshold = 0.15f;

		LineRenderer lRenderer;
		float[] samples = new float[64];

		void Awake()
		{
				samples = new float[samplesAmount];
				lRenderer = GetComponent<LineRenderer>();
				lRenderer.SetVertexCount(samples.Length);
		}

		void AdjustLineRenderer()
		{
				if(samples.Length != samplesAmount)
				{
						samples = new float[samplesAmount];
						lRenderer.SetVertexCount(samples.Length);
				}
		}

		void Update()
		{
				AdjustLineRenderer();
				aSource.GetSpectrumData(samples, 0, FFTWindow.BlackmanHarris);

				for(int i = 0; i < samples.Length; i++)
				{
						// Higher bins get a larger boost: bin 0 is multiplied by 50 and bin 10 by
						// 150. E.g. 0.2 in bin 10 gives 30, and the result is capped at 50 before
						// y_scale applies.
						float height = Mathf.Clamp(samples[i] * (50 + i * i), 0f, 50f) * y_scale;
						// Bin i sits at i/N of a full turn, e.g. bin 64 of 256 at 90°.
						float angle = (float)i / (float)samples.Length * Mathf.PI * 2f;
						Vector3 point = new Vector3(Mathf.Cos(angle) * x_scale, height, Mathf.Sin(angle) * x_scale);
						point = transform.TransformPoint(point);
						lRenderer.SetPosition(i, point);
				}
		}

		IEnumerator SpawnParticles()
		{
				while(true)
				{
						for(int i = 0; i < samples.Length; i++)
						{
								Vector3 point = new Vector3(i * x_scale, Mathf.Clamp(samples[i] * (50 + i * i), 0f, 50f) * y_scale, 0f);
								if(Mathf.Abs(point.y * 5f) > m_particlethreshold)
								{
										point = transform.TransformPoint(point);
										m_particleSystem.Emit(point, Vector3.zero, m_particleSystem.startSize, m_particleSystem.startLifetime, m_particleSystem.startColor);
								}
						}

						yield return new WaitForSeconds(m_particleSpawnIntervals);
				}
		}
}
