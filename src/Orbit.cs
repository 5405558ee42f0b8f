using System;
using UnityEngine;

/// <summary>
/// Camera rig on the main camera. The camera looks at a pivot from distance units away; each
/// frame the pivot moves toward the target position and the orthographic size toward the target
/// size, each covering a damped fraction of the gap. validateOrtho and validateMove, when set,
/// may change a zoomed size and the requested position first (CameraManager limits zoom and pan
/// with them; a size set by framing stands until the player zooms). Input: the scroll wheel zooms;
/// a drag started with InitiateDrag pans while the left button is held; DoOrbit turns the camera
/// about the pivot with the pointer's horizontal movement.
/// </summary>
public class Orbit : MonoBehaviour
{
    [Flags]
    public enum ActiveFlags
    {
        None = 0,
        Move = 1,
        Zoom = 2,
        Rotate = 4
    }

    [Header("Framing")]
    public float FrameProportion = 0.8f;
    [Tooltip("Height of the top UI bar in canvas units")]
    public float UIMarginTop = 0f;
    public float frameProportionMin = 0.5f;
    public float frameProportionMinEditor = 0.3f;

    [Header("Zoom")]
    public float orthoStartSize = 10f;
    public float orthoMinStartSize = 4f;
    public float orthoMinStartSizeEditor = 8f;
    public float orthoMinStartSizeOverworld = 10f;
    public float orthoMinSize = 2f;
    public float orthoMaxSize = 40f;
    [Tooltip("Size change per scroll notch, as a fraction of the size")]
    public float zoomStep = 0.1f;
    [Range(0f, 1f)] public float orthoZoomDamping = 0.15f;
    [Range(0f, 1f)] public float orthoZoomDampingOverworld = 0.05f;
    [HideInInspector] public float orthoZoomDampingCurrent = 0.15f;

    [Header("Move")]
    [Range(0f, 1f)] public float moveDamping = 0.15f;
    [Range(0f, 1f)] public float moveDampingOverworld = 0.05f;
    [HideInInspector] public float moveDampingCurrent = 0.15f;
    [Range(0f, 1f)] public float safeArea = 0.8f;
    [Range(0f, 1f)] public float safeAreaDrag = 0.9f;

    [Header("Orbit")]
    public float distance = 50f;
    public int rotMouseButton = 1;
    [Tooltip("Degrees of turn per pixel of horizontal pointer movement")]
    public float rotSpeed = 0.25f;

    /// <summary>
    /// Clamps a requested orthographic size; also gives the top margins for validateMove.
    /// </summary>
    public Func<float, CameraFramer.OrthoOffset> validateOrtho;
    /// <summary>
    /// Corrects a requested pivot position (size and margins, whether a drag is on).
    /// </summary>
    public Func<Vector3, CameraFramer.OrthoOffset, bool, Vector3> validateMove;

    private Camera cam;
    private bool initialised;

    private Transform targetTransform;
    private Vector3 targetPos;
    private Vector3 pivot;
    private float orthoTargetSize;

    private bool doOrbit;
    private bool dragging;
    private Vector3 lastMousePos;
    private ActiveFlags activeFlags;
    private int lastInputFrame = -1;

    /// <summary>
    /// While true, horizontal pointer movement turns the camera about the pivot.
    /// </summary>
    public bool DoOrbit
    {
        get { return doOrbit; }
        set
        {
            Init();
            if (value && !doOrbit) lastMousePos = Input.mousePosition;
            doOrbit = value;
        }
    }

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Set up on first use, so callers that reach this component before its Awake keep the
    /// target they set.
    /// </summary>
    void Init()
    {
        if (initialised) return;
        initialised = true;

        cam = GetComponent<Camera>();
        pivot = transform.position + transform.forward * distance;
        targetPos = pivot;
        orthoTargetSize = orthoStartSize;
        orthoZoomDampingCurrent = orthoZoomDamping;
        moveDampingCurrent = moveDamping;
        if (cam != null) cam.orthographicSize = orthoStartSize;
    }

    /// <summary>
    /// Follow this transform's position until another target is set.
    /// </summary>
    public void SetTargetPos(Transform target)
    {
        Init();
        targetTransform = target;
        if (target != null) targetPos = target.position;
    }

    public void SetTargetPos(Vector3 position)
    {
        Init();
        targetTransform = null;
        targetPos = position;
    }

    public Vector3 GetTargetPos()
    {
        Init();
        if (targetTransform != null) return targetTransform.position;
        return targetPos;
    }

