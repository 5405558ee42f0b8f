using UnityEngine;

/// <summary>
/// Keeps an attention pulse on a UI element: it follows the target's position (plus an offset)
/// and its visual shows only while there is a target.
/// </summary>
public class AttractorAnchorToUI : MonoBehaviour
{
    public Transform target;
    public GameObject visual;
    public Vector3 offset;

    private void LateUpdate()
    {
        bool hasTarget = target != null && target.gameObject.activeInHierarchy;
        if (visual != null && visual.activeSelf != hasTarget)
        {
            visual.SetActive(hasTarget);
        }
        if (hasTarget)
        {
            transform.position = target.position + offset;
        }
    }
}
