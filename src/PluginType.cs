/// <summary>
/// The synth engine behind a plug-in slot.
/// </summary>
public enum PluginType
{
    LibPd,
    Helm
}
