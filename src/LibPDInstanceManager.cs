/*
 * Scene-wide singleton that instantiates Pd patch prefabs by name under its own transform and
 * destroys them again. It forwards every loaded instance's Pure Data messages to one static
 * OnMessage event. Static wrappers route calls through Singleton<LibPDInstanceManager>.Instance.
 * GetInstance resolves a MIDI channel to the LibPd instance that PluginHost holds in that slot.
 */
using MonsterLove.StateMachine;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LibPDInstanceManager : Singleton<LibPDInstanceManager>
{
    public List<LibPdPatchMapping> patchMappings;
    public static event Action<string, string, object[]> OnMessage;

    private LibPdInstance loadPatch(string patchName)
    {
        // Patch names must match exactly, and the first mapping with that name wins. An unknown
        // name logs and returns null without instantiating anything.
        GameObject prefab = GetPatchPrefab(patchName, patchMappings);
        if (prefab == null)
        {
            Debug.LogErrorFormat("No patch found for {0}", patchName);
            return null;
        }
        var instanceObj = Instantiate(prefab, this.transform);
        var instance = instanceObj.GetComponent<LibPdInstance>();
        // All instances feed the same event, so OnMessage listeners receive every patch's messages
        // and must filter by receiver name.
        instance.pureDataEvents.Message.AddListener(SendMessageEvent);
        return instance;
    }

    private void closePatch(LibPdInstance pdInstance)
    {
        // The listener is detached before the object is destroyed, so the instance no longer feeds
        // OnMessage.
        pdInstance.pureDataEvents.Message.RemoveListener(SendMessageEvent);
        Destroy(pdInstance.gameObject);
    }

    private GameObject GetPatchPrefab(string patchName, List<LibPdPatchMapping> mappings)
    {
        if (mappings == null)
        {
            return null;
        }

        for (int i = 0; i < mappings.Count; i++)
        {
            LibPdPatchMapping mapping = mappings[i];

            if (mapping.patchName == patchName)
            {
                return mapping.patchPrefab;
            }
        }

        return null;
    }

    private void SendMessageEvent(string arg1, string arg2, object[] args)
    {
        if (OnMessage != null)
        {
            OnMessage(arg1, arg2, args);
        }
    }

    public static LibPdInstance LoadPatch(string patchName)
    {
        return Singleton<LibPDInstanceManager>.Instance.loadPatch(patchName);
    }

    public static void ClosePatch(LibPdInstance instance)
    {
        Singleton<LibPDInstanceManager>.Instance.closePatch(instance);
    }

    /// <summary>
    /// Returns false with instance null when no plugin occupies the channel, when the plugin is not
    /// LibPd, or when GetInstanceAsLibPd yields null. Only the first two cases log.
    /// </summary>
    public static bool GetInstance(int midiChannel, out LibPdInstance instance)
    {
        PluginInstance pluginInstance;
        if (!Singleton<PluginHost>.Instance.TryGetPlugin(midiChannel, out pluginInstance))
        {
            Debug.LogError(string.Format("No plugin hosted in slot/channel {0}", midiChannel));
            instance = null;
            return false;
        }

        if (pluginInstance.pluginType != PluginType.LibPd)
        {
            Debug.LogError(string.Format("The plugin in slot/channel {0} is of type {1}, incompatible with {2}", midiChannel, pluginInstance.pluginType, PluginType.LibPd));
            instance = null;
            return false;
        }

        instance = pluginInstance.GetInstanceAsLibPd();

        if (instance != null)
        {
            return true;
        }

        return false;
    }


    [Serializable]
    public class LibPdPatchMapping
    {
        public string patchName;
        public GameObject patchPrefab;
    }
}
