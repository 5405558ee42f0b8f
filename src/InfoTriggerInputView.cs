/*
 * Shows a letter picker for choosing a trigger ID and sends each choice, whether from an on-screen
 * letter button or a typed key, to InfoTriggerPModel.RequestSetTrigger. Awake gives the child
 * buttons their letters and fetches the model. Start binds visibility and caches every KeyCode
 * value. OnEnable takes input focus on non-mobile platforms and disables letters the trigger list
 * already holds. Escape or the close button switches the model back to Select mode.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class InfoTriggerInputView : MonoBehaviour
{
    InfoTriggerPModel viewModel;

    public Button closeButton;

    KeyCode[] keyCodeValues;

    /// <summary>
    /// Labels handed to the child buttons by position: the first button gets "A", the second "B",
    /// and so on.
    /// </summary>
    string[] idStrings =
    {
        "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"
    };

    List<InfoTriggerButton> buttons = new List<InfoTriggerButton>(26);

    void Awake()
    {
        // Collects every InfoTriggerButton below this object, inactive ones included; hierarchy
        // order decides which letter each button gets.
        GetComponentsInChildren(true, buttons);

        for (int i = 0; i < buttons.Count; ++i)
        {
            var btn = buttons[i];
            btn.Data = idStrings[i];
            btn.Triggered += OnInputBtnTriggered;
        }

        viewModel = Main.GetView<InfoTriggerPModel>();
    }

    void Start()
    {
        closeButton.onClick.AddListener(OnCloseTriggered);
        // The view shows and hides itself through this binding, so its OnEnable and OnDisable run
        // whenever the model toggles input visibility.
        viewModel.inputVisible.Bind(OnVisibleChanged);

        keyCodeValues = (KeyCode[]) Enum.GetValues(typeof(KeyCode));
    }

    void OnEnable()
    {
        if (!Main.isMobile)
            InputManager.StealFocus(this);

        for (var i = 0; i < buttons.Count; i++)
        {
            var btn = buttons[i];
            // Letters already in the trigger list are disabled; this is refreshed each time the
            // view is enabled.
            btn.SetEnabled(!viewModel.TriggerList.Contains(btn.Data));
        }
    }

    void OnDisable()
    {
        if (!Main.isMobile)
            InputManager.ReleaseFocus(this);
    }

    void Update()
    {
        if (InputManager.GetKeyDown(KeyCode.Escape, this))
        {
            OnCloseTriggered();
            return;
        }

        if (Input.anyKeyDown)
        {
            foreach (var code in keyCodeValues)
            {
                // Only key codes with one-character names pass, so KeyCode.Q sends "Q" while
                // KeyCode.Alpha1 ("Alpha1") is skipped.
                if (InputManager.GetKeyDown(code, this) && code.ToString().Length == 1)
                {
                    viewModel.RequestSetTrigger(code.ToString());
                }
            }
        }
    }

    void OnInputBtnTriggered(string id)
    {
        viewModel.RequestSetTrigger(id);
    }

    void OnVisibleChanged(bool visible)
    {
        gameObject.SetActive(visible);
    }

    void OnCloseTriggered()
    {
        viewModel.SetMode(InfoTriggerPModel.Modes.Select);
    }
}
