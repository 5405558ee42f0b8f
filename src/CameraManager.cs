/*
 * Keeps the main camera framed on a CameraTargetGroup. FrameItems takes the group's bounding box
 * in the camera's current view space, sizes it with CameraFramer and hands a target position and
 * orthographic size to Orbit, which calls back into ValidateOrtho and ValidateMove to clamp zoom
 * and panning by ViewController.VIEW_MODE. Level preload resets the pose; level load frames the
 * default group or, in overworld mode, the overworld's group once that view is ready.
 */
using UnityEngine;
using UnityEngine.Serialization;
using RSG;


public class CameraManager : MonoBehaviour
{
    [FormerlySerializedAs("camTargetGroup")]
    public CameraTargetGroup defaultCamTargetGroup;

    private Camera           cam;
    private Transform        camTransform;

    private Vector3          startPos;
    private Quaternion       startRot;

    private Orbit            camOrbit;
    private Transform        defaultPivot;
    private TileManager      tileManager;
    private ProgressManager  progressManager;
    private OverworldController overworldController;
    private ViewController viewController;

    /// <summary>
    /// The group both validation callbacks measure; FrameItems replaces it, falling back to the
    /// default group.
    /// </summary>
    private CameraTargetGroup currentCamTargetGroup;

    private Matrix4x4 _debugMatrix;
    private Bounds _debugBounds;
    private Bounds _debugBoundsSource;
    private Vector3 _debugScreenRect;
    private Vector3 _debugScreenCentre;
    private Vector3 _debugTargetPos;
    private Vector3 _debugTargetOffset;
    private Vector3 _debugSafeAreaRect;
    private float safeArea;

    void Awake()
    {
        // Pivot at the world origin, parented under the scene root, used as the orbit target at
        // start and on Reset.
        GameObject sceneRoot = Main.SafeFind("Scene");
        GameObject defPivotObj = new GameObject("Default Pivot");
        defaultPivot = defPivotObj.transform;
        defaultPivot.position = new Vector3(0,0,0);
        defaultPivot.parent = sceneRoot.transform;

        // Start rotation is fixed in code while start position comes from the scene camera; Reset
        // restores both.
        startRot = Quaternion.Euler(42, 45, 0);
        cam = Camera.main;

        camTransform = cam.transform;
        startPos = camTransform.position;

        camOrbit = cam.GetComponent<Orbit>();
        camOrbit.SetTargetPos(defaultPivot);
        camOrbit.validateOrtho = ValidateOrtho;
        camOrbit.validateMove = ValidateMove;

        currentCamTargetGroup = defaultCamTargetGroup;

        tileManager = Main.GetManager<TileManager>();
        progressManager = Main.GetManager<ProgressManager>();
        viewController = Main.GetView<ViewController>();
        overworldController = Main.GetView<OverworldController>();
    }

    void OnLevelPreload(LevelManager.LevelLoadKind kind)
    {
        // An incremental restore keeps the current camera; any other load kind resets it.
        if (kind == LevelManager.LevelLoadKind.IncrementalRestore)
        {
            return;
        }
        Reset();
    }

    void OnLevelLoad(LevelManager.LevelLoadKind kind)
    {
        if (kind == LevelManager.LevelLoadKind.IncrementalRestore)
        {
            return;
        }

        if (viewController.IsInOverworldMode)
        {
            // Framing needs the overworld's target group, so it waits for Ready and frames in
            // OnOverworldReady.
            if (!overworldController.IsReady)
            {
                overworldController.Ready += OnOverworldReady;
                return;
            }

            FrameItems(true, overworldController.GetCurrentCamTargetGroup());
        }
        else
        {
            FrameItems(true);
        }
    }

    private void OnOverworldReady()
    {
        // Unsubscribes first so each subscription made in OnLevelLoad frames only once.
        overworldController.Ready -= OnOverworldReady;
        FrameItems(true, overworldController.GetCurrentCamTargetGroup());
    }

