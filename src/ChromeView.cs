/*
 * Shows this chrome object only while the toolbar has nothing selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChromeView : MonoBehaviour {
    ToolbarPModel toolbarPModel;
    void Start()
    {
        toolbarPModel = Main.GetView<ToolbarPModel>();
        toolbarPModel.selectedState.Bind(OnSelectionChanged);
    }

    void OnSelectionChanged(ToolbarPModel.ToolbarStates state) {
        // Any toolbar state other than Nil hides the chrome.
        gameObject.SetActive(state == ToolbarPModel.ToolbarStates.Nil);
    }

}
