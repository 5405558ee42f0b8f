/*
 * Button that carries a float value and, when clicked, raises Triggered with itself so listeners
 * can read that value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Button))]
public class GridTimeButton : MonoBehaviour
{
    public float value;

    public event Action<GridTimeButton> Triggered;

    protected Button button;
    protected TextMeshProUGUI text;

    private void Awake()
    {
        // Awake caches the Button and the child text, which subclasses use to show their labels.
        button = GetComponent<Button>();
        text = GetComponentInChildren<TextMeshProUGUI>();

        button.onClick.AddListener(OnClicked);
    }

    public bool Selected
    {
        set
        {
            Debug.Log("Do nothing");
        }
    }

    public bool Interactive
    {
        set
        {
            Debug.Log("Do nothing");
        }
    }

    private void OnClicked()
    {
        Triggered.Dispatch(this);
    }
}