    void OnDrawGizmos()
    {
        // Matrix and colour are restored afterwards; boxes drawn under _debugMatrix are in camera
        // space, the sphere and line in world space.
        Matrix4x4 oldMat = Gizmos.matrix;
        Color oldCol = Gizmos.color;
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(_debugBoundsSource.center, _debugBoundsSource.size);
        Gizmos.matrix = _debugMatrix;
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(_debugBounds.center, _debugBounds.size);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(_debugScreenCentre, _debugScreenRect);
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(_debugScreenCentre, _debugSafeAreaRect);

        Gizmos.matrix = oldMat;
        Gizmos.color = oldCol;
        Gizmos.DrawSphere(_debugTargetPos, 0.2f);
        Gizmos.DrawLine(_debugTargetPos, _debugTargetOffset);
    }


    public void Reset()
    {
        // The pose is restored before framing because FrameItems builds its view matrix from the
        // current camera transform.
        camTransform.position = startPos;
        camTransform.rotation = startRot;
        camOrbit.SetTargetPos(defaultPivot);
        FrameItems(true);
    }

    public void FrameItems(bool jumpToDestination = true)
    {
        // A call with only the bool, such as FrameItems(true), resolves to this overload in C#, so
        // it frames the default group.
        FrameItems(jumpToDestination, defaultCamTargetGroup);
    }

    public void FrameItems(bool jumpToDestination, CameraTargetGroup targetGroup = null)
    {
        // Null falls back to the default group, which also becomes the group the validation
        // callbacks use from now on.
        currentCamTargetGroup = targetGroup ?? defaultCamTargetGroup;

        Matrix4x4 viewMatrix = Matrix4x4.TRS(camTransform.position, camTransform.rotation, Vector3.one);

        Bounds viewSpaceBounds = currentCamTargetGroup.GetViewSpaceBoundingBox(viewMatrix);
        CameraFramer.OrthoOffset orthoOffset = CameraFramer.CalculateOrthographicSize(viewSpaceBounds, cam.aspect, camOrbit.FrameProportion, camOrbit.UIMarginTop);

        float orthoSize = orthoOffset.orthoSize;
        // Target is the box centre raised by half the top margin in view space; a 1-unit margin
        // raises it 0.5, leaving the margin free at the top.
        Vector3 targetPos = viewMatrix.MultiplyPoint3x4(viewSpaceBounds.center + Vector3.up * orthoOffset.topMarginViewUnits / 2f);


        //eDebug
        _debugMatrix = viewMatrix;
        _debugBounds = viewSpaceBounds;
        _debugTargetPos = _debugTargetOffset = targetPos;
        _debugBoundsSource = currentCamTargetGroup.BoundingBox;
        _debugScreenRect = new Vector3(cam.aspect * orthoSize * 2f, orthoSize * 2f);
        _debugScreenCentre = viewMatrix.inverse.MultiplyPoint3x4(targetPos);

        Debug.Log("View Mode " + ViewController.VIEW_MODE);

        // Minimums apply in order: the start minimum, then a fixed editor size replaces it in edit
        // mode with at most one tile, then overworld mode raises it to the overworld minimum.
        orthoSize = Mathf.Max(camOrbit.orthoMinStartSize, orthoSize);
        if (ViewController.VIEW_MODE == ViewController.Modes.Edit && tileManager.Tiles.Count <= 1)
        {
            orthoSize = camOrbit.orthoMinStartSizeEditor;
        }

        if (ViewController.VIEW_MODE == ViewController.Modes.Overworld)
        {
            orthoSize = Mathf.Max(orthoSize, camOrbit.orthoMinStartSizeOverworld);
        }

        // start camera at estimated goal while we're still figuring out the camera for the next level,
        // so we can calculate the offset
        // this is a bit of a janky fix to fit in FrameItem() still handling the case the camera is already close to the target
        camOrbit.SetTargetPos(targetPos);
        // Orbit receives target and size; camOrbit.Reset is called only when jumpToDestination is
        // true.
        camOrbit.SetOrthoTargetSize(orthoSize);

        if (jumpToDestination)
        {
            camOrbit.Reset();
        }
    }

    public Camera Camera
    {
        get { return cam; }
    }

    public Transform CameraTransform
    {
        get { return camTransform; }
    }

