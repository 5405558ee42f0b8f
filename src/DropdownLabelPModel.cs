/*
 * Holds a dropdown label's visibility, text, colour and expanded flag as observable stores. Each
 * setter writes one store. ToggleExpanded flips the expanded flag from its current value.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using Febucci.UI;
using MonsterLove.Data;


public class DropdownLabelPModel : MonoBehaviour
{
    public PropertyStore<bool> visible = new PropertyStore<bool>(true);
    public PropertyStore<string> label = new PropertyStore<string>("");
    public PropertyStore<bool> expanded = new PropertyStore<bool>(false);
    /// <summary>
    /// Colour channels are 0–1 floats, with alpha fully opaque.
    /// </summary>
    public PropertyStore<Color> color = new PropertyStore<Color>(new Color(0.764f, 0.917f, 0.047f, 1f));


    void Awake()
    {

    }

    /// <summary>
    /// Virtual, so a subclass can change how visibility is applied.
    /// </summary>
    public virtual void SetVisible(bool isVisible)
    {
        visible.Value = isVisible;
    }

    public void SetLabel(string newLabel)
    {
        // The store is created at declaration; the guard only matters if the public field has been
        // replaced with null.
        if (label == null) { return; }
        label.Value = newLabel;
    }

    public void SetColor(Color newColor)
    {
        color.Value = newColor;
    }

    public void SetExpanded(bool isExpanded)
    {
        expanded.Value = isExpanded;
    }

    public void ToggleExpanded()
    {
        expanded.Value = !expanded.Value;
    }
}
