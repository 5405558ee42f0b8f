/*
 * Scale option button: a click raises Triggered with its scale, and Select shows whether that
 * scale matches a given target.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KeySigScaleBtn : MonoBehaviour
{
    public Scales scale;
    public Image icon;
    public TextMeshProUGUI text;
    public Button button;
    public Image bg;

    public Color defaultLabelColor;
    public Color selectedLabelColor;

    public event Action<Scales> Triggered;
    
    void Awake()
    {
        // Replaces whatever was assigned to the public field with the Button on this same object.
        button = GetComponent<Button>();
        button.onClick.AddListener(OnTriggered);
    }

    public void Select(Scales target)
    {
        // Every button gets the same target, so only the one whose scale matches is highlighted,
        // shows its background and is disabled.
        var selected = scale == target;
        
        text.color = selected ? selectedLabelColor : defaultLabelColor;
        icon.color = selected ? selectedLabelColor : defaultLabelColor;
        bg.gameObject.SetActive(selected);

        button.interactable = !selected;
    }

    void OnTriggered()
    {
        Triggered.Dispatch(scale);
    }
}
