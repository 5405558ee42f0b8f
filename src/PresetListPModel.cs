/*
 * Holds the instrument whose presets the list shows, and loads a chosen preset onto it through the
 * ensemble manager.
 */
using UnityEngine;
using MonsterLove.Data;

public class PresetListPModel : MonoBehaviour
{
    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<IListDataProvider<EnsemblePresetMetaData>> listData = new PropertyStore<IListDataProvider<EnsemblePresetMetaData>>();

    private EnsembleManager ensembleManager;
    private EnsembleInstrument instrument;

    private void Awake()
    {
        ensembleManager = Main.GetManager<EnsembleManager>();
    }

    public void SetInstrument(EnsembleInstrument newInstrument)
    {
        instrument = newInstrument;
        // The instrument itself is the list's data provider.
        listData.Value = newInstrument;
    }

    public void SetVisible(bool value)
    {
        visible.Value = value;
    }

    public void LoadPreset(EnsemblePresetMetaData preset)
    {
        // Uses the instrument from the last SetInstrument call, which must have happened first.
        ensembleManager.LoadPreset(instrument, preset);
    }
}
