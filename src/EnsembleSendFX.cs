/*
 * Wraps one preset bank as a patchable send effect. It reads its definition and module type
 * through the bank, remembers the chosen preset, and Dispatch forwards to the Mapping, which must
 * be assigned first.
 */
using UnityEngine;
using static EnsembleManager;


public class EnsembleSendFX : IPatchable
{
    private EnsemblePresetBank bank;
    private EnsemblePresetMetaData selectedPreset;
    public EnsembleSendFX(EnsemblePresetBank bank)
    {
        this.bank = bank;
    }
    public int SlotID { get; set; }
    public ModuleDef Definition => Bank.definition;
    public EnsembleManager.ModuleTypes ModuleType { get => Definition.moduleType; private set { } }
    public EnsemblePresetBank Bank => bank;
    public IModuleMapping Mapping { get; set; }
    public EnsemblePresetMetaData SelectedItem
    {
        get { return selectedPreset; }
        set {  selectedPreset = value; }
    }
    public void Dispatch()
    {
        Mapping.Dispatch();
    }
}
