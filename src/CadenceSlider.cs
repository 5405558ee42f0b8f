/*
 * Wraps a Unity Slider with a value label. Every slider change is dispatched again as Triggered
 * with the current value, and the label is kept in step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MonsterLove.StateMachine;
using System;

public class CadenceSlider : MonoBehaviour {
    public Slider slider;
    public TextMeshProUGUI labelValue;
    public event Action<float> Triggered;
    public float Value
    {
        get
        {
            return slider.value;
        }
        // Assigning slider.value raises onValueChanged when the value changes, so this setter also
        // fires Triggered, while the explicit SetLabel covers the unchanged case. The label reads
        // slider.value, which can differ from the assigned value once the slider clamps it.
        set
        {
            slider.value = value;
            SetLabel(slider.value);
        }
    }

    private void Awake()
    {
        slider.onValueChanged.AddListener(OnSliderTriggered);
    }

    private void OnSliderTriggered(float ignore)
    {
        Triggered.Dispatch(slider.value);
        SetLabel(slider.value);
    }

    /// <summary>
    /// Whole numbers print without decimals and others with one: 3 shows "3", while 2.36 shows
    /// "2.4".
    /// </summary>
    private void SetLabel(float value)
    {
        if (Mathf.Floor(value) == value)
        {
            this.labelValue.text = value.ToString();
        }
        else
        {
            this.labelValue.text = value.ToString("f1");
        }
    }
}
