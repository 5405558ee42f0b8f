/*
 * Debug overlay that shows device, DPI, scale factor and resolution every frame, and lets three
 * buttons force the UI scale to 1, 2 or 3.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Utils
{
    public class CanvasDebugPanel : MonoBehaviour
    {
        public TextMeshProUGUI lblDevice;

        public TextMeshProUGUI lblDpi;

        public TextMeshProUGUI lblScale;

        public TextMeshProUGUI lblAppliedScale;

        public TextMeshProUGUI lblRes;

        public TextMeshProUGUI lblScreenResolution;

        public Button btn1;

        public Button btn2;

        public Button btn3;

        public CanvasScaler canvasScaler;
        
        private void Start()
        {
            // Each button applies its fixed scale through SetScale.
            btn1.onClick.AddListener(() =>
            {
                SetScale(1);
            });

            btn2.onClick.AddListener(() =>
            {
                SetScale(2);
            });

            btn3.onClick.AddListener(() =>
            {
                SetScale(3);
            });
        }

        private void SetScale(int i)
        {
            // Writes the shared Main.scaleFactor as well as this canvas scaler, so the labels
            // below report the new value.
            Main.scaleFactor.Value = i;

            canvasScaler.scaleFactor = i;
        }

        private void Update()
        {
            // Refreshed every frame, so the labels follow resolution or scale changes without any
            // event.
            lblDevice.text = "Device: " + SystemInfo.deviceModel;

            lblDpi.text = string.Format("Dpi: {0}", Screen.dpi);

            lblScale.text   = string.Format("ScaleFactor {0}",Main.scaleFactor.Value);

            lblAppliedScale.text = string.Format("Actual Scale: {0}",Main.scaleFactor.Value);

            lblRes.text     = string.Format("Resolution: {0}x{1}", Screen.width, Screen.height);

            lblScreenResolution.text     = string.Format("Screen Resolution: {0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height);
        }
    }
}
