/*
 * Fades an overlay material by scaling its colour's alpha by the mask controller's alpha, always
 * relative to the colour read in Awake. On destroy it writes that colour back, leaving the
 * material as it was found.
 */
using UnityEngine;
using MonsterLove.Data;

public class MaskOverlayView : MonoBehaviour
{
    string colorID = "_Color";

    public MaskController maskController;
    public Material mat;
    public Camera cam;

    Color startColor;

    void Awake()
    {
        startColor = mat.GetColor(colorID);
        maskController.alpha.Bind(OnAlphaChanged);
    }

    void OnDestroy()
    {
        mat.SetColor(colorID, startColor);
    }

    void OnAlphaChanged(float alpha)
    {
        Color newColor = startColor;
        // For example, a start alpha of 0.8 and a mask alpha of 0.5 give 0.4.
        newColor.a = startColor.a * alpha;
        mat.SetColor(colorID, newColor);
    }
}
