using System;
using UnityEngine;

/// <summary>
/// Called with no arguments when something reaches its end; nothing is passed to say what ended.
/// </summary>
public delegate void OnEndCallback();

public enum eWrapMode { ONCE, LOOP }
public enum eOrientationMode { NODE, TANGENT }
public enum eEndPointsMode { AUTO, AUTOCLOSED, EXPLICIT }

[Serializable]
public struct SplineAnchorProps
{
    /// <summary>
    /// Unity serializes these public fields by name, so renaming one drops the value stored in
    /// scenes and prefabs.
    /// </summary>
    public Vector3 splineA; //The Position of the spline attached to the A (first) anchor
    public Vector3 splineControl; //The Control point
    public Vector3 canvasOffset;
}
