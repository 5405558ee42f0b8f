/*
 * Enables the CanvasGroup and keeps this object active when Main.exhibitMode is set, and otherwise
 * deactivates it in Awake.
 */
using UnityEngine;

public class ExpoAsset : MonoBehaviour
{
    private CanvasGroup group;

    private void Awake()
    {
        group = GetComponent<CanvasGroup>();
        bool inExpoMode = Main.exhibitMode;
        group.interactable = inExpoMode;
        gameObject.SetActive(inExpoMode);
    }
}
