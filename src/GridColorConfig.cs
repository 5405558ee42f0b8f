/*
 * Asset holding the colours used to tint grid cells by MIDI note. By default a cell gets
 * tonicColor or defaultColor. With black keys shown, it takes an entry from the scale's eight-step
 * palette chosen by octave, darkened for sharps. Both paths scale the colour by the multiplier and
 * force full opacity.
 */
using UnityEngine;

[AddComponentMenu("ScriptableObjects/GridColorConfig")]
public class GridColorConfig : ScriptableObject
{
    public ColorBrewerScale colorScale;
    public int indexOffset;
    public int tonicIndex;
    public int defaultIndex;
    public Color tonicColor;
    public Color defaultColor;

    /// <summary>
    /// Uses this asset's own colorScale.
    /// </summary>
    public Color MidiToColor(int midi, bool isTonic, float multiplier = 1, bool showBlackKeys = false)
    {
        return MidiToColor(colorScale, midi, isTonic, multiplier, showBlackKeys);
    }

    public Color MidiToColor(ColorBrewerScale colorScale, int midi, bool isTonic, float multiplier = 1, bool showBlackKeys = false)
    {
        if (showBlackKeys)
            return MidiToColorExpert(colorScale, midi, multiplier);
        else
            return MidiToColorDefault(colorScale, midi, isTonic, multiplier);
    }

    public Color MidiToColorDefault(ColorBrewerScale colorScale, int midi, bool isTonic, float multiplier = 1)
    {
        var steps = colorScale.steps9;

        Color color = isTonic ? tonicColor : defaultColor;

        // The multiplier scales every channel, including alpha, so alpha is reset to 1 afterwards.
        color *= multiplier;
        color.a = 1f;

        return color;
    }

    public Color MidiToColorExpert(ColorBrewerScale colorScale, int midi, float multiplier = 1)
    {
        var steps = colorScale.steps8;
        //[Middle C]Engineering convention
        //https://en.wikipedia.org/wiki/Middle_C

        int octave = Mathf.FloorToInt((midi - 36) / 12f);
        // Octaves are counted from MIDI 36, and the palette is read from its end, so higher
        // octaves take earlier entries; e.g. midi 60 gives octave 2 and, with 8 entries, index 5.
        int octaveIndex = steps.Count - octave - 1;

        // Pitch class from 0 to 11, cast to Notes for the switch below.
        int note = midi % 12;
        int index = octaveIndex;

        Color color = steps[index];

        //Adjust darker and lighter based on restrictions
        switch ((Notes)note)
        {
            case Notes.Cs:
            case Notes.Ds:
            case Notes.Fs:
            case Notes.Gs:
            case Notes.As:
                // Sharps are darkened to 80%; C and B leave the colour as is, and the other
                // natural notes match no case.
                color *= 0.8f;
                break;
            case Notes.C: //C
                break;
            case Notes.B: //B
                break;
        }

        color *= multiplier;
        color.a = 1f;

        return color;
    }
}
