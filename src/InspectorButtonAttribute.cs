using System;
using UnityEngine;

/// <summary>
/// The attribute is used like this:
/// [InspectorButton("OnButtonClicked", ButtonWidth = 200)] public bool clickMe;
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute
{
    /// <summary>
    /// Static and writable. Changing it affects attributes created afterwards that don't set
    /// ButtonWidth.
    /// </summary>
    public static float kDefaultButtonWidth = 200;

    /// <summary>
    /// Holds a method name as a plain string, so renaming that method does not update uses of the
    /// attribute.
    /// </summary>
    public readonly string MethodName;

    float _buttonWidth = kDefaultButtonWidth;
    public float ButtonWidth
    {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }

    public InspectorButtonAttribute(string MethodName)
    {
        this.MethodName = MethodName;
    }
}
