/*
 * Forwards its ButtonTrigger's clicks as its own Triggered event and rotates an image about Z
 * between two set angles.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwirlButton : MonoBehaviour
{
    private ButtonTrigger button;

    public event System.Action Triggered;
    public Image image;
    public float defaultRotation;
    public float twirledRotation;

    private void Awake()
    {
        button = GetComponent<ButtonTrigger>();
        button.Triggered += () => Triggered?.Invoke();
    }

    public void SetTwirled(bool isTwirled)
    {
        // Only z is replaced, so any existing x and y rotation is kept.
        Vector3 angles = image.rectTransform.localRotation.eulerAngles;
        angles.z = isTwirled ? twirledRotation : defaultRotation;
        image.rectTransform.localRotation = Quaternion.Euler(angles);
    }
}
