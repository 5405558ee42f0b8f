/*
 * Animates one arrow of a tutorial line through a state machine driven by Run, Stop and per-frame
 * Update events. Idle rests the arrow, Stagger delays the start by stagger times index, Animate
 * eases scale and colour toward the attract values over duration, and Waiting pauses loopDelay
 * seconds before animating again. Every colour written is multiplied by the externally set alpha
 * coefficient, and enabling the component returns it to Idle.
 */
using UnityEngine;
using MonsterLove.StateMachine;

public class TutorialArrow : MonoBehaviour
{
    public Transform trans;
    public SpriteRenderer sprite;
    public int index;
    public float duration;
    public float stagger = 0.15f;
    public float loopDelay;
    public Color startColor;
    public Color attractColor;
    public float attractScale;
    public AnimationCurve attractEase;

    /// <summary>
    /// This is the state Animate moves to when a pass ends. Stop sets it to Idle, so a pulse
    /// already under way finishes before the arrow returns to rest.
    /// </summary>
    States animateNextState = States.Waiting;

    float alphaCoeff;

    float staggerStartTime;
    float animateStartTime;
    float waitingStartTime;

    StateMachine<States, Driver> fsm;
    class Driver
    {
        public StateEvent Update;
        public StateEvent Run;
        public StateEvent Stop;
    }
    enum States
    {
        Idle,
        Stagger,
        Animate,
        Waiting,
    }

    void Awake()
    {
        fsm = new StateMachine<States, Driver>(this);
        fsm.ChangeState(States.Idle);
    }

    void OnEnable()
    {
        fsm.ChangeState(States.Idle);
    }

    void Update()
    {
        fsm.Driver.Update.Invoke();
    }

    public void Run()
    {
        fsm.Driver.Run.Invoke();
    }

    public void Stop()
    {
        fsm.Driver.Stop.Invoke();
    }

    public void SetAlphaCoeff(float t)
    {
        alphaCoeff = t;
    }

    void Idle_Enter()
    {
        trans.localScale = Vector3.one;
        sprite.color = GetMultipliedColor(startColor, alphaCoeff);
    }

    /// <summary>
    /// Idle rewrites the colour every frame, so alpha changes made while resting show at once.
    /// </summary>
    void Idle_Update()
    {
        sprite.color = GetMultipliedColor(startColor, alphaCoeff);
    }

    void Idle_Run()
    {
        fsm.ChangeState(States.Stagger);
    }

    void Stagger_Enter()
    {
        staggerStartTime = Time.time;
    }

    void Stagger_Update()
    {
        // Each arrow waits in proportion to its index: with stagger 0.15, arrow 2 starts once more
        // than 0.3 seconds have passed. Arrows further along the line therefore start later.
        if ((Time.time - staggerStartTime) > (stagger * index))
        {
            fsm.ChangeState(States.Animate);
        }
    }

    void Stagger_Stop()
    {
        fsm.ChangeState(States.Idle);
    }

    void Animate_Enter()
    {
        // Entering Animate again from Waiting restores Waiting as the next state, so the loop
        // repeats until Stop is called.
        animateNextState = States.Waiting;
        animateStartTime = Time.time;
    }

    void Animate_Update()
    {
        // t goes from 0 to 1 over duration: with duration 0.5, a quarter second in gives t = 0.5.
        // Scale and colour share the same eased value.
        float t = (Time.time - animateStartTime) / duration;
        trans.localScale = Vector3.one * Mathf.Lerp(1f, attractScale, attractEase.Evaluate(t));
        Color scaledColor = Color.Lerp(startColor, attractColor, attractEase.Evaluate(t));
        sprite.color = GetMultipliedColor(scaledColor, alphaCoeff);

        if (t >= 1)
        {
            fsm.ChangeState(animateNextState);
        }

    }

    void Animate_Stop()
    {
        animateNextState = States.Idle;
    }

    void Animate_Run()
    {
        animateNextState = States.Waiting;
    }

    void Waiting_Enter()
    {
        waitingStartTime = Time.time;
    }

    void Waiting_Update()
    {
        float dt = (Time.time - waitingStartTime) / loopDelay;
        if (dt >= 1)
        {
            fsm.ChangeState(States.Animate);
        }
    }

    void Waiting_Stop()
    {
        fsm.ChangeState(States.Idle);
    }

    Color GetMultipliedColor(Color color, float alphaCoeff)
    {
        // The coefficient is clamped, so 1.3 acts as 1 and the sprite is never more opaque than
        // its source colour.
        alphaCoeff = Mathf.Clamp01(alphaCoeff);
        color.a = color.a * alphaCoeff;
        return color;
    }
}
