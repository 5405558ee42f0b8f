/// <summary>
/// Time button whose text follows the time view model's label and whose click toggles the model's
/// expanded state instead of sending its value.
/// </summary>
public class GridLinkedTimeButton : GridTimeButton
{
    private GridTimePModel viewModel;

    private void Start()
    {
        viewModel = Main.GetView<GridTimePModel>();
        Triggered += OnTriggered;

        viewModel.label.Bind(OnLabelChanged);
    }

    private void OnLabelChanged(string label)
    {
        text.text = label;
    }

    private void OnTriggered(GridTimeButton gridTimeButton)
    {
        viewModel.ToggleExpanded();
    }
}
