/*
 * Animates a mask that spotlights two board cells, publishing its scales, alphas and flags as
 * bindable properties for views while moving targetA and targetB in the world. A focus request in
 * Idle shrinks the mask from full-screen size onto the first cell and waits dragDelay. It then
 * slides targetB to the second cell while arrows fade in, and holds in Attract with arrows
 * running. A cancel in Focus, Drag or Attract fades out while growing back to full screen, then
 * returns to Idle. Unity's Update raises the driver's Update event each frame, which runs the
 * current state's _Update method.
 */
using MonsterLove.Data;
using MonsterLove.StateMachine;
using UnityEngine;

public class MaskController : MonoBehaviour
{
    public MonsterLove.Data.PropertyStore<MaskState> state = new (MaskState.Idle);

    public MonsterLove.Data.PropertyStore<bool> maskVisible = new (false);
    public MonsterLove.Data.PropertyStore<float> scaleA = new (1.0f);
    public MonsterLove.Data.PropertyStore<float> scaleB = new (1.0f);
    public MonsterLove.Data.PropertyStore<float> alpha = new (0.0f);
    public MonsterLove.Data.PropertyStore<float> arrowAlpha = new (0.0f);
    public MonsterLove.Data.PropertyStore<bool> arrowsRunning = new ();

    public Camera maskCamera;
    public Transform targetA;
    public Transform targetB;
    public Vector3 floorOffset;
    
    public float focusDuration;
    public AnimationCurve focusEase;

    public float dragDelay;
    public float dragDuration;
    public AnimationCurve dragEase;

    public float fadeDuration;
    public AnimationCurve fadeEase;

    Vector3 targetPosA;
    Vector3 targetPosB;

    /// <summary>
    /// Driver events are routed to the current state's method with the matching suffix, so
    /// FocusRequest acts only in Idle and Cancelled only in Focus, Drag and Attract.
    /// </summary>
    private StateMachine<MaskState, Driver> fsm;

    float focusStartScale;
    float focusStartTime;
    float dragStartTime;

    float fadeStartTime;
    float fadeEndScale;

    private StateDispatcher<MaskState, Node, Node> aotStub;
    
    public enum MaskState
    {
        Idle,
        Focus,
        Drag,
        Attract,
        Fade
    }
    

    class Driver
    {
        public StateEvent Update;
        public StateEvent Cancelled;
        public StateEvent<CellEntity, CellEntity> FocusRequest;
    }

    void Awake()
    {
        fsm = new StateMachine<MaskState, Driver>(this);
        // Subscribed before the first ChangeState so that state already reads Idle after Awake.
        fsm.Changed += (s) =>
        {
            state.Value = s;
        };

        fsm.ChangeState(MaskState.Idle);
    }

    void Update()
    {
        fsm.Driver.Update.Invoke();
    }

    public void FocusTwoActors(IActor actorA, IActor actorB)
    {
        fsm.Driver.FocusRequest.Invoke(actorA.Cell, actorB.Cell);
    }

    public void HideMask()
    {
        fsm.Driver.Cancelled.Invoke();
    }

    /// <summary>
    /// Jumps straight to Idle, skipping the Fade animation.
    /// </summary>
    public void Reset()
    {
        fsm.ChangeState(MaskState.Idle);
    }

    void Idle_Enter()
    {
        maskVisible.Value = false;
        alpha.Value = 0.0f;
        arrowAlpha.Value = 0.0f;
        arrowsRunning.Value = false;
    }

    void Idle_FocusRequest(CellEntity cellA, CellEntity cellB)
    {
        targetPosA = cellA.WorldPositionFloor + floorOffset;
        targetPosB = cellB.WorldPositionFloor + floorOffset;
        fsm.ChangeState(MaskState.Focus);
    }

    void Focus_Enter()
    {
        // Starting from a scale that covers the whole view makes the mask begin fully open and
        // then close in on the first cell.
        focusStartScale = CalculateFullScreenScale(targetPosA, maskCamera);
        scaleA.Value = focusStartScale;
        scaleB.Value = 1.0f;
        alpha.Value = 1.0f;

        targetA.position = targetPosA;
        // Both targets sit on the first cell until Drag moves targetB.
        targetB.position = targetPosA;
        maskVisible.Value = true;

        focusStartTime = Time.time;
    }

