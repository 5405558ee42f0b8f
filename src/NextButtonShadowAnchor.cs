/*
 * Copies the reference image's rotation and sprite onto this object's Image every frame, so the
 * shadow mirrors its button.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextButtonShadowAnchor : MonoBehaviour {

    public Image reference;
    private Image shadow;

    void Awake() {
        shadow = GetComponent<Image>();
    }

    void Update() {
        shadow.transform.rotation = reference.transform.rotation;
        shadow.sprite = reference.sprite;
    }
}
