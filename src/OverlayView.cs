/*
 * Turns the overlay image black on Awake and waits two frames. It then fades the image to
 * transparent over 0.4 seconds with DOTween, deactivates the object and restores the image's
 * original color.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OverlayView : MonoBehaviour
{
    public Image image;
    private Color startColor;

    private void Awake()
    { 
        startColor = image.color;
        image.color = Color.black;
        StartCoroutine(StartupReveal());
    }

    private IEnumerator StartupReveal()
    {
        yield return null;
        yield return null;
        ShortcutExtensions46.DOFade(image, 0, 0.4f).OnComplete(() =>
        {
            gameObject.SetActive(false);
            image.color = startColor;
        });
    }
}
