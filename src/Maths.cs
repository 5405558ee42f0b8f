/*
 * Static helpers: unclamped linear interpolation, and rounding each vector component to the
 * nearest multiple of a step.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Maths : MonoBehaviour
{
    [System.Diagnostics.DebuggerHidden]
    [System.Diagnostics.DebuggerStepThrough]
    public static float LerpUnbounded(float from, float to, float factor)
    {
        // Factor 2 from 0 to 10 gives 20.
        return from * (1f - factor) + to * factor;
    }

    public static Vector3 Quantize(Vector3 input, float quantize)
    {
        var output = input;
        // Step 0.5 turns 1.3 into 1.5.
        output.x = Mathf.Round(output.x / quantize) * quantize;
        output.y = Mathf.Round(output.y / quantize) * quantize;
        output.z = Mathf.Round(output.z / quantize) * quantize;
        return output;
    }
}
