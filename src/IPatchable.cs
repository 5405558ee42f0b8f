/// <summary>
/// A loaded module (an instrument on a track, or a send effect) that presets can be loaded into
/// and saved from through its mapping.
/// </summary>
public interface IPatchable
{
    EnsembleManager.ModuleTypes ModuleType { get; }
    int SlotID { get; }
    IModuleMapping Mapping { get; }
    EnsemblePresetMetaData SelectedItem { get; set; }
}
