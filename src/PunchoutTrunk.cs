using UnityEngine;

/// <summary>
/// The strip joining the tutorial mask's two punch-outs: its width follows the punch-outs' scale,
/// its length stays as authored.
/// </summary>
public class PunchoutTrunk : MonoBehaviour
{
    private Vector3 baseScale = Vector3.one;
    private bool hasBase;

    private void Awake()
    {
        CaptureBase();
    }

    private void CaptureBase()
    {
        if (hasBase)
        {
            return;
        }
        hasBase = true;
        baseScale = transform.localScale;
    }

    public void SetScale(float scale)
    {
        CaptureBase();
        transform.localScale = new Vector3(baseScale.x * scale, baseScale.y, baseScale.z);
    }
}
