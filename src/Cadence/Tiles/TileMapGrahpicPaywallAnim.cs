/*
 * Pulses the Image on the same GameObject between its starting color and a fully transparent copy
 * of that color, following a sine wave over time. Awake captures the two colors, OnEnable restores
 * the starting color and sets the phase, and Update blends between them every frame.
 */
namespace Cadence.Tiles
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TileMapGrahpicPaywallAnim : MonoBehaviour
    {
        [Header("Pulse Settings")]
        [SerializeField] private float pulseSpeed = 2f;
        /// <summary>
        /// Lowest blend factor toward the starting color: at 0.3 the alpha never drops below 30% of
        /// the original, and at 1 the image never fades.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float visibilityBias = 0.3f;

        private Image targetImage;
        private Color startColor;
        private Color endColor;
        private float timeOffset;

        private void Awake()
        {
            targetImage = GetComponent<Image>();
            
            if (targetImage != null)
            {
                startColor = targetImage.color;
                // Only alpha differs between the two colors, so the blend in Update fades the
                // image without shifting its hue.
                endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
            }
            else
            {
                Debug.LogError("ImageColorPulse: No Image component found on " + gameObject.name);
            }
        }

        private void OnEnable()
        {
            if (targetImage != null)
            {
                targetImage.color = startColor;
                timeOffset = Mathf.PI * 0.5f;
            }
        }

        private void Update()
        {
            // Without an Image, Awake has already logged an error and the pulse does nothing.
            if (targetImage == null) return;
            
            // Calculate pulse progress (-1 to 1) using sine wave
            float pulseProgress = Mathf.Sin(Time.time * pulseSpeed + timeOffset);
            
            // Convert from [-1,1] to [0,1] and apply visibility bias
            float lerpValue = Mathf.Lerp(visibilityBias, 1f, (pulseProgress + 1f) * 0.5f);
            
            // Apply color
            Color resultColor = Color.Lerp(endColor, startColor, lerpValue);
            targetImage.color = resultColor;
        }
    }
}
