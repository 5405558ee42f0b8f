using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class ModuleDef : ScriptableObject
{
    public EnsembleManager.ModuleTypes moduleType;
    public EnsembleManager.ModuleFamily moduleFamily;
    [UnityEngine.Serialization.FormerlySerializedAsAttribute("title")]
    public string displayTitle;
    [LocalizedAttribute]
    public string descId;
    public string pdPatchName;
    public GameObject mappingPrefab;
    public ModuleIconSet icons;
    public List<string> approvedStartPresetIDs;
}
