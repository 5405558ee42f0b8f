/*
 * Forwards clicks on an optional sibling Button as a parameterless Triggered event.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ButtonTrigger : MonoBehaviour
{
    Button button;
    
    public event Action Triggered = delegate
    {
    };

    void Awake()
    {
        button = GetComponent<Button>();
        // Without a Button on this GameObject, nothing ever raises Triggered.
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClicked);
        }
    }

    void OnButtonClicked()
    {
        Triggered.Dispatch();
    }

}
