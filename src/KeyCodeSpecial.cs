/// <summary>
/// Modifier keys, each standing for its left and right key (Ctrl is Command on macOS).
/// </summary>
public enum KeyCodeSpecial
{
    Alt,
    Shift,
    Ctrl
}
