using UnityEngine;

/// <summary>
/// Marks the node selection graphic under DrawManager; DrawManager finds it and keeps it hidden.
/// </summary>
public class Selector : MonoBehaviour
{
}
