using UnityEngine;

/// <summary>
/// Marks a string field as an I2 term id (the inspector offers the term list). No run-time effect.
/// </summary>
public class LocalizedAttribute : PropertyAttribute
{
}
