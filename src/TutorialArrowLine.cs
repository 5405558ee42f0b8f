/*
 * Lays out its child arrows evenly between two anchors, points them from A toward B, and passes
 * run state and alpha to each arrow. Awake collects the arrows in hierarchy order and numbers
 * them, which sets their stagger order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialArrowLine : MonoBehaviour
{
    List<TutorialArrow> arrows = new List<TutorialArrow>(4);

    public Transform anchorA;
    public Transform anchorB;

    bool snapToAnchors;

    void Awake()
    {
        GetComponentsInChildren<TutorialArrow>(arrows);
        for(int i = 0; i < arrows.Count; i++)
        {
            arrows[i].index = i;
        }
    }

    public void SetRunning(bool isRunning)
    {
        for (int i = 0; i < arrows.Count; i++)
        {
            if (isRunning)
            {
                arrows[i].Run();
            }
            else
            {
                arrows[i].Stop();
            }
        }
    }

    public void SetAlpha(float t)
    {
        for(int i = 0; i < arrows.Count; i++)
        {
            arrows[i].SetAlphaCoeff(t);
        }
    }

    void Update()
    {
        if(anchorA == null || anchorB == null) { return; }

        Vector3 anchorPosA = anchorA.position;
        Vector3 anchorPosB = anchorB.position;
        Vector3 direction = anchorPosB - anchorPosA;
        direction.Normalize();

        for (int i = 0; i < arrows.Count; i++)
        {
            // Each arrow sits at the centre of an equal segment: with 4 arrows the fractions are
            // 1/8, 3/8, 5/8 and 7/8 of the way from A to B.
            float lerpVal = (2 * i + 1) / (arrows.Count * 2f);
            arrows[i].transform.position = Vector3.Lerp(anchorPosA, anchorPosB, lerpVal);
            // When the anchors coincide the direction is zero, and the arrows keep their previous
            // facing.
            if (direction.sqrMagnitude > 0)
            {
                arrows[i].transform.forward = direction;
            }
        }
    }
}
