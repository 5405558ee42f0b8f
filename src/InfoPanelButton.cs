using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Labeled button that carries a Data value of type T. Setting Data writes its ToString as the
/// label. Selected recolors the label and disables the button, so the selected button can't be
/// clicked again. A click raises Triggered with Data.
/// </summary>
public class InfoPanelButton<T> : MonoBehaviour
{
    public TextMeshProUGUI label;
    public Color selectedLabelColor;
    public Color defaultLabelColor;

    public event Action<T> Triggered;
    protected Button button;
    private bool selected;
    private T data;

    protected virtual void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    public void SetLabel(string text)
    {
        label.text = text;
    }

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            selected = value;
            label.color = selected ? selectedLabelColor : defaultLabelColor;
            button.interactable = !selected;
        }
    }

    public T Data
    {
        get
        {
            return data;
        }
        
        set
        {
            data = value;
            // ToString is called on the new value, so a null value is not allowed for reference
            // types.
            SetLabel(data.ToString());
        }
    }

    private void OnClick()
    {
        Triggered.Dispatch(Data);
    }
}
