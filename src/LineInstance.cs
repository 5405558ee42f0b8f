/*
 * Draws one graph edge as a two-point LineRenderer, styled from a list of presets and optionally
 * capped with an arrow-head mesh. Init binds to the edge's line style and renders. A style change
 * reapplies the material, colour, width and arrow flag and renders again. Disable unbinds and
 * returns the object to the pool. A locked edge swaps in the disabled material and shows a lock
 * icon at the midpoint.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One preset, which OnLineStyleChanged finds by matching its style.
/// </summary>
[System.Serializable]
public class LineStyleProps
{
    public LineStyle style;
    public Material material;
    public float thickness;
    public Color  color;
    public bool   useArrow;
}

public class LineInstance : MonoBehaviour
{
    public Transform            endCap;
    public GameObject           lockIcon;
    public float                lockOffset;
    public float                arrowOffset = 0.5f;
    public Material             disabledMaterial;
    public List<LineStyleProps> styles;

    [HideInInspector]
    public bool               used;
    [HideInInspector]
    public EdgeInstance       edgeInstance;

    LineRenderer              lineRenderer;
    Renderer                  endCapRenderer;
    bool                      isArrow;
    /// <summary>
    /// Changes only when a preset matches; Render reads its material and thickness.
    /// </summary>
    LineStyleProps            currentStyle;

    void Awake()
    {
        lineRenderer   = GetComponent<LineRenderer>();
        // The cap's renderer is fetched so locked edges can recolour the arrow head as well.
        endCapRenderer = endCap.GetComponentInChildren<MeshRenderer>();
    }

    void OnEnable()
    {
        // Clearing the points means a pooled line never shows stale geometry when it is
        // re-enabled.
        Hide();
    }

    void OnDisable()
    {
        Hide();
    }

    public void Init(EdgeInstance edge)
    {
        Hide();

        edgeInstance            = edge;
        this.transform.parent   = edge.transform.parent;

        edgeInstance.lineStyle.Bind(OnLineStyleChanged);
        Render();
    }

    public void Disable()
    {
        // Must run before edgeInstance is cleared, since the unbind goes through it.
        edgeInstance.lineStyle.Unbind(OnLineStyleChanged);
        edgeInstance = null;
        Hide();
        PoolManager.ReleaseObject(this.gameObject);
    }

    public void Hide()
    {
        lineRenderer.positionCount = 0;
    }

    void OnLineStyleChanged(LineStyle lineStyle)
    {
        // The first matching preset wins; if none matches, the previous style stays.
        for (int i = 0; i < styles.Count; i++)
            if (styles[i].style == lineStyle)
            {
                currentStyle                        = styles[i];
                lineRenderer.material               = currentStyle.material;
                lineRenderer.startColor             = currentStyle.color;
                lineRenderer.endColor               = currentStyle.color;
                lineRenderer.startWidth             = currentStyle.thickness;
                lineRenderer.endWidth               = currentStyle.thickness;
                isArrow                             = currentStyle.useArrow;
                break;
            }

        Render();
    }

    public void Render()
    {
        int   iterationCount  = 2;
        // Kept as a float so that i / finalIterIndex divides as floats; with 2 points, t is 0 and
        // then 1.
        float finalIterIndex  = iterationCount - 1; //cache to avoid conversion

        // An edge between two tiles lies flat: it is aligned to its transform and rotated 90
        // degrees about X. Any other edge faces the view.
        bool  flat = edgeInstance.Edge.HubA.Kind == (Kind)Genus.Tile
                &&   edgeInstance.Edge.HubB.Kind == (Kind)Genus.Tile;


        Vector3  posA = edgeInstance.PositionA;
        Vector3  posB = edgeInstance.PositionB;

        Vector3  workPos0 = posA;
        Vector3  workPos1 = posB;

        //dodge nodes for cone of arrow head
        if (isArrow)
        {
            // Pulls the end back toward A; for A at (0,0,0), B at (2,0,0) and an offset of 0.5,
            // the line ends at (1.5,0,0), where the cap sits.
            Vector3 norm = (posA-posB);
            norm.Normalize();
            Vector3 dir = norm * arrowOffset;
            workPos1 += dir;
            endCap.position = workPos1;

            //compute rotaion of the end cap shape
            var camPos    = UnityEngine.Camera.main.transform.position;
            Vector3 forward = (workPos1-workPos0).normalized;
            // Using the direction to the camera as up turns the cap's face toward the viewer.
            Vector3 up = camPos - workPos1 ;
            endCap.rotation = Quaternion.LookRotation(forward, up);
            endCap.localScale = Vector3.one * currentStyle.thickness;
        }

        lineRenderer.alignment      = flat ? LineAlignment.TransformZ : LineAlignment.View;
        lineRenderer.transform.localRotation    = flat ? Quaternion.Euler(90, 0, 0) : Quaternion.identity;
        lineRenderer.positionCount              = iterationCount;

        for (int i = 0; i < iterationCount; i++)
            lineRenderer.SetPosition(i, Vector3.Lerp(workPos0, workPos1, i / finalIterIndex));

        //add encap
        endCap.gameObject.SetActive(isArrow);

        //disabled
        bool isLocked = edgeInstance.Locked;
        // Applied last on every render, so the lock state overrides the style material.
        lineRenderer.material = isLocked ? disabledMaterial : currentStyle.material;
        endCapRenderer.material = isLocked ? disabledMaterial : currentStyle.material;
        lockIcon.gameObject.SetActive(isLocked);
        // The icon sits at the midpoint of the unshortened endpoints, raised by lockOffset.
        lockIcon.transform.position = Vector3.Lerp(posA, posB, 0.5f) + Vector3.up * lockOffset;
    }
}
