/*
 * Tonic button for the key signature: a click raises Triggered with its note, and Selected shows
 * the choice by recolouring the main label and disabling the button.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KeySigBtn : MonoBehaviour
{
    public Notes tonic;

    public TextMeshProUGUI labelMain;
    public TextMeshProUGUI labelSub;
    public RectTransform sub;

    public Button button;

    public Color defaultLabelColor;
    public Color selectedLabelColor;

    bool selected;

    Image bg;

    string textMaj;
    string textMin;

    public event Action<Notes> Triggered; 

    void Awake()
    {
        bg = GetComponent<Image>();

        button.onClick.AddListener(OnClick);
    }

    public void SetLabel(string main, string sub)
    {
        labelMain.text = main;
        labelSub.text = sub;
    }
    
    public bool Selected
    {
        get => selected;

        set
        {
            selected = value;

            labelMain.color = selected ? selectedLabelColor : defaultLabelColor;
            // A selected tonic cannot be clicked again, so the current choice is never re-sent.
            button.interactable = !selected;
        }
    }

    void OnClick()
    {
        Triggered.Dispatch(tonic);
    }
}
