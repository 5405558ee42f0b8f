/*
 * ScriptableObject asset holding the HUD, grid and track tile colours; the initialisers are the
 * values a newly created asset starts with, after which the values saved in the asset apply.
 * GetTrackColor maps a track id to one of the four tile colours.
 */
using UnityEngine;

[System.Serializable]
public class ColorPalette : ScriptableObject
{
    public Color hudDark = new Color(0.19215f, 0.19215f, 0.19215f);
    public Color hudLight = new Color(0.945f, 0.945f, 0.945f);
    public Color overlay = new Color(0f, 0f, 0f, 0.25f);
    public Color selected = new Color(0.1647f, 0.1803f, 0.2235f, 0.38f);
    public Color grid = new Color(0.1607f, 0.1803f, 0.2156f);
    public Color gridAccent = new Color(0.2078f, 0.298f, 0.3137f);
    public Color gridAccentSquared = new Color(0.6039f, 0.6039f, 0.596f);
    public Color gridAccentSelected = new Color(0.1215f, 0.1333f, 0.1607f, 0.43f);
    public Color gridDark = new Color(0.1215f, 0.1333f, 0.1607f);
    
    public Color yellow = new Color(0.7647f, 0.9176f, 0.1921f);
    public Color tileBlue = new Color(0.4431f, 0.5529f, 0.7333f);
    public Color tileOrange = new Color(0.9294f, 0.4941f, 0.149f);
    public Color tileGreen = new Color(0.2235f, 0.5176f, 0.4705f);
    public Color tileRed = new Color(0.9098f, 0.2235f, 0.1098f);

    public Color selectedAccent = new Color(0.3607f, 0.3215f, 0.2705f);
    public Color hudAccent = new Color(0.7529f, 0.7372f, 0.596f);
    public Color pressed = new Color(0.6156f, 0.6f, 0.4941f);

    /// <summary>
    /// Ids 0 to 3 give blue, orange, green and red; any other id, such as -1 or 4, logs an error
    /// and falls back to blue, so callers always get a colour.
    /// </summary>
    public Color GetTrackColor(int trackId)
    {

        switch (trackId)
        {
            case 0:
                return tileBlue;
            case 1:
                return tileOrange;
            case 2:
                return tileGreen;
            case 3:
                return tileRed;
            default:
                Debug.LogError(string.Format("Track Id {0} is not recognised, returning default tile blue color", trackId));
                return tileBlue;

        }
    }
}
