/*
 * Wires a UI Button to the shared top toolbar model. Clicks call Undo, and the model's
 * undoAvailable property decides whether the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UndoButton : MonoBehaviour
{
    private ToolbarTopPModel pModel;
    private Button button;
    
    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnButtonTriggered);
        pModel = Main.GetView<ToolbarTopPModel>();
        pModel.undoAvailable.Bind(OnAvailabilityChanged);
    }

    public void OnAvailabilityChanged(bool available)
    {
        button.interactable = available;
    }

    private void OnButtonTriggered()
    {
        pModel.Undo();
    }
}
