/*
 * Asset holding one colour scheme at several palette sizes, from 3 to 12 colours. Lerp picks the
 * palette for a requested size, limited to minSteps..maxSteps, and returns the colour whose bucket
 * contains t.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ColorBrewerScale : ScriptableObject {

    [HideInInspector]
    public int minSteps = 3;
    [HideInInspector]
    public int maxSteps = 3;
    public ColorBrewer scale;
    public List<Color> steps3;
    public List<Color> steps4;
    public List<Color> steps5;
    public List<Color> steps6;
    public List<Color> steps7;
    public List<Color> steps8;
    public List<Color> steps9;
    public List<Color> steps10;
    public List<Color> steps11;
    public List<Color> steps12;

    /// <summary>
    /// Uses the largest allowed palette.
    /// </summary>
    public Color Lerp(float t)
    {
        return Lerp(t, this.maxSteps);
    }

    public Color Lerp(float t, int steps)
    {
        // With both limits at their default of 3, every request resolves to steps3.
        int s = Mathf.Clamp(steps, this.minSteps, this.maxSteps);
        t = Mathf.Clamp01(t);
        var colors = this.steps3;
        // A clamped size outside 3 to 12 keeps the steps3 default.
        switch (s)
        {
            case 3: colors = this.steps3; break;
            case 4: colors = this.steps4; break;
            case 5: colors = this.steps5; break;
            case 6: colors = this.steps6; break;
            case 7: colors = this.steps7; break;
            case 8: colors = this.steps8; break;
            case 9: colors = this.steps9; break;
            case 10: colors = this.steps10; break;
            case 11: colors = this.steps11; break;
            case 12: colors = this.steps12; break;
        }

        // The 0..1 range is split into s equal buckets. With s = 5, t = 0.5 gives floor(2.5) = 2,
        // the third colour. t = 1 gives 5, which the next line pulls back to 4.
        int step = Mathf.FloorToInt(s * t);
        if (step == colors.Count) step--; //don't return last (will be at exactly 1)
        Debug.Log(step);
        return colors[step];
    }
}
