/*
 * A pooled ring that follows a target only while it is kept alive each frame. It scales and fades
 * in through tweenIn and out through tweenOut, then releases itself back to the pool. Callers call
 * Show once and then KeepAlive every frame; LateUpdate starts the hide as soon as a frame passes
 * without either call.
 */
using UnityEngine;

public class CadenceCursorRing : MonoBehaviour
{
    public MonsterLove.TweenInstance tweenIn;
    public MonsterLove.TweenInstance tweenOut;

    MonsterLove.TweenTypeScale scaleIn;
    MonsterLove.TweenTypeScale scaleOut;

    MonsterLove.TweenType2DAlpha alphaIn;
    MonsterLove.TweenType2DAlpha alphaOut;

    private Transform target;
    private SpriteRenderer sprite;

    private int lastFrame;

    public void Awake()
    {
        // Component order matters: the first scale and alpha tweens are the "in" pair and the
        // second are the "out" pair. Fewer than two of each throws here.
        MonsterLove.TweenTypeScale[] scalers = this.GetComponents<MonsterLove.TweenTypeScale>();
        scaleIn = scalers[0];
        scaleOut = scalers[1];

        MonsterLove.TweenType2DAlpha[] alphaers = this.GetComponents<MonsterLove.TweenType2DAlpha>();
        alphaIn = alphaers[0];
        alphaOut = alphaers[1];

        scaleIn.tween = tweenIn;
        alphaIn.tween = tweenIn;

        scaleOut.tween = tweenOut;
        alphaOut.tween = tweenOut;

        sprite = this.GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        Color c = sprite.color;
        c.a = 0;
        sprite.color = c;
    }

    private void LateUpdate()
    {
        // lastFrame only equals Time.frameCount in a frame where Show or KeepAlive ran before
        // LateUpdate, so a single missed frame hides the ring.
        if (target != null && lastFrame >= Time.frameCount)
        {
            transform.position = target.position;
        } else
        {
            Hide();
        }
    }

    public void Show(Transform target)
    {
        this.target = target;
        tweenOut.Stop(false);
        tweenIn.Play(false);
        lastFrame = Time.frameCount;
    }

    public void KeepAlive()
    {
        lastFrame = Time.frameCount;
    }

    public void Hide()
    {
        tweenIn.Stop(false);
        // Removing the handler before adding it keeps repeated Hide calls from subscribing it more
        // than once.
        tweenOut.Completed -= OnTweenCompleted;
        tweenOut.Completed += OnTweenCompleted;
        tweenOut.Play(false);
    }

    private void OnTweenCompleted()
    {
        target = null;
        tweenOut.Completed -= OnTweenCompleted;
        PoolManager.ReleaseObject(this.gameObject);
    }
}
