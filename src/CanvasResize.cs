/*
 * Rescales this object to fit the main camera's view and recomputes whenever the camera's viewport
 * rect or the screen size changes. The height comes from the field of view, and the width is that
 * height times the viewport's aspect. With fixed proportions, the larger of the two is used on all
 * axes.
 */
using UnityEngine;

public class CanvasResize : MonoBehaviour {
    public bool fixedProprotions = false;

    private Camera cam;
    private float ratio;
    private Rect lastRect;
    private float lastHeight, lastWidth;

    void Start () {
        cam = Camera.main;
        ratio = transform.localScale.y / transform.localScale.x;
        Resize();
    }

    void LateUpdate() {
        if(IsDirty()) {
            Resize();
        }
    }

    void Resize() {
        // The tangent of half the field of view, times 19, times 2; for example, 60 degrees gives
        // about 21.9.
        float targetAspect = Mathf.Tan(0.5F * Camera.main.fieldOfView * Mathf.Deg2Rad) * 19 * 2f;
        // Scaled by the viewport aspect; a full 1920x1080 viewport turns 21.9 into about 39.
        float setHeight = targetAspect * (Screen.width * cam.rect.width) / (Screen.height * cam.rect.height);

        if (fixedProprotions) {
            float use = Mathf.Max(setHeight, targetAspect);
            transform.localScale = new Vector3(use, use, use);
        }
        else {
            transform.localScale = new Vector3(setHeight, targetAspect, 1);
        }

        // Stored so IsDirty can compare against the next frame's values.
        lastRect = cam.rect;
        lastHeight = Screen.height;
        lastWidth = Screen.width;
    }

    private bool IsDirty() {
        if (lastRect != cam.rect || lastWidth != Screen.width || lastHeight != Screen.height) {
            return true;
        }

        return false;
    }
}
