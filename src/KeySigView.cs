/*
 * Links every tonic and scale button below this object to KeySigPModel. Clicks go up as SetTonic
 * or SetScale requests. The model's tonic and scale values come back through bindings that set
 * each button's selected state. Buttons, inactive ones included, are gathered before the bindings
 * are made, so the bound handlers can reach all of them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KeySigView : MonoBehaviour
{
    KeySigPModel viewModel;

    Button button;

    List<KeySigBtn> tonicBtns;
    List<KeySigScaleBtn> scaleBtns;


    void Awake()
    {
        viewModel = Main.GetView<KeySigPModel>();

        // get tonic buttons
        tonicBtns = new List<KeySigBtn>(GetComponentsInChildren<KeySigBtn>(true));
        for (int i = 0; i < tonicBtns.Count; ++i)
        {
            tonicBtns[i].Triggered += OnTonicTriggered;
        }

        //get scale buttons
        scaleBtns = new List<KeySigScaleBtn>(GetComponentsInChildren<KeySigScaleBtn>(true));
        for (int i = 0; i < scaleBtns.Count; ++i)
        {
            scaleBtns[i].Triggered += OnScaleTriggered;
        }

        //bind view model
        viewModel.tonic.Bind(OnTonicChanged);
        viewModel.scale.Bind(OnScaleChanged);
    }
    protected void OnTonicChanged(Notes newTonic)
    {
        for (int i = 0; i < tonicBtns.Count; ++i)
        {
            var btn = tonicBtns[i];
            // Only buttons whose tonic equals newTonic become Selected; all the others are reset.
            btn.Selected = btn.tonic == newTonic;
        }
    }

    void OnScaleChanged(Scales newScale)
    {
        for (int i = 0; i < scaleBtns.Count; ++i)
        {
            scaleBtns[i].Select(newScale);
        }
    }

    void OnTonicTriggered(Notes newNote)
    {
        viewModel.SetTonic(newNote);
    }

    void OnScaleTriggered(Scales newScale)
    {
        viewModel.SetScale(newScale);
    }
}
