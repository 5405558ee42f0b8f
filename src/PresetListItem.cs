/// <summary>
/// A list item for EnsemblePresetMetaData entries, adding nothing to its base.
/// </summary>
public class PresetListItem:CadenceListItem<EnsemblePresetMetaData>
{
	
}
