/*
 * Shows a restart control and, while it is shown, watches for inactivity. After timeout seconds
 * with no key press or mouse movement, it asks through a confirm dialog whether to restart, and a
 * confirmed restart clears seen hints and returns to the main menu. The view mode picks the state:
 * Intro hides the control, and the other listed modes make it idle and visible. Separately,
 * enabled holds the inverse of the dialog's visibility.
 */
using System;
using MonsterLove.Data;
using MonsterLove.StateMachine;
using UnityEngine;

public class ExpoBtnPModel : MonoBehaviour
{
    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<bool> enabled = new PropertyStore<bool>(true);
    
    public DialogConfirmRequest restartUserExperience;
    public float timeout;

    private DialogPModel dialogPModel;
    private ViewController viewController;
    private NodeHintController nodeHintController;
    
    private enum States
    {
        Hidden,
        Idle,
    }
    
    private StateMachine<States> fsm;
    private Vector3 prevMousePos;
    private float lastInteraction;

    private void Awake()
    {
        dialogPModel = Main.GetView<DialogPModel>();
        viewController = Main.GetView<ViewController>();
        nodeHintController = Main.GetView<NodeHintController>();
        // Initialize wires state methods by name, so Hidden_Enter, Idle_Enter and Idle_Update run
        // on entering those states and while in them.
        fsm = StateMachine<States>.Initialize(this);
        fsm.ChangeState(States.Hidden);
        viewController.mode.Bind(OnViewModeChanged);
        dialogPModel.visible.Bind(OnDialogVisible);
    }

    private void OnViewModeChanged(ViewController.Modes mode)
    {
        switch (mode)
        {
            case ViewController.Modes.Intro:
                fsm.ChangeState(States.Hidden);
                break;
            case ViewController.Modes.Play:
            case ViewController.Modes.Edit:
            case ViewController.Modes.Browse:
            case ViewController.Modes.Overworld:
                fsm.ChangeState(States.Idle);
                break;
            default:
                // Any mode without a case throws, so a new view mode needs a case here.
                throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
    }

    private void OnDialogVisible(bool isVisible)
    {
        enabled.Value = !isVisible;
    }

    private void Hidden_Enter()
    {
        visible.Value = false;
    }

    private void Idle_Enter()
    {   
        visible.Value = true;
        // Restarting the clock on entry keeps time spent in Intro from counting toward the
        // timeout.
        lastInteraction = Time.time;
    }
    
    private void Idle_Update()
    {
        Vector3 mousePosDelta = Input.mousePosition - prevMousePos;
        prevMousePos = Input.mousePosition;
        // Movement counts only above 0.2 pixels in a frame, compared squared (0.04) to skip a
        // square root.
        bool mouseMoved = mousePosDelta.sqrMagnitude > 0.2f * 0.2f;

        if (Input.anyKey || mouseMoved)
        {
            lastInteraction = Time.time;
        }
        
        // The clock restarts with the confirm, so it is asked once per timeout, not every frame.
        if (Time.time - lastInteraction > timeout)
        {
            lastInteraction = Time.time;
            Restart();
        }
    }
    
    public void Restart()
    {
        // The callback is reassigned on every call, replacing whatever the shared request held
        // before.
        restartUserExperience.onCompleted = OnRestartConfirmed;
        dialogPModel.ShowConfirm(restartUserExperience);
    }

    private void OnRestartConfirmed(bool confirmed)
    {
        if (confirmed)
        {
            nodeHintController.ResetSeenHints();
            viewController.GoToMainMenu();
        }
    }
}
