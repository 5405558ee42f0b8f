/*
 * Presents a tooltip driven by a TooltipPModel, which Start looks up by id unless one is assigned.
 * The object is active only while the model's visible and tooltipEnabled are both true. Text
 * changes go into the text area with layout forced, and closeEnabled shows or hides the close
 * button and adjusts the right padding to match. Orientation chooses which of the four arrow
 * images shows and sets the pivot beside it. The close button or a PointerTrigger clears
 * tooltipEnabled, which hides the view through the same binding.
 */
using MonsterLove.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TooltipView : MonoBehaviour
{
    /// <summary>
    /// Values are explicit and not in declaration order; a serialized orientation field stores the
    /// number, so renumbering changes saved orientations.
    /// </summary>
    public enum Orientations
    {
        Left = 0,
        LeftMiddle = 4,
        Top = 1,
        Right = 2,
        RightMiddle = 5,
        Bottom = 3,
    }
    public ResourceIdentifier id;
    public TooltipPModel viewModel;
    public Orientations orientation;
    public TMPro.TextMeshProUGUI textArea;
    public Image anchorLeft;
    public Image anchorTop;
    public Image anchorRight;
    public Image anchorBottom;
    public Button closeButton;

    private List<Image> anchorImages;
    private VerticalLayoutGroup verticalLayoutGroup;
    private CanvasGroup canvasGroup;
    int cancelButtonOffset = 30;
    /// <summary>
    /// Holds the right padding as authored, captured in Awake; padding changes are computed from
    /// it, so repeated toggles do not accumulate.
    /// </summary>
    int startRightMargin;


    private void Awake()
    {
        anchorImages = new List<Image>(4) { anchorLeft, anchorTop, anchorRight, anchorBottom };
        verticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
        startRightMargin = verticalLayoutGroup.padding.right;
        canvasGroup = GetComponent<CanvasGroup>();
        // Needs anchorImages, built above, because SetOrientation first hides every anchor in that
        // list.
        SetOrientation(orientation);

       closeButton.onClick.AddListener(OnCloseTriggered);
        if (GetComponent<PointerTrigger>() != null)
        {
            GetComponent<PointerTrigger>().Triggered += OnCloseTriggered;
        }
    }


    private void Start()
    {
       if (viewModel == null)
       {
           viewModel = Main.GetView<TooltipPModel>(id);
       }

        viewModel.visible.Bind(OnVisilbeChanged);
        viewModel.tooltipEnabled.Bind(OnTooltipEnabledChanged);
        viewModel.closeEnabled.Bind(OnCloseEnableChanged);
        viewModel.text.Bind(OnTextChanged);
    }


    /// <summary>
    /// Hides all arrows, shows the one for the orientation, sets the pivot so the body extends away
    /// from it, then returns that arrow's RectTransform. For Left the pivot is (0, 0.7) and the
    /// arrow anchor y is 0.7, so arrow and pivot meet at the same height.
    /// </summary>
    public RectTransform SetOrientation(Orientations orientation)
    {
        //turn off all anchor images
        for (int i = 0; i < anchorImages.Count; i++)
        { 
            anchorImages[i].gameObject.SetActive(false);
        }

        // Stays null if orientation is not one of the declared values.
        RectTransform targetRectTransform = null;
        RectTransform viewRectTransform = GetComponent<RectTransform>();

        switch (orientation)
        {
            case Orientations.Left:
                viewRectTransform.pivot = new Vector2(0f, 0.7f);
                anchorLeft.gameObject.SetActive(true);
                targetRectTransform = anchorLeft.rectTransform;
                // left, top bottom
                SetAnchorY(targetRectTransform, 0.7f); // normally we would have 1, this is a special case for the FTUE nodes
                break;
            case Orientations.LeftMiddle:
                viewRectTransform.pivot = new Vector2(0f, 0.5f);
                anchorLeft.gameObject.SetActive(true);
                targetRectTransform = anchorLeft.rectTransform;
                // left, middle
                SetAnchorY(targetRectTransform, 0.5f);
                break;
            case Orientations.Top:
                // Top and Bottom keep the prefab's own anchor position for the arrow; only the
                // pivot moves.
                viewRectTransform.pivot = new Vector2(0.2f, 1f);
                anchorTop.gameObject.SetActive(true);
                targetRectTransform = anchorTop.rectTransform;
                break;
            case Orientations.Right:
                viewRectTransform.pivot = new Vector2(1f, 0.7f);
                anchorRight.gameObject.SetActive(true);
                targetRectTransform = anchorRight.rectTransform;
                // right, top/bottom
                SetAnchorY(targetRectTransform, 0.7f); // normally we would have 1, this is a special case for the FTUE nodes
                break;
            case Orientations.RightMiddle:
                viewRectTransform.pivot = new Vector2(1f, 0.5f);
                anchorRight.gameObject.SetActive(true);
                targetRectTransform = anchorRight.rectTransform;
                // right, middle
                SetAnchorY(targetRectTransform, 0.5f);
                break;
            case Orientations.Bottom:
                viewRectTransform.pivot = new Vector2(0.2f, 0f);
                anchorBottom.gameObject.SetActive(true);
                targetRectTransform = anchorBottom.rectTransform;
                break;

        }

        return targetRectTransform;
    }

    void SetAnchorX(RectTransform rectTrans, float x)
    {
        var min = rectTrans.anchorMin;
        var max = rectTrans.anchorMax;
        min.x = x;
        max.x = x;
        rectTrans.anchorMin = min;
        rectTrans.anchorMax = max;
    }

    /// <summary>
    /// Sets anchorMin and anchorMax y to the same value, pinning the arrow at that fraction of the
    /// tooltip's height while leaving x alone.
    /// </summary>
    void SetAnchorY(RectTransform rectTrans, float y)
    {
        var min = rectTrans.anchorMin;
        var max = rectTrans.anchorMax;
        min.y = y;
        max.y = y;
        rectTrans.anchorMin = min;
        rectTrans.anchorMax = max;
    }

    protected void OnVisilbeChanged(bool visible)
    {
        // Both this and OnTooltipEnabledChanged apply the same combined test, so the object is
        // active only while visible and tooltipEnabled are both true, whichever one changed.
        this.gameObject.SetActive(viewModel.tooltipEnabled.Value && viewModel.visible.Value);
        canvasGroup.interactable = visible;
        canvasGroup.blocksRaycasts = visible;
    }


    private void ShowTooltip()
    {
        viewModel.tooltipEnabled.Value = true;
    }

    protected void OnTooltipEnabledChanged(bool enabled)
    {
        this.gameObject.SetActive(viewModel.tooltipEnabled.Value && viewModel.visible.Value);
    }

    protected void OnCloseEnableChanged(bool enabled)
    {
        closeButton.gameObject.SetActive(enabled);
        // With an authored margin of 50, hiding the close button leaves 20 and showing it restores
        // 50.
        verticalLayoutGroup.padding.right = enabled ? startRightMargin : startRightMargin - cancelButtonOffset;
    }


    protected void OnTextChanged(string newText)
    {
        // hack: forcing calclulation
        textArea.enableWordWrapping = false;
        textArea.text = newText;
        textArea.enableWordWrapping = true;
        // Together with the wrapping toggle around the assignment, these calls make the new text's
        // size available to layout in the same frame.
        textArea.CalculateLayoutInputHorizontal();
        textArea.CalculateLayoutInputVertical();
        textArea.ForceMeshUpdate();
    }

    protected void OnCloseTriggered()
    {
        // Closing clears only tooltipEnabled and leaves visible untouched, so the tooltip stays
        // hidden until something sets tooltipEnabled again.
        viewModel.tooltipEnabled.Value = false;
    }
}