    void Focus_Update()
    {
        float tick = GetTick(Time.time, focusStartTime, focusDuration);
        scaleA.Value = Mathf.Lerp(focusStartScale, 1.0f, focusEase.Evaluate(tick));

        if (tick >= 1.0f)
        {
            // Drag starts dragDelay after the shrink ends; with focusDuration 0.5 and dragDelay
            // 0.3, that is 0.8 seconds after entering Focus.
            if (Time.time >= focusStartTime + focusDuration + dragDelay)
            {
                fsm.ChangeState(MaskState.Drag);
            }
        }
    }

    void Focus_Cancelled()
    {
        fsm.ChangeState(MaskState.Fade);
    }

    void Drag_Enter()
    {
        targetA.position = targetPosA;
        targetB.position = targetPosA;

        dragStartTime = Time.time;
    }

    void Drag_Update()
    {
        float tick = GetTick(Time.time, dragStartTime, dragDuration);
        targetB.position = Vector3.Lerp(targetPosA, targetPosB, dragEase.Evaluate(tick));
        // Arrow alpha follows the raw tick, not dragEase.
        arrowAlpha.Value = Mathf.Lerp(0.0f, 1.0f, tick);
        if (tick >= 1.0f)
        {
            fsm.ChangeState(MaskState.Attract);
        }
    }

    void Drag_Cancelled()
    {
        fsm.ChangeState(MaskState.Fade);
    }

    /// <summary>
    /// Attract has no update method, so it holds until a cancel arrives.
    /// </summary>
    void Attract_Enter()
    {
        arrowsRunning.Value = true;
    }

    void Attract_Cancelled()
    {
        fsm.ChangeState(MaskState.Fade);
    }

    void Fade_Enter()
    {
        arrowsRunning.Value = false;
        fadeStartTime = Time.time;
        fadeEndScale = CalculateFullScreenScale(targetPosA, maskCamera);
    }

    void Fade_Update()
    {
        float tick = GetTick(Time.time, fadeStartTime, fadeDuration);
        alpha.Value = Mathf.Lerp(1.0f, 0.0f, fadeEase.Evaluate(tick));
        arrowAlpha.Value = Mathf.Lerp(1.0f, 0.0f, fadeEase.Evaluate(tick));
        scaleB.Value = Mathf.Lerp(1.0f, fadeEndScale, fadeEase.Evaluate(tick));
        // Both scales follow one value, growing from 1 to the full-screen scale as alpha drops.
        scaleA.Value = scaleB.Value;

        if (tick >= 1.0f)
        {
            fsm.ChangeState(MaskState.Idle);
        }
    }

    /// <summary>
    /// Casts rays through the four viewport corners onto the y = 0 plane and returns the largest
    /// corner distance from position plus one, never below 1; a farthest corner 7 units away gives
    /// 8.
    /// </summary>
    float CalculateFullScreenScale(Vector3 position, Camera cam)
    {
        Plane p = new Plane(Vector3.up, Vector3.zero);
        float  maxDist = -1.0f;
        float  maxScale = 1.0f;
        for (int i = 0; i < 4; i++)
        {
            // Gives viewport corners (0,0), (0,1), (1,0), (1,1), covering the full camera view.
            float x = Mathf.Floor(i/2);
            float y = (i %2);
            Ray ray = cam.ViewportPointToRay(new Vector3(x, y));
            p.Raycast(ray, out float enter);
            Vector3 corner = ray.GetPoint(enter);

            float r1 = (position - corner).sqrMagnitude;
            if (r1 > maxDist)
            {
                maxDist = r1;
                float r = (position - corner).magnitude;

                maxScale = Mathf.Max(maxScale, r + 1.0f);
            }

            
        }

        return maxScale;
    }

    float GetTick(float time, float startTime, float duration)
    {
        // Returns the fraction of duration elapsed, clamped to 0..1; 0.3 seconds into a 1.2 second
        // tween gives 0.25.
        return Mathf.Clamp01((time - startTime) / duration);
    }
}
