/*
 * Plays a four-loop yo-yo DOTween sequence on one target: rising while turning, then flattening.
 */
using UnityEngine;

using DG.Tweening;

public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(target.DOMoveY(2, 1));
        mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        mySequence.Append(target.DOScaleY(.2f, 1));
        // Duration() here is two seconds, so the X move spans both steps.
        mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative()).SetEase(Ease.InOutQuad);
        mySequence.SetLoops(4, LoopType.Yoyo);
    }
}