    /// <summary>
    /// Members always join the default group, not currentCamTargetGroup.
    /// </summary>
    public void RegisterGroupMember(CameraTargetGroupMember member, float weight, float radius)
    {
        defaultCamTargetGroup.AddMember(member.transform, weight, radius);
    }

    public void DeregisterGroupMember(CameraTargetGroupMember member)
    {
        defaultCamTargetGroup.RemoveMember(member.transform);
    }

    /// <summary>
    /// Zoom callback: turns a proposed ortho size into the size to use, plus the current group's
    /// top margin, and picks the zoom damping for the mode.
    /// </summary>
    private CameraFramer.OrthoOffset ValidateOrtho(float orthoSize)
    {   
        Matrix4x4 viewMatrix = Matrix4x4.TRS(camTransform.position, camTransform.rotation, Vector3.one);

        Bounds viewSpaceBounds = currentCamTargetGroup.GetViewSpaceBoundingBox(viewMatrix);
        bool lockedOrthoSize = false;
        float residualFrameProportion = 1f;
        // Reset to the default on every call, so the overworld damping only holds while in that
        // mode.
        camOrbit.orthoZoomDampingCurrent = camOrbit.orthoZoomDamping;
        switch (ViewController.VIEW_MODE)
        {
            case ViewController.Modes.Intro:
                lockedOrthoSize = true;
                break;

            case ViewController.Modes.Edit:
                residualFrameProportion = camOrbit.frameProportionMinEditor;
                break;

            case ViewController.Modes.Overworld:
                lockedOrthoSize = true;
                camOrbit.orthoZoomDampingCurrent = camOrbit.orthoZoomDampingOverworld;
                break;

            default:
                residualFrameProportion = camOrbit.frameProportionMin;
                break;
        }

        
        CameraFramer.OrthoOffset orthoOffset = new CameraFramer.OrthoOffset(orthoSize, 0f, 0f);
        // Intro and overworld ignore the proposed size and keep the size that frames the group at
        // FrameProportion, at least the overworld minimum in overworld mode.
        if (lockedOrthoSize) {
            orthoOffset = CameraFramer.CalculateOrthographicSize(viewSpaceBounds, cam.aspect, camOrbit.FrameProportion, camOrbit.UIMarginTop);
            float frameSize = orthoOffset.orthoSize;
            if (viewController.IsInOverworldMode)
            {
                frameSize = Mathf.Max(frameSize, camOrbit.orthoMinStartSizeOverworld);
            }
            orthoSize = frameSize;
        }
        else {
            // Other modes only cap zooming out at the size where the group fills
            // residualFrameProportion of the view; a cap of 9 turns a proposed 12 into 9 and
            // leaves 6 alone.
            orthoOffset = CameraFramer.CalculateOrthographicSize(viewSpaceBounds, cam.aspect, residualFrameProportion, camOrbit.UIMarginTop);
            float frameSize = orthoOffset.orthoSize;
            
            orthoSize = Mathf.Min(orthoSize, frameSize);
        }
        // Clamped last, so orthoMinSize and orthoMaxSize override both mode rules.
        orthoSize = Mathf.Clamp(orthoSize, camOrbit.orthoMinSize, camOrbit.orthoMaxSize);
        return new CameraFramer.OrthoOffset(orthoSize, orthoOffset.topMarginOrtho, orthoOffset.topMarginViewUnits);
    }

