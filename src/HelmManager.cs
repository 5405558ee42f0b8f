/*
 * Creates one Helm controller per configured mixer output when it wakes and hands them out by slot
 * index. Load marks a slot as used and returns its controller. Unload clears the mark and silences
 * notes but keeps the controller alive for reuse.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using AudioHelm;
using Debug = UnityEngine.Debug; 
  
  
public class HelmManager : Singleton<HelmManager>
{
    public GameObject prefab;
    public List<AudioMixerGroup> outputs;

    private List<HelmController> controllers;
    private List<bool> usages; 

    private void Awake()
    {
        Instance.usages = new List<bool>(outputs.Count);
        Instance.controllers = new List<HelmController>(outputs.Count);

        // Controller i gets channel i and outputs[i], and usages stays parallel to controllers.
        for (int i = 0; i < outputs.Count; i++)
        {
            var output = outputs[i];
            var controller = LoadInternal();
            controller.channel = i;
            controller.GetComponent<AudioSource>().outputAudioMixerGroup = output;

            Instance.controllers.Add(controller);

            Instance.usages.Add(false);

        }
    }

    public static HelmController Load(int slot_id)
	{
        // Out-of-range slots log an error and return null instead of throwing.
        if (slot_id < 0 || slot_id >= Instance.controllers.Count)
        {
            Debug.LogError(string.Format("Can't load helm controller into slot {0}, out of range", slot_id));
            return null;
        }
        Instance.usages[slot_id] = true;
        return Instance.controllers[slot_id];
	}

    public static void Unload(HelmController helmController)
    {
        // The controller's channel doubles as its slot index, because Awake set them equal.
        Instance.usages[helmController.channel] = false;
        Native.HelmAllNotesOff(helmController.channel);
    }
 

    public void LoadPatch(HelmController instance, string filePath)
    {
        // The HelmPatch on this manager's own object is reused as a scratch patch for every load.
        var patch = base.GetComponent<HelmPatch>();
        patch.LoadPatchData(filePath);
        instance.LoadPatch(patch);
    }

    private static HelmController LoadInternal()
    {
        return Instantiate(Instance.prefab, Instance.transform).GetComponent<HelmController>();
    }
}
