using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a toggle and the shield model's value in sync in both directions, and shows the view only
/// while the model is visible.
/// </summary>
public class InfoShieldView : MonoBehaviour
{
    public Toggle toggle;
    private InfoShieldPModel model;

    private void Awake()
    {
        model = Main.GetView<InfoShieldPModel>();
        
        model.value.Bind(OnValueChanged);
        model.visible.Bind(OnVisibleChanged);
        toggle.onValueChanged.AddListener(OnToggleTriggered);
    }

    private void OnValueChanged(bool value)
    {
        // Setting without notify stops the model update from firing OnToggleTriggered and echoing
        // back.
        toggle.SetIsOnWithoutNotify(value);
    }

    private void OnVisibleChanged(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }

    private void OnToggleTriggered(bool isChecked)
    {
        // Writes to the model only when the value really differs.
        if (model.value.Value != isChecked)
        {
            model.SetValue(isChecked);
        }
    }
}
