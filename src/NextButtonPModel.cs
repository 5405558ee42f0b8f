/*
 * Decides when the next-level button can be used, through a two-state machine. Idle keeps disabled
 * true and waits for a successful LevelCompleted in play mode. Active clears disabled and goes
 * back to Idle on the next LevelLoaded. Each state's Enter and Exit add and remove its own event
 * handler, so only the current state listens. Apart from that, visible follows the view mode and
 * is false only in Edit, and Trigger asks the overworld controller for the next level only while
 * Active and enabled.
 */
using UnityEngine;
using MonsterLove.Data;
using MonsterLove.StateMachine;

public class NextButtonPModel : MonoBehaviour {
    public PropertyStore<bool> visible = new PropertyStore<bool>(true);
    public PropertyStore<bool> disabled = new PropertyStore<bool>(true);

    private LevelManager levelManager;
    private GraphManager graphManager;
    private ViewController viewController;
    private OverworldController overworldController;
    private StateMachine<NextButtonPModel.States> fsm;

    void Awake () {
        levelManager = Main.GetManager<LevelManager>();
        graphManager = Main.GetManager<GraphManager>();
        viewController = Main.GetView<ViewController>();
        overworldController = Main.GetView<OverworldController>();

        fsm = StateMachine<States>.Initialize(this, States.Idle);

        viewController.mode.Bind(OnModeChanged);
	}

    void OnLevelLoaded() {
        fsm.ChangeState(States.Idle);
    }

    #region IDLE
    void Idle_Enter() {
        disabled.Value = true;
        levelManager.LevelCompleted += Idle_LevelComplete;
    }

    void Idle_LevelComplete(bool success) {
        // A failed level, or a success outside play mode, leaves the button disabled.
        if (success && viewController.IsInPlayMode) {
            fsm.ChangeState(States.Active);
        }
    }

    void Idle_Exit() {
        levelManager.LevelCompleted -= Idle_LevelComplete;
    }
    #endregion

    #region ACTIVE
    void Active_Enter() {
        disabled.Value = false;
        levelManager.LevelLoaded += Active_LevelLoaded;
    }

    void Active_LevelLoaded() {
        fsm.ChangeState(NextButtonPModel.States.Idle);
    }

    void Active_Exit() {
        levelManager.LevelLoaded -= Active_LevelLoaded;
    }
    #endregion

    public void Trigger() {
        if (fsm.State == States.Active && !disabled.Value) {
            overworldController.TryToGoToNextLevel();
        }
    }

    protected void OnModeChanged(ViewController.Modes mode) {
        switch (mode) {
            case ViewController.Modes.Edit:
                visible.Value = false;
                break;
            case ViewController.Modes.Play:
            case ViewController.Modes.Browse:
            default:
                visible.Value = true;
                break;
        }
    }

    public enum States {
        Idle,
        Active
    }

}
