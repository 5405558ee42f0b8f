/*
 * Button wrapper that raises Triggered with itself as argument, so one handler can tell several
 * buttons apart.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Button))]
public class CadenceButton : MonoBehaviour
{
    Button button;

    public event Action<CadenceButton> Triggered = delegate
    {
    };

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Trigger);
    }

    /// <summary>
    /// Public so code can fire the same event without a click.
    /// </summary>
    public void Trigger()
    {
        Triggered.Dispatch(this);
    }
}
