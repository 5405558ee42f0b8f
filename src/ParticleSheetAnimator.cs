using UnityEngine;

/// <summary>
/// Plays a sprite sheet (a grid of frames in the renderer's texture) once per ping, over one beat at the
/// given tempo, by moving the material's texture offset frame by frame. Hidden when not playing.
/// </summary>
public class ParticleSheetAnimator : MonoBehaviour
{
    public Renderer target;
    public int columns = 4;
    public int rows = 4;
    public int frameCount = 16;
    public string textureName = "_MainTex";

    float startTime;
    float duration;
    bool playing;
    int frame = -1;

    public bool Playing => playing;

    void Awake()
    {
        if (target == null)
        {
            target = GetComponent<Renderer>();
        }
        SetVisible(false);
    }

    /// <summary>
    /// Restarts the sheet; it runs for one beat at bpm beats per minute.
    /// </summary>
    public void Ping(float bpm)
    {
        duration = bpm > 0f ? 60f / bpm : 0f;
        startTime = Time.time;
        playing = true;
        frame = -1;
        SetVisible(true);
        ShowFrame(0);
    }

    void Update()
    {
        if (!playing)
        {
            return;
        }

        float t = duration > 0f ? (Time.time - startTime) / duration : 1f;
        if (t >= 1f)
        {
            playing = false;
            SetVisible(false);
            return;
        }

        ShowFrame(Mathf.Min(Mathf.FloorToInt(t * frameCount), frameCount - 1));
    }

    void ShowFrame(int newFrame)
    {
        if (newFrame == frame)
        {
            return;
        }
        frame = newFrame;

        if (target == null || columns <= 0 || rows <= 0)
        {
            return;
        }

        // Frames run left to right, top row first; texture v grows upwards.
        int column = frame % columns;
        int row = frame / columns;
        var offset = new Vector2((float)column / columns, 1f - (float)(row + 1) / rows);
        target.material.SetTextureOffset(textureName, offset);
    }

    void SetVisible(bool visible)
    {
        if (target != null)
        {
            target.enabled = visible;
        }
    }
}
