/*
 * Hosts LibPd patches and Helm synths in numbered slots and routes notes and presets to them by
 * slot id. PluginInstance tags a MonoBehaviour with its PluginType, and its typed getters throw
 * when the tag does not match. PluginHost stores each loaded plugin in a slotted list and mirrors
 * it in a dictionary keyed by slot id. That id is also the channel number that SendNoteOn and
 * LoadPreset look up, and UnloadPlugin removes the plugin from both collections. Awake creates
 * both collections, so it must run before any load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MonsterLove.Data;
using AudioHelm;

public class PluginInstance
{
    public PluginType pluginType;
    public MonoBehaviour pluginInstance;

    public LibPdInstance GetInstanceAsLibPd()
    {
        if (pluginType != PluginType.LibPd)
        {
            throw new Exception("Trying to return incompatible plugin as LibPd");
        }

        // Only the tag is checked; if SetPluginInstance stored another type, the as cast returns
        // null instead of throwing.
        return pluginInstance as LibPdInstance;
    }

    public HelmController GetInstanceAsHelm()
    {
        if (pluginType != PluginType.Helm)
        {
            throw new Exception("Trying to return incompatible plugin as Helm");
        }

        return pluginInstance as HelmController;
    }

    public void SetPluginInstance(MonoBehaviour instance)
    {
        pluginInstance = instance;
    }

    public static PluginInstance CreateLibPd(LibPdInstance libPdInstance)
    {
        return new PluginInstance()
        {
            pluginType = PluginType.LibPd,
            pluginInstance = libPdInstance
        };
    }

    public static PluginInstance CreateHelm(HelmController helm)
    {
        return new PluginInstance()
        {
            pluginType = PluginType.Helm,
            pluginInstance = helm
        };
    }
}

public class PluginHost : Singleton<PluginHost>
{
    private SlottedList<PluginInstance> list;
    /// <summary>
    /// Keyed by slot id, so two loads that report the same id make Dictionary.Add throw.
    /// </summary>
    private Dictionary<int, PluginInstance> lookup;

    private void Awake()
    {
        lookup = new Dictionary<int, PluginInstance>(4);
        list = new SlottedList<PluginInstance>(4);
    }

    public Slot<PluginInstance> LoadPd(ModuleDef moduleDef)
    {
        LibPdInstance libpd = LibPDInstanceManager.LoadPatch(moduleDef.pdPatchName);

        if (libpd != null)
        {
            Slot<PluginInstance> slot = list.Add(PluginInstance.CreateLibPd(libpd));

            lookup.Add(slot.id,slot.item);
            // Sends the slot's 1-based channel to a receiver named after the slot; for example,
            // slot 2 sends 3.0 to "2-midich".
            LibPdWrapper.SendFloat(slot.id.ToString() + "-midich", (float)slot.id + 1);
            return slot;
        }

        return Slot<PluginInstance>.CreateNil();
    }

    public Slot<PluginInstance> LoadHelm(ModuleDef moduleDef)
    {
        // Helm is given the list's next slot before Add runs, and no channel message is sent for
        // Helm.
        HelmController helm = HelmManager.Load(list.NextSlot);

        if (helm != null)
        {
            Slot<PluginInstance> slot = list.Add(PluginInstance.CreateHelm(helm));

            lookup.Add(slot.id, slot.item);

            return slot;
        }

        return Slot<PluginInstance>.CreateNil();
    }

    public bool UnloadPlugin(int slotId)
    {
        PluginInstance plugin;
        if (!lookup.TryGetValue(slotId, out plugin))
        {
            Debug.LogErrorFormat("No plugins loaded into {0}", slotId);
            return false;
        }

        // An unknown type is only logged, and the entry is still removed from both collections
        // below.
        switch (plugin.pluginType)
        {
            case PluginType.LibPd:
                LibPDInstanceManager.ClosePatch(plugin.GetInstanceAsLibPd());
                break;
            case PluginType.Helm:
                HelmManager.Unload(plugin.GetInstanceAsHelm());
                break;
            default:
                Debug.LogError($"No mapping for PlugInType {plugin.pluginType}");
                break;
        }

        list.Remove(plugin);
        lookup.Remove(slotId);

        return true;
    }

    public void SendNoteOn(int channel, int pitch, int velocity)
    {
        PluginInstance plugin;
        if (!lookup.TryGetValue(channel, out plugin))
        {
            Debug.LogError($"Can't find plugin hosted on channel/slot {channel}");
            return;
        }

        switch (plugin.pluginType)
        {
            case PluginType.LibPd:
                plugin.GetInstanceAsLibPd().SendMidiNoteOn(channel,pitch,velocity);
                break;
            case PluginType.Helm:
                // Velocity 0 becomes a note-off. Other velocities are scaled to 0..1, so 127 gives
                // 1.0 and 64 about 0.5; LibPd receives the raw velocity.
                if (velocity > 0)
                {
                    Native.HelmNoteOn(channel, pitch, (float)velocity / 127f);
                }
                else
                {
                    Native.HelmNoteOff(channel, pitch);
                }
                break;
            default:
                Debug.LogError($"No mapping for plugin type {plugin.pluginType}");
                break;
        }
    }

    public void LoadPreset(int channel, EnsemblePresetMetaData preset)
    {
        PluginInstance plugin;
        if (!TryGetPlugin(channel, out plugin))
        {
            Debug.LogError(string.Format("Preset Loading failed: can't find instrument in slot/channel {0}", channel));
            return;
        }

        // Only Helm slots accept presets; any other type logs an error.
        switch (plugin.pluginType)
        {
            case PluginType.Helm:
                Debug.Log(string.Format("Loading patch {0} in slot {1}", preset.name, channel));
                HelmManager.Instance.LoadPatch(plugin.GetInstanceAsHelm(), preset.filePath);
                break;
            default:
                Debug.LogError("Not Supported");
                break;
        }
    }
    
    public bool TryGetPlugin(int slotId, out PluginInstance plugin)
    {
        return lookup.TryGetValue(slotId, out plugin);
    }

    /// <summary>
    /// GUILayout only works inside OnGUI, so this must be called from there. It always draws four
    /// rows and marks indexes past the list count as empty.
    /// </summary>
    public void PrintSlots()
    {
        for (int i = 0; i < 4; ++i)
        {
            if (i < list.GetCount())
            {
                Slot<PluginInstance> _slot = list[i];

                GUILayout.Label($"{i} Slot id {_slot.id} used {_slot.used} item {_slot.item.pluginType}");
            }
            else
            {
                GUILayout.Label($"{i} Slot Empty");
            }
        }
    }
}
