/*
 * Shows a tempo slider only while the tempo model marks it visible. Model BPM values are pushed
 * into the slider, and slider changes go back to the model through SetBPM.
 */
using UnityEngine;

public class TempoView : MonoBehaviour
{
    public CadenceSlider cadenceSlider;

    private TempoPModel viewModel;

    private void Awake()
    {
        // This slider range limits BPM to 40 through 220.
        cadenceSlider.slider.minValue = 40f;
        cadenceSlider.slider.maxValue = 220f;
        viewModel = Main.GetView<TempoPModel>();
        viewModel.visible.Bind(OnVisibleChanged);
        viewModel.expanded.Bind(OnExpandedChanged);
    }

    private void OnVisibleChanged(bool visible)
    {
        if (visible)
        {
            viewModel.bpm.Bind(OnBPMChanged);
            // Removing the handler before adding it keeps it attached once, even if visible is
            // reported true repeatedly.
            cadenceSlider.Triggered -= OnSliderTriggered;
            cadenceSlider.Triggered += OnSliderTriggered;
        }
        else
        {
            viewModel.bpm.Unbind(OnBPMChanged);
            cadenceSlider.Triggered -= OnSliderTriggered;
        }
        gameObject.SetActive(visible);
    }

    private void OnExpandedChanged(bool isExpanded)
    {
    }

    private void OnBPMChanged(float newBPM)
    {
        cadenceSlider.Value = newBPM;
    }

    private void OnSliderTriggered(float _)
    {
        viewModel.SetBPM(cadenceSlider.Value);
    }
}