    /// <summary>
    /// Pan callback: returns a new target so content larger than the screen is not panned too far
    /// past an edge, using the drag safe area while the mouse is down.
    /// </summary>
    private Vector3 ValidateMove(Vector3 targetPos, CameraFramer.OrthoOffset orthoOffset, bool mouseDown)
    {

        bool lockPosition = false;
        camOrbit.moveDampingCurrent = camOrbit.moveDamping;
        switch (ViewController.VIEW_MODE)
        {
            case ViewController.Modes.Intro:
                lockPosition = true;
                break;

            case ViewController.Modes.Overworld:
                lockPosition = true;
                camOrbit.moveDampingCurrent = camOrbit.moveDampingOverworld;
                break;
        }
        
        Matrix4x4 viewMatrix = Matrix4x4.TRS(camTransform.position, camTransform.rotation, Vector3.one);

        Bounds viewSpaceBounds = currentCamTargetGroup.GetViewSpaceBoundingBox(viewMatrix);

        float orthoSize = orthoOffset.orthoSize;
        // Holds topMarginViewUnits, so halving it below gives the same offset FrameItems uses.
        float topMarginOrtho = orthoOffset.topMarginViewUnits;
        float screenHeight = orthoSize * 2;
        float screenWidth = orthoSize * 2 * cam.aspect;

        Vector3 screenSize = new Vector3(screenWidth, screenHeight, 0f);

        Vector3 viewSpacePos = viewMatrix.inverse.MultiplyPoint3x4(targetPos);
        Vector3 shift = Vector3.zero;

        safeArea = mouseDown ? camOrbit.safeAreaDrag : camOrbit.safeArea;
        float safeScreenHeight = safeArea * screenHeight;
        float safeScreenWidth  = safeArea * screenWidth;
        // Half-extent of the safe box around the view centre: safeArea 0.75 and height 10 give 7.5
        // - 5 = 2.5.
        float growthVariantHeight = safeScreenHeight - screenHeight / 2f;
        float growthVariantWidth = safeScreenWidth - screenWidth / 2f;

        

        //bounds too large for screen, stop panning camera vertically (bounds top edge)
        if (viewSpaceBounds.max.y < viewSpacePos.y + growthVariantHeight && viewSpaceBounds.min.y < viewSpacePos.y - screenHeight / 2f)
        {
            shift.y = viewSpaceBounds.max.y - (viewSpacePos.y + growthVariantHeight);
        }


        //bounds too large for screen, stop panning camera vertically (bounds bottom edge)
        if (viewSpaceBounds.min.y > viewSpacePos.y - growthVariantHeight && viewSpaceBounds.max.y > viewSpacePos.y + screenHeight / 2f)
        {
            shift.y = viewSpaceBounds.min.y - (viewSpacePos.y - growthVariantHeight);
        }

        

        //bounds too large for screen, stop panning camera horizontally (bounds right edge)
        if (viewSpaceBounds.max.x < viewSpacePos.x + growthVariantWidth && viewSpaceBounds.min.x < viewSpacePos.x - screenWidth / 2f)
        {
            shift.x += viewSpaceBounds.max.x - (viewSpacePos.x + growthVariantWidth);
        }


        //bounds too large for screen, stop panning camera horizontally (bounds left edge)
        if (viewSpaceBounds.min.x > viewSpacePos.x - growthVariantWidth && viewSpaceBounds.max.x > viewSpacePos.x + screenWidth / 2f)
        {
            shift.x += viewSpaceBounds.min.x - (viewSpacePos.x - growthVariantWidth);
        }

        Vector3 worldShift = viewMatrix.MultiplyPoint3x4(viewSpacePos + shift);

        Plane plane = new Plane(Vector3.up, Vector3.up * worldShift.y);

        Vector3 worldCenter = plane.ClosestPointOnPlane(worldShift);

        _debugTargetPos = targetPos;
        if (lockPosition)
        {
            // Locked modes drop the proposed position and pin the view to the group centre with
            // the top-margin offset.
            targetPos = viewMatrix.MultiplyPoint3x4(viewSpaceBounds.center + Vector3.up * (topMarginOrtho / 2f)); //Static position (lock position, camera is zoomed to max)
        }
        else
        {
            // Moves a fraction of the way each call: moveDampingCurrent 0.1 closes a 10-unit gap
            // by 1.
            targetPos = targetPos + (worldCenter - targetPos) * camOrbit.moveDampingCurrent;
        }
        
        // Records this step for OnDrawGizmos; the safe-area rect is twice the growth values.
        _debugMatrix = viewMatrix;
        _debugBoundsSource = currentCamTargetGroup.BoundingBox;
        _debugBounds = viewSpaceBounds;
        _debugScreenRect = screenSize;
        _debugScreenCentre = viewSpacePos + shift;
        _debugSafeAreaRect = new Vector3(growthVariantWidth * 2f, growthVariantHeight * 2f, 0);
        _debugTargetOffset = targetPos;

        return targetPos;
    }
}
