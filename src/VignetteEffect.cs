using System.Collections;
using UnityEngine;
using DG.Tweening;

/// Applies vignette in image effect
[RequireComponent(typeof(Camera))]
public class VignetteEffect : MonoBehaviour
{
		[Header("Vignette Settings")]
		[Range(0f, 1f)]
		public float intensity = .5f;
		
		[Range(0f, 1f)]
		public float smoothness = .4f;
		
		[Range(0f, 2f)]
		public float radius = 1.2f;
		
		public Color vignetteColor = Color.black;
		
		/// Material used for the vignette effect
		public Material vignetteMaterial;
		
		/// Main camera reference
		private Camera targetCamera;
		
		[Header("Performance")]
		/// Enable on mobile devices or disable for performance
		public bool enableOnMobile = true;
		
		// Cached shader property IDs for better performance
		private static readonly int IntensityProperty = Shader.PropertyToID("_Intensity");
		private static readonly int SmoothnessProperty = Shader.PropertyToID("_Smoothness");
		private static readonly int RadiusProperty = Shader.PropertyToID("_Radius");
		private static readonly int ColorProperty = Shader.PropertyToID("_VignetteColor");
		
		[Header("Runtime Control")]
		/// Whether vignette is currently enabled
		public bool enableVignette = true;
		
		/// Cached platform check
		private bool isMobilePlatform;
		/// <summary>
		/// True only while the view mode is not Edit; it starts false, so the vignette is skipped
		/// until the mode callback reports another mode.
		/// </summary>
		private bool viewModeEnabled;
		/// <summary>
		/// Initializes the vignette effect
		/// </summary>
		void Start()
		{
						// Bound before the mobile check, so the callback stays registered even
						// when the component disables itself.
						Main.GetView<ViewController>().mode.Bind(OnModeChanged);

			targetCamera = GetComponent<Camera>();
			
			// Cache platform check for performance
			isMobilePlatform = Main.isMobile;
			
			// Disable on mobile if not enabled
			if (isMobilePlatform && !enableOnMobile)
			{
				// A disabled component gets no OnRenderImage, so the camera renders unmodified.
				enabled = false;
				return;
			}
		}

		void OnModeChanged(ViewController.Modes mode)
		{
				viewModeEnabled = mode != ViewController.Modes.Edit;
		}

		/// <summary>
		/// Applies the vignette effect to the rendered image
		/// </summary>
		/// <param name="source">Source render texture</param>
		/// <param name="destination">Destination render texture</param>
		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			// Skip effect if disabled or no material
			if (!enableVignette || !viewModeEnabled || vignetteMaterial == null)
			{
				// OnRenderImage must always write destination, so a plain copy passes the image
				// through.
				Graphics.Blit(source, destination);
				return;
			}
			

			// Apply vignette effect
			UpdateMaterialProperties();
			Graphics.Blit(source, destination, vignetteMaterial);
		}
		
		/// <summary>
		/// Updates the material properties with current values
		/// </summary>
		private void UpdateMaterialProperties()
		{
			if (vignetteMaterial == null) return;
			
			// Use cached property IDs for better performance
			vignetteMaterial.SetFloat(IntensityProperty, intensity);
			vignetteMaterial.SetColor(ColorProperty, vignetteColor);
			vignetteMaterial.SetFloat(SmoothnessProperty, smoothness);
			vignetteMaterial.SetFloat(RadiusProperty, radius);
		}
		
		/// <summary>
		/// Sets the vignette intensity at runtime
		/// </summary>
		/// <param name="newIntensity">New intensity value (0.0 to 1.0)</param>
		public void SetIntensity(float newIntensity)
		{
			intensity = Mathf.Clamp01(newIntensity);
		}
		
		/// <summary>
		/// Sets the vignette color at runtime
		/// </summary>
		/// <param name="newColor">New vignette color</param>
		public void SetVignetteColor(Color newColor)
		{
			vignetteColor = newColor;
		}
		
		/// <summary>
		/// Toggles the vignette effect on/off
		/// </summary>
		public void ToggleVignette()
		{
			enableVignette = !enableVignette;
		}
		
		/// <summary>
		/// Fades in the vignette over time
		/// </summary>
		/// <param name="duration">Time to fade in</param>
		public void FadeIn(float duration)
		{
			// Fades up to the intensity held at call time.
			StartCoroutine(FadeVignette(0f, intensity, duration));
		}
		
		/// <summary>
		/// Fades out the vignette over time
		/// </summary>
		/// <param name="duration">Time to fade out</param>
		public void FadeOut(float duration)
		{
			StartCoroutine(FadeVignette(intensity, 0f, duration));
		}
		
		/// <summary>
		/// Coroutine to fade vignette intensity over time
		/// </summary>
		private IEnumerator FadeVignette(float from, float to, float duration)
		{
			// A duration of zero or less skips the loop and sets the target at once; Lerp clamps t
			// above 1 on the last frame.
			float elapsed = 0f;
			
			while (elapsed < duration)
			{
				elapsed += Time.deltaTime;
				float t = elapsed / duration;
				intensity = Mathf.Lerp(from, to, t);
				yield return null;
			}
			
			intensity = to;
		}
		
		/// <summary>
		/// Called when the script is loaded or values are changed in the inspector
		/// </summary>
		void OnValidate()
		{
			// Clamp values to valid ranges
			intensity = Mathf.Clamp01(intensity);
			smoothness = Mathf.Clamp01(smoothness);
			radius = Mathf.Clamp(radius, 0f, 2f);
			
			// Update material properties if in play mode
			if (Application.isPlaying && vignetteMaterial != null)
			{
				UpdateMaterialProperties();
			}
		}
}
