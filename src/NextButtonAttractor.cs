/*
 * Plays a one-shot pulse each time NextButtonPModel.disabled turns false. The object starts
 * inactive. On enable it resets to its start scale at zero alpha, then after delay it tweens scale
 * to 1 and alpha to alphaFactor over duration / speed on the ease curve; duration 0.6 with speed
 * 2, for example, gives 0.3 seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NextButtonAttractor : MonoBehaviour {

    public float speed = 1;
    public float alphaFactor = 1f;
    public float duration;
    public float delay;
    public AnimationCurve ease;

    private NextButtonPModel viewModel;
    private Image image;
    private Vector3 startScale;

    void Awake() {
        viewModel = Main.GetView<NextButtonPModel>();
        viewModel.disabled.Bind(isDisabled);
        startScale = transform.localScale;
        image = GetComponent<Image>();

        gameObject.SetActive(false);
    }

    void isDisabled(bool isDisabled) {
        if (!isDisabled) {
            transform.localScale = startScale;
            var startColor = image.color;
            startColor.a = 0;
            image.color = startColor;

            transform.DOScale(1, duration / speed)
                .SetEase(ease)
                .OnStart(OnTweenStart)
                .OnComplete(OnTweenComplete)
                .SetDelay(delay);

            image.DOFade(1 * alphaFactor, duration / speed)
                .SetEase(ease)
                .SetDelay(delay);
        }
    }

    /// <summary>
    /// The scale tween's start and completion switch the object on and off, so it is visible only
    /// while the pulse runs.
    /// </summary>
    void OnTweenStart() {
        gameObject.SetActive(true);
    }

    void OnTweenComplete() {
        gameObject.SetActive(false);
    }
}
