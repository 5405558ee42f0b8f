/*
 * Tilts the object toward the mouse, easing each frame toward a rotation set by the cursor's
 * offset from the viewport centre.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuOrbit : MonoBehaviour
{
    public float xRotation;
    public float yRotation;
    public float speed;

    void Awake(){
    }

    void Update(){
        var mousePos = Input.mousePosition;
        var v = Camera.main.ScreenToViewportPoint(mousePos);

        var prevRot = transform.localRotation;
        var nextRot = Quaternion.Euler(new Vector3((0.5f-v.y)*-yRotation,(v.x-0.5f)*-xRotation));
        // The blend factor is angle over speed; Slerp clamps it, so a gap of speed degrees or more
        // snaps straight to the target.
        transform.localRotation = Quaternion.Slerp(prevRot, nextRot, Quaternion.Angle(prevRot, nextRot)/speed);
    }
}
