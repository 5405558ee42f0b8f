/*
 * Shows the spectrum of the AudioSource on the same GameObject as a ring of pooled particles.
 * Awake spawns numParticles objects evenly spaced on a circle of the given radius in the XZ plane.
 * Update reads that many spectrum bins each frame and sets each particle's height to its bin value
 * times amplitude.
 */
using System.Collections.Generic;
using UnityEngine;

public class Visualizer : MonoBehaviour
{
    public GameObject prefab;
    
    public float radius = 2f;

    public int numParticles;

    public float amplitude = 1f;

    AudioSource src;

    float[] data;

    List<VisualizerParticle> particles;

    List<Transform> transforms;

    private void Awake()
    {
        data = new float[numParticles];
        particles = new List<VisualizerParticle>(numParticles);
        transforms = new List<Transform>(numParticles);

        src = GetComponent<AudioSource>();
        
        for (int i = 0; i < numParticles; i++)
        {
            var go = PoolManager.SpawnObject(prefab);

            // Example: with 4 particles the angles are 0, π/2, π and 3π/2.
            float angle = ((float)i / (float)numParticles) * Mathf.PI * 2f;

            Vector3 pos = new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);

            var particle = go.GetComponent<VisualizerParticle>();
            particle.transform.position = pos;
            
            particles.Add(particle);

            transforms.Add(particle.transform);
            
        }
    }

    void Update()
    {
        // GetSpectrumData needs an array length that is a power of two from 64 to 8192, so
        // numParticles must be such a value; channel 0 is read.
        src.GetSpectrumData(data,0,FFTWindow.BlackmanHarris);

        for (int i = 0; i < numParticles; i++)
        {
            Vector3 pos = transforms[i].position;

            pos.y = data[i] * amplitude;

            transforms[i].position = pos;
            
            Debug.Log(i+" "+data[i]);
        }
    }
}
