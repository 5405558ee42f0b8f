/*
 * Shows one sprite line between two points, picking one of three sprite renderers by edge type.
 * Render activates the matching sprite and hides the others, places it at the start point, aims it
 * along the line, rolls it toward the main camera and stretches its width to the line's length.
 * The debug fields keep the last Render inputs and results so OnDrawGizmos can draw them in the
 * editor.
 */
using UnityEngine;

using MonsterLove.StateMachine;

public class SelectionLine : MonoBehaviour
{
    [SerializeField]
    public SpriteRenderer lineDefault;
    [SerializeField]
    public SpriteRenderer lineDir;
    [SerializeField]
    public SpriteRenderer lineInstant;

    protected void Awake()
    {
        Hide();
    }

    public void Hide()
    {
        lineDefault.gameObject.SetActive(false);
        lineDir.gameObject.SetActive(false);
        lineInstant.gameObject.SetActive(false);
    }

    public void Render(Vector3 from, Vector3 to, Edge.Types edgeType)
    {
        debugFrom = from;
        debugTo = to;

        // Clamping the target height at zero keeps the line from aiming below y = 0.
        to.y = Mathf.Max(to.y, 0);

        var lineRenderer = ActivateLineType(edgeType);

        lineRenderer.transform.position = from;

        var lineDir = (to - from);
        debugNormal = lineDir;

        var lineObject = lineRenderer.gameObject;
        Math3d.LookRotationExtended(
            ref lineObject,
            lineDir,
            Vector3.up,
            Vector3.right,
            Vector3.up
        );

        var cameraTransform = Camera.main.transform;

        // The roll is found from the sprite's right axis projected against the camera-to-start
        // direction, then measured from the sprite's forward axis.
        var playerDir = from - cameraTransform.position;
        var proj = Math3d.ProjectVectorOnPlane(lineRenderer.transform.right, playerDir);
        debugProj = proj;
        debugY = lineRenderer.transform.up;
        var angle = Vector3.Angle(lineRenderer.transform.forward, proj);
        // The angle from Vector3.Angle is always 0 to 180, so the roll is always applied in the
        // same sense around the sprite's own length (its local X).
        lineRenderer.transform.Rotate(Vector3.right, angle, Space.Self);

        var lenDir = lineDir.magnitude;
        var size = lineRenderer.size;
        // Width is set to the line length, so a line from (0,0,0) to (3,0,4) is 5 units wide;
        // SpriteRenderer.size only changes drawing in sliced or tiled draw mode.
        size.x = lenDir;
        lineRenderer.size = size;
    }

    protected SpriteRenderer ActivateLineType(Edge.Types edgeType)
    {
        // Hiding all three first leaves exactly the chosen renderer visible; other edge types log
        // an error and leave result null.
        Hide();

        SpriteRenderer result = null;

        switch (edgeType)
        {
            case Edge.Types.Default:
                result = lineDefault;
                break;
            case Edge.Types.Forward:
                result = lineDir;
                break;
            case Edge.Types.Instant:
                result = lineInstant;
                break;
            default:
                Debug.LogError("EdgeType " + edgeType + " is not supported");
                break;

        }

        result.gameObject.SetActive(true);

        return result;
    }

    /// <summary>
    /// Written by Render only for gizmo drawing; they do not affect the line itself.
    /// </summary>
    Vector3 debugFrom;
    Vector3 debugTo;
    Vector3 debugNormal;
    Vector3 debugProj;
    Vector3 debugY;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(debugFrom, debugTo);

        DrawPlane(debugFrom, debugNormal);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(debugFrom, debugFrom + debugProj);

        Gizmos.color = Color.green;
        Gizmos.DrawLine(debugFrom, debugFrom + debugY);

    }

    void DrawPlane(Vector3 pos, Vector3 normal)
    {
        // A zero normal is skipped because LookRotation needs a non-zero direction, which also
        // covers the state before the first Render.
        if (normal.sqrMagnitude == 0f)
            return;

        var rot = Quaternion.LookRotation(normal);

        Gizmos.matrix = Matrix4x4.TRS(pos, rot, Vector3.one);

        Color32 col = Color.blue;
        col.a = 125;
        Gizmos.color = col;
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(1,1,0.0001f));

        // The gizmo matrix and color are reset so later gizmo calls are not drawn in this plane's
        // space.
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = Color.white;
    }
}
