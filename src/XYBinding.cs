/*
 * Groups the labels and MIDI bindings for both axes and the enabled state of an XY control.
 */
using UnityEngine;
using AudioHelm;

[System.Serializable]
public class XYBinding
{
    public string title;
    public string xAxisLabel;
    public string yAxisLabel;
    public MidiBinding xAxis;
    public MidiBinding yAxis;
    public MidiBinding isEnabled;
}
