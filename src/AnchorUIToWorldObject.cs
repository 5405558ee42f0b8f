/*
 * Makes a UI element follow a world transform, either directly or by projecting from the world
 * camera into the screen camera's space. A tween can glide the followed point from the current
 * target to a queued one. SetNextTarget queues the target and FocusNextTarget runs the ease. When
 * the tween completes, the queued target becomes the target.
 */
using MonsterLove;
using UnityEngine;

public class AnchorUIToWorldObject : MonoBehaviour {
    public Camera camScreen;
    public Camera camWorld;
    public Transform target;
    public AnimationCurve newTargetEase;

    public bool useScreenSpace;
    public AnchorUIToWorldObject satellite;

    private Transform nextTarget;
    private Vector3 virtualPos ;
    private TweenInstance newTargetTween;


    void Awake() {
        newTargetTween = new TweenInstance();
    }

    void LateUpdate() {
        FollowAnchor();
    }

    void FollowAnchor() {
        if(target == null) { return; }

        // While the tween runs, its Updated handler owns virtualPos, so it must not be overwritten
        // here.
        if(!newTargetTween.Running) {
            virtualPos = target.position;
        }

        if(!useScreenSpace) {
            // Get the screen scaled position in 3D world space
            var puckPosInScreen = camWorld.WorldToScreenPoint(virtualPos);

            // Keeps the element's own z, so only its screen x and y follow the target.
            transform.position = camScreen.ScreenToWorldPoint(new Vector3(puckPosInScreen.x, puckPosInScreen.y, transform.position.z));
        }
        else {
            transform.position = virtualPos;
        }
    }

    public void SetNextTarget(Transform nextTarget) {
        this.nextTarget = nextTarget;
    }

    public void FocusNextTarget(float duration) {
        if (nextTarget == null) {
            return;
        }

        newTargetTween.duration = duration;

        // Handlers are attached only the first time the tween is used, so repeated calls don't
        // stack subscriptions. The handlers read target and nextTarget when they run, so later
        // targets still apply.
        if (!newTargetTween.Used) {
            newTargetTween.Updated += delegate(float t) {
                virtualPos = Vector3.Lerp(
                    target.position,
                    nextTarget.position,
                    newTargetEase.Evaluate(t)
                );
            };

            newTargetTween.Completed += () => {
                target = nextTarget;
                nextTarget = null;
            };
        }
        newTargetTween.Play(false);
    }

    public void ExitEarly() {
        newTargetTween.Stop(true);
    }
}
