/*
 * Toggles graph playback from one control with a two-state machine, and every state change is
 * copied into mode for the view. In Play, Trigger, which the space key also calls, sends a sync
 * message to the GraphManager, and the graph's Started event moves the machine to Pause. In Pause,
 * Trigger stops the walk and the Stopped event returns it to Play. Each state attaches its handler
 * on Enter and removes it on Exit.
 */
using UnityEngine;
using MonsterLove.Data;
using MonsterLove.StateMachine;

public class PlayButtonPModel : MonoBehaviour {

    public PropertyStore<PlayButtonPModel.Modes> mode = new PropertyStore<PlayButtonPModel.Modes>(Modes.Play);

    private GraphManager graphManager;
    private StateMachine<Modes> fsm;

    void Awake () {
        graphManager = Main.GetManager<GraphManager>();
        fsm = StateMachine<Modes>.Initialize(this);
        fsm.Changed += OnStateChanged;

        fsm.ChangeState(Modes.Play);
	}

    void Update () {
        if (InputManager.GetKeyDown(KeyCode.Space)) {
            Trigger();
        }
	}

    void OnStateChanged(Modes newState) {
        mode.Value = newState;
    }

    void Play_Enter() {
        graphManager.Started += Play_GraphStarted;
    }

    void Play_GraphStarted(GraphScoreData graphScoreData) {
        fsm.ChangeState(Modes.Pause);
    }

    void Play_Exit() {
        graphManager.Started -= Play_GraphStarted;
    }

    void Pause_Enter() {
        graphManager.Stopped += Pause_GraphStopped;
    }

    void Pause_GraphStopped() {
        fsm.ChangeState(Modes.Play);
    }

    void Pause_Exit() {
        graphManager.Stopped -= Pause_GraphStopped;
    }

    public void Trigger() {
        switch (fsm.State) {
            case Modes.Play:
                graphManager.SendSyncMesssage("A");
                break;
            case Modes.Pause:
                graphManager.StopWalk();
                break;
        }
    }

    public enum Modes {
        Play,
        Pause
    }
}
