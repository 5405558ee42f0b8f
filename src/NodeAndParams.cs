/*
 * Holds the tunable easing curve that drives the hood opening animation.
 */
using UnityEngine;
using Cadence;

public class NodeAndParams : ScriptableObject
{
    public AnimationCurve openEase;
}
