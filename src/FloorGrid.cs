/*
 * Picks the floor's material from the current view mode and draw mode, and reapplies it whenever
 * either mode changes. In Edit mode it shows the erase material while the draw mode is Erase and
 * the edit material otherwise. The four other listed view modes use the default material.
 */
using System;
using UnityEngine;

public class FloorGrid : MonoBehaviour {
    public Material matDefault;
    public Material matEdit;
    public Material matErase;

    private ViewController viewController;
    private DrawManager drawManager;
    private Renderer meshRenderer;

    void Start() {
        meshRenderer = GetComponent<Renderer>();
        viewController = Main.GetView<ViewController>();
        drawManager = Main.GetManager<DrawManager>();

        viewController.mode.Bind(OnViewModeChanged);
        drawManager.mode.Bind(OnDrawModeChanged);
    }

    void OnViewModeChanged(ViewController.Modes mode) {
        Redraw();
    }

    void OnDrawModeChanged(DrawManager.Modes mode) {
        Redraw();
    }

    void Redraw() {
        var viewMode = viewController.mode.Value;
        var drawMode = drawManager.mode.Value;

        // Any view mode not listed throws, so adding a new mode to ViewController needs a case
        // here.
        switch(viewMode) {
            case ViewController.Modes.Intro:
            case ViewController.Modes.Play:
            case ViewController.Modes.Browse:
            case ViewController.Modes.Overworld:
                // Assigning sharedMaterial swaps the renderer's material without creating a
                // per-renderer copy.
                meshRenderer.sharedMaterial = matDefault;
                break;
            case ViewController.Modes.Edit:
                meshRenderer.sharedMaterial = drawMode == DrawManager.Modes.Erase ? matErase : matEdit;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