    public void SetOrthoTargetSize(float size)
    {
        Init();
        orthoTargetSize = size;
    }

    /// <summary>
    /// Jump straight to the target position and size.
    /// </summary>
    public void Reset()
    {
        Init();
        if (targetTransform != null) targetPos = targetTransform.position;
        pivot = targetPos;
        if (cam != null) cam.orthographicSize = orthoTargetSize;
        ApplyPose();
    }

    /// <summary>
    /// Hands the pointer to the camera as a pan: until the left button is released, moving the
    /// pointer drags the board along the ground plane.
    /// </summary>
    public void InitiateDrag()
    {
        Init();
        dragging = true;
        lastMousePos = Input.mousePosition;
        activeFlags |= ActiveFlags.Move;
    }

    /// <summary>
    /// True if the camera is busy with any of the given kinds of input.
    /// </summary>
    public bool GetInputFlags(ActiveFlags flags)
    {
        return (activeFlags & flags) != 0;
    }

    /// <summary>
    /// Reads the pointer for drag and orbit. Runs once a frame, whether called by the draw
    /// manager or by this component's own Update.
    /// </summary>
    public void UpdateFSM()
    {
        Init();
        if (lastInputFrame == Time.frameCount) return;
        lastInputFrame = Time.frameCount;

        Vector3 mousePos = Input.mousePosition;
        activeFlags = ActiveFlags.None;

        if (dragging)
        {
            if (Input.GetMouseButton(0))
            {
                Vector3 from, to;
                if (cam != null && GroundPoint(lastMousePos, out from) && GroundPoint(mousePos, out to))
                {
                    // The ground point under the pointer stays under it.
                    Vector3 basePos = targetTransform != null ? targetTransform.position : targetPos;
                    targetTransform = null;
                    targetPos = basePos + (from - to);
                }
                activeFlags |= ActiveFlags.Move;
            }
            else
            {
                dragging = false;
            }
        }

        // A notch forward (up) zooms in, a notch back zooms out.
        float scroll = Input.mouseScrollDelta.y;
        if (scroll != 0f)
        {
            orthoTargetSize *= Mathf.Pow(1f + zoomStep, -scroll);
            activeFlags |= ActiveFlags.Zoom;
        }

        if (doOrbit)
        {
            float dx = mousePos.x - lastMousePos.x;
            if (dx != 0f)
            {
                transform.rotation = Quaternion.Euler(0f, dx * rotSpeed, 0f) * transform.rotation;
            }
            activeFlags |= ActiveFlags.Rotate;
        }

        lastMousePos = mousePos;
    }

    void Update()
    {
        Init();
        UpdateFSM();

        if (targetTransform != null) targetPos = targetTransform.position;

        CameraFramer.OrthoOffset orthoOffset;
        if (validateOrtho != null)
        {
            orthoOffset = validateOrtho(orthoTargetSize);
            if (GetInputFlags(ActiveFlags.Zoom)) orthoTargetSize = orthoOffset.orthoSize;
        }
        else
        {
            orthoTargetSize = Mathf.Clamp(orthoTargetSize, orthoMinSize, orthoMaxSize);
            orthoOffset = new CameraFramer.OrthoOffset(orthoTargetSize, 0f, 0f);
        }

        if (cam != null)
        {
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, orthoTargetSize, DampFraction(orthoZoomDampingCurrent));
        }

        if (validateMove != null)
        {
            targetPos = validateMove(targetPos, orthoOffset, dragging);
        }

        pivot = Vector3.Lerp(pivot, targetPos, DampFraction(moveDampingCurrent));
        ApplyPose();
    }

    void ApplyPose()
    {
        transform.position = pivot - transform.forward * distance;
    }

    /// <summary>
    /// A damping value is the fraction of the gap closed in one frame at 60 frames a second;
    /// this gives the same motion at other frame lengths.
    /// </summary>
    static float DampFraction(float damping)
    {
        damping = Mathf.Clamp01(damping);
        if (damping >= 1f) return 1f;
        return 1f - Mathf.Pow(1f - damping, Time.deltaTime * 60f);
    }

    /// <summary>
    /// Where the pointer's ray meets the horizontal plane through the target.
    /// </summary>
    bool GroundPoint(Vector3 screenPos, out Vector3 point)
    {
        Plane ground = new Plane(Vector3.up, targetPos);
        Ray ray = cam.ScreenPointToRay(screenPos);
        float enter;
        if (ground.Raycast(ray, out enter))
        {
            point = ray.GetPoint(enter);
            return true;
        }
        point = Vector3.zero;
        return false;
    }
}
