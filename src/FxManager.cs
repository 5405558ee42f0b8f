/*
 * Plays one-shot particle bursts at world positions: short-circuit and pulse-death flashes as
 * short coroutine sequences, and node shatter debris with randomised count, speed, size and
 * lifetime. Each burst emits particles by hand into a shared ParticleSystem, using settings from
 * the inspector.
 */
using UnityEngine;
using System.Collections;

public class FxManager : MonoBehaviour {
	
	public ParticleSystem pulseShortCircuit;
	public FxShortProps shortProps;

	public ParticleSystem pulseDeath;
	public FxShortProps deathProps;
	
	public ParticleSystem nodeDebrisParticles;
	public FxParticleProps nodeDebrisProps;

    public bool showTest;
    public Color nodeStateParticleColor;

    [InspectorButton("DebugShortCircuit")]
    public bool debugShortCircuit;
    public Vector3 debugShortCircuitPos;

	public float randomVelocity = 1.5f;
	
	public void PlayShortCircuit (Vector3 targetPos) {
  		StartCoroutine(RunShortCircuit(targetPos));
	}
	
	/// <summary>
	/// Four bursts 0.1 s apart, 200+20+20+30 = 270 particles in all; the large first burst carries
	/// most of the flash.
	/// </summary>
	IEnumerator RunShortCircuit (Vector3 targetPos) {
        
        EmitParticles(targetPos, 200, pulseShortCircuit, shortProps);
		yield return new WaitForSeconds(0.1f);
        EmitParticles(targetPos, 20, pulseShortCircuit, shortProps);
        yield return new WaitForSeconds(0.1f);
		EmitParticles(targetPos, 20, pulseShortCircuit, shortProps);
        yield return new WaitForSeconds(0.1f);
		EmitParticles(targetPos, 30, pulseShortCircuit, shortProps);
	}
	
	public void PlayPulseDeath (Vector3 targetPos) {
  		StartCoroutine(RunPulseDeath(targetPos));
	}
    IEnumerator RunPulseDeath (Vector3 targetPos) {
        // Tapers 50, 20, 5 over two 0.1 s gaps, 75 particles in all.
        EmitParticles(targetPos, 50, pulseDeath, deathProps);
        yield return new WaitForSeconds(0.1f);
        EmitParticles(targetPos, 20, pulseDeath, deathProps);
        yield return new WaitForSeconds(0.1f);
        EmitParticles(targetPos, 5, pulseDeath, deathProps);
    }

    void EmitParticles(Vector3 targetPos, int count, ParticleSystem system, FxShortProps props)
    {
        for (int i = 0; i < count; i++)
        {
            // Each particle gets a random direction and a speed of up to props.speed. Its size
            // lies between size*sizeRandom and size, so size 2 with sizeRandom 0.5 gives 1 to 2.
            system.Emit(targetPos, Random.insideUnitSphere * props.speed, Random.Range(props.size*props.sizeRandom, props.size), props.lifetime, system.startColor);
            
        }
    }

    public void PlayNodeShatter(Vector3 targetPos, Node.Types nodeType)
    {

        // The float count makes the loop below run ceil(partCount) times; 10.3 emits 11 particles.
        float partCount = Random.Range(nodeDebrisProps.minCount, nodeDebrisProps.maxCount);
        Color color = nodeDebrisProps.startColor;
        // State nodes use nodeStateParticleColor instead of the debris start colour.
        if (nodeType.Equals(Node.Types.State))
        {
            color = nodeStateParticleColor;
        }
        for (int i = 0; i < partCount; i++)
        {
            nodeDebrisParticles.Emit(targetPos, Random.insideUnitSphere * Random.Range(nodeDebrisProps.minEnergy, nodeDebrisProps.maxEnergy), Random.Range(nodeDebrisProps.minSize, nodeDebrisProps.maxSize),
                Random.Range(nodeDebrisProps.minLifetime, nodeDebrisProps.maxLifetime), color);

        }
    }
    /// <summary>
    /// Called from the inspector button and emits only the first 200-particle burst, without the
    /// follow-up bursts.
    /// </summary>
    public void DebugShortCircuit()
    {
        EmitParticles(debugShortCircuitPos, 200, pulseShortCircuit, shortProps);
    }
    
}

[System.Serializable]
public class FxShortProps {
	public float speed;
	public float size;
	public float sizeRandom;
	public float lifetime;
}

[System.Serializable]
public class FxParticleProps
{
	public float minCount;
    public float maxCount;
    public float minSize;
    public float maxSize;
    public float minEnergy;
    public float maxEnergy;
    public float minLifetime;
    public float maxLifetime;
    public Color startColor;

}
