using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Takes a picture of what its camera shows, at the end of the frame once everything is drawn, and
/// hands it to ScreenshotRefreshed (the workshop upload uses it as the item's preview).
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraCapture : MonoBehaviour
{
    public int width = 640;
    public int height = 360;

    public event Action<Texture2D> ScreenshotRefreshed;

    private Camera cam;
    private bool pending;


    private void Awake()
    {
        cam = GetComponent<Camera>();
    }

    public void Screenshot()
    {
        // Several requests in one frame share one picture.
        if (pending)
        {
            return;
        }
        pending = true;
        StartCoroutine(Capture());
    }

    private IEnumerator Capture()
    {
        yield return new WaitForEndOfFrame();
        pending = false;

        var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        var target = new RenderTexture(width, height, 24);
        var previousTarget = cam != null ? cam.targetTexture : null;
        if (cam != null)
        {
            cam.targetTexture = target;
            cam.Render();
        }
        var previousActive = RenderTexture.active;
        RenderTexture.active = target;
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        texture.Apply();
        RenderTexture.active = previousActive;
        if (cam != null)
        {
            cam.targetTexture = previousTarget;
        }

        ScreenshotRefreshed?.Invoke(texture);
    }
}
