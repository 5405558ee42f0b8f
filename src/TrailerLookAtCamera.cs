/*
 * Turns this object to face the main camera every frame.
 */
using UnityEngine;

public class TrailerLookAtCamera : MonoBehaviour {
    Transform camTrans;
    Transform trans;
    void Start()
    {
        // The main camera is cached once, so a later camera switch is not followed.
        camTrans = Camera.main.transform;
        trans = transform;
    }


    void Update () {
        var targetPos = camTrans.position;
        // Using its own current up as the hint keeps the roll close to the previous frame.
        trans.LookAt(targetPos, trans.up);
    }
}
