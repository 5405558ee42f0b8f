/*
 * Mirrors a MaskController's observable values onto scene objects. On Start it binds handlers that
 * toggle this object's active state, scale the two punchouts, and forward arrow running and alpha
 * changes to the arrow line.
 */
using UnityEngine;
using MonsterLove.Data;

public class MaskItemsView : MonoBehaviour
{
    public MaskController maskController;
    public Transform punchoutA;
    public Transform punchoutB;
    public PunchoutTrunk punchoutTrunk;
    public TutorialArrowLine arrowController;

    // Start is called before the first frame update
    void Start()
    {
        // Binding happens in Start, so this object must be active once for the handlers to exist.
        // After that they remain bound and can reactivate it even while it is hidden.
        maskController.maskVisible.Bind(OnVisibleChanged);
        maskController.scaleA.Bind(OnScaleAChanged);
        maskController.scaleB.Bind(OnScaleBChanged);
        maskController.arrowsRunning.Bind(OnArrowsRunning);
        maskController.arrowAlpha.Bind(OnArrowAlphaChanged);
    }

    void OnVisibleChanged(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }

    void OnScaleAChanged(float scale)
    {
        punchoutA.localScale = Vector3.one * scale;
    }

    void OnScaleBChanged(float scale)
    {
        punchoutB.localScale = Vector3.one * scale;
        // The trunk follows punchout B's scale so the two stay in step.
        punchoutTrunk.SetScale(scale);
    }

    void OnArrowsRunning(bool isRunning)
    {
        arrowController.SetRunning(isRunning);
    }

    void OnArrowAlphaChanged(float alpha)
    {
        arrowController.SetAlpha(alpha);
    }
}
