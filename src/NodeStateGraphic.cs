/*
 * Shows a node's bit as a glow plus a scaled center. Switching on is instant, and switching off
 * shrinks the center over stopTimeout seconds. A state machine waits for the graph to start while
 * Idle; while Playing it follows the behaviour's bit and waits for the graph to stop. Disabling
 * the object moves the machine to Dormant. OnSpawn supplies the behaviour, and SetBehaviour
 * applies its current bit without animation.
 */
using System.Collections;
using System.Collections.Generic;
using MonsterLove.StateMachine;
using UnityEngine;

public class NodeStateGraphic : MonoBehaviour {
    public enum States {
        Idle,
        Playing,
        Dormant,
    }

    public float stopTimeout;
    public float scaleOn;
    public float scaleOff;

    public GameObject glow;
    public GameObject center;

    private NodeStateBehaviour behaviour;
    private bool update;
    private Transform glowTrans;
    private Coroutine waitForStop;
    private GraphManager graphMananger;
    private StateMachine<States> fsm;

    void Awake() {
        glowTrans = glow.transform;
        graphMananger = Main.GetManager<GraphManager>();
        fsm = StateMachine<States, StateDriverRunner>.Initialize(this, States.Idle);
    }

    void OnSpawn(NodeInstance nodeInstance) {
        SetBehaviour((NodeStateBehaviour)nodeInstance.node.Behaviour);
    }

    void OnEnable() {
        // Re-applies the stored behaviour's bit when re-enabled; with no behaviour yet, this shows
        // the off look.
        SetBehaviour(behaviour);
        fsm.ChangeState(States.Idle);
    }

    void OnDisable() {
        if (this.behaviour != null) {
            behaviour.bitOnProp.UnbindReal(HandleBitChanged);
        }

        if(waitForStop != null) {
            // Stops a running shrink so it cannot keep rescaling the center after disable.
            StopCoroutine(waitForStop);
        }

        fsm.ChangeState(States.Dormant);
    }

    void Idle_Enter() {
        // Paired with Idle_Exit, so the start event only reaches this object while it is Idle.
        graphMananger.Started += Idle_GraphStarted;
    }

    void Idle_GraphStarted(GraphScoreData obj) {
        fsm.ChangeState(States.Playing);
    }

    void Idle_Exit() {
        graphMananger.Started -= Idle_GraphStarted;
    }

    void Playing_Enter() {
        graphMananger.Stopped += Playing_Stopped;

        // Bit changes are followed only while the graph plays; in other states the last applied
        // look stays.
        if (behaviour != null) {
            behaviour.bitOnProp.BindReal(HandleBitChanged);
        }

        
    }

    void Playing_Stopped() {
        fsm.ChangeState(States.Idle);
    }

    void Playing_Exit() {
        if (behaviour != null) {
            behaviour.bitOnProp.UnbindReal(HandleBitChanged);
        }

        graphMananger.Stopped -= Playing_Stopped;
    }

    void SetBehaviour(NodeStateBehaviour nodeBehaviour) {
        // A null argument keeps the previously stored behaviour but shows the off look.
        if(nodeBehaviour == null) {
            ImmediateBitChange(false);
            return;
        }

        behaviour = nodeBehaviour;
        ImmediateBitChange(behaviour.BitOn);
    }

    void OnDestroy() {
        if (waitForStop != null) {
            StopCoroutine(waitForStop);
        }

        if (this.behaviour != null) {
            behaviour.bitOnProp.UnbindReal(HandleBitChanged);
        }
    }

    void HandleBitChanged(bool bitOn) {
        // Turning on is instant; turning off is animated over stopTimeout seconds.
        if (bitOn) {
            ImmediateBitChange(bitOn);
        }
        else {
            waitForStop = StartCoroutine(AnimateBitChange(bitOn, this.stopTimeout));
        }
    }

    IEnumerator AnimateBitChange(bool bitOn, float delay) {
        // When switching off, shrinks from the center's current scale; when switching on, grows
        // from scaleOff.
        var start = bitOn == false ? center.transform.localScale.x : this.scaleOff;
        var end = bitOn ? scaleOn : scaleOff;

        glow.SetActive(bitOn);

        var t = 0f;
        var startTime = Time.time;
        while (t < 1f) {
            // t rises from 0 past 1 over delay seconds; for example, with delay 0.5, at 0.25 s t
            // is 0.5, halfway between the scales. Lerp clamps, so the last frame lands on the end
            // scale.
            t = (Time.time - startTime) / delay;
            var next = Mathf.Lerp(
                 start,
                 end,
                t
             );

            center.transform.localScale = Vector3.one * next;

            yield return null;
        }

        // Applies the exact end state once the loop finishes.
        ImmediateBitChange(bitOn);
    }

    void ImmediateBitChange(bool bitOn) {
        // Cancels a pending shrink so it can't later override this instant change, for example
        // when the bit turns on mid-shrink.
        if (waitForStop != null) {
            StopCoroutine(waitForStop);
        }

        update = bitOn;
        glow.SetActive(bitOn);
        center.transform.localScale = Vector3.one * (bitOn ? scaleOn : scaleOff);
    }
}
