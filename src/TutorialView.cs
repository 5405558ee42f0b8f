using System;
using UnityEngine;
using MonsterLove.Data;

/// <summary>
/// Drives the tutorial punchout mask under maskRoot. A focus request enables the mask, subscribes a
/// one-shot handler to the mask's Focused event and starts the animation. When the animation ends,
/// the handler unsubscribes, focuses the satellite and raises this view's Focused. FadeOut works
/// the same way through Faded and then disables the mask, and maskRoot is shown only while the mask
/// is enabled.
/// </summary>
public class TutorialView : MonoBehaviour
{
    public OrthographicRoot maskRoot;
    public event Action Focused;
    public event Action Faded;
    PunchoutMask mask;
    bool maskEnabled;

	void Awake()
    {
        mask = maskRoot.GetComponentInChildren<PunchoutMask>();
        SetMaskEnabled(false);
    }

    public void FocusTwoNodes(Transform nodeA, Transform nodeB)
    {
        SetMaskEnabled(true);
        Debug.Log(nodeA.name + " " + nodeB.name);
        mask.SetTarget(nodeA);
        mask.SetSatelliteTarget(nodeB);
        mask.Focused += HanldeTwoNodesFocused;
        mask.Focus();
    }

    void HanldeTwoNodesFocused()
    {
        mask.Focused -= HanldeTwoNodesFocused;
        mask.FocusSatellite();
        Focused.Dispatch();
    }

    public void FocusDragArea(Transform bottomMostNode)
    {
        SetMaskEnabled(true);
        mask.Focused += HandleDragFocused;
        mask.FocusDragView(bottomMostNode);
    }

    public void HandleDragFocused()
    {
        mask.Focused -= HandleDragFocused;
        mask.FocusSatellite();
        Focused.Dispatch();
    }

    public void FadeOut()
    {
        mask.Faded += HandleMaskFaded;
        mask.FadeOut();
    }

    void HandleMaskFaded()
    {
        mask.Faded -= HandleMaskFaded;
        SetMaskEnabled(false);
        Faded.Dispatch();
    }

    /// <summary>
    /// Setting this shows the root only when the mask is enabled; setting it false always hides the
    /// root.
    /// </summary>
    public bool Visible
    {
        get { return false; }
        set { MaskVisible = maskEnabled && value; }
    }

    void SetMaskEnabled(bool enabled)
    {
        maskEnabled = enabled;
        MaskVisible = maskEnabled;
    }

    public void SetVisibleAndResetMask(bool isVisible)
    {
        maskEnabled = false;
        Visible = isVisible;
    }

    bool MaskVisible
    {
        get { return maskRoot.gameObject.activeSelf; }
        set { maskRoot.gameObject.SetActive(value); }
    }
}
