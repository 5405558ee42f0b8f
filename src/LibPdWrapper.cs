/*
 * Static facade between game code and hosted Pd patches. Every receiver or symbol name follows one
 * convention: its first character is a one-digit MIDI channel that selects the LibPd instance
 * through LibPDInstanceManager.GetInstance. The rest of the name is appended to that instance's
 * $0, so each patch copy gets its own receivers. Send, bind and unbind calls parse, look up and
 * format in that order, and log and stop at the first failure. Tick and message listeners are
 * forwarded to LibPdFilterDummy and LibPDInstanceManager.
 */
using MonsterLove.Data;
using MonsterLove.StateMachine;
using System;
using UnityEngine;

public static class LibPdWrapper
{
    public static void AddTickedListener(Action<UInt64> listener)
    {
        LibPdFilterDummy.Ticked += listener;
    }

    public static void RemoveTickedListener(Action<UInt64> listener)
    {
        LibPdFilterDummy.Ticked -= listener;
    }

    /// <summary>
    /// HELM modules load through LoadHelm, BOB and CX7 both load as Pd patches, and any other type
    /// logs and returns Slot.CreateNil().
    /// </summary>
    public static Slot<PluginInstance> LoadPlugin(EnsembleManager.ModuleTypes moduleType, ModuleDef moduleDef)
    {
        switch (moduleType)
        {
            case EnsembleManager.ModuleTypes.HELM:
                return Singleton<PluginHost>.Instance.LoadHelm(moduleDef);
            case EnsembleManager.ModuleTypes.BOB:
            case EnsembleManager.ModuleTypes.CX7:
                return Singleton<PluginHost>.Instance.LoadPd(moduleDef);
            default:
                Debug.LogError("No plugin mapped for " + moduleType.ToString());
                return Slot<PluginInstance>.CreateNil();
        }
    }

    public static void SendNoteOn(int channel, int pitch, int velocity)
    {
        Singleton<PluginHost>.Instance.SendNoteOn(channel, pitch, velocity);
    }

    public static int SendFloat(string recv, float x)
    {
        int channel;
        // On a parse failure it logs and returns 0.
        if (!TryParseChannel(recv, out channel))
        {
            Debug.LogErrorFormat("Couldn't parse first character of recv '{0}' into valid channel number", recv);
            return 0;
        }

        LibPdInstance instance;
        if (!LibPDInstanceManager.GetInstance(channel, out instance))
        {
            Debug.LogErrorFormat("Couldn't get instances for channel {0}", channel);
            return 0;
        }

        string formattedRecv;
        if (!TryFormatRecv(instance, recv, out formattedRecv))
        {
            return 0;
        }

        // For example, recv "3-cutoff" on the channel 3 instance, whose GetDollarZero gives 1004,
        // is sent as "1004-cutoff".
        instance.SendFloat(formattedRecv, x);

        return 0;
    }

    public static int SendBang(string recv)
    {
        int channel;
        if (!TryParseChannel(recv, out channel))
        {
            Debug.LogErrorFormat("Couldn't parse first character of recv '{0}' into valid channel number", recv);
            return 0;
        }

        LibPdInstance instance;
        if (!LibPDInstanceManager.GetInstance(channel, out instance))
        {
            Debug.LogErrorFormat("Couldn't get instances for channel {0}", channel);
            return 0;
        }

        // recv is overwritten with the formatted name; on failure it keeps its original text.
        if (!TryFormatRecv(instance, recv, out recv))
        {
            return 0;
        }

        instance.SendBang(recv);

        return 0;
    }

    public static void AddMessageListener(Action<string, string, object[]> listener)
    {
        LibPDInstanceManager.OnMessage += listener;
    }

    public static void RemoveMessageListener(Action<string, string, object[]> listener)
    {
        LibPDInstanceManager.OnMessage -= listener;
    }

    public static bool Subscribe(string sym)
    {
        int channel;
        if (!TryParseChannel(sym, out channel))
        {
            Debug.LogErrorFormat("Couldn't parse first character of sym '{0}' into valid channel number", sym);
            return false;
        }

        LibPdInstance instance;
        if (!LibPDInstanceManager.GetInstance(channel, out instance))
        {
            Debug.LogErrorFormat("Couldn't get instances for channel {0}", channel);
            return false;
        }

        string formattedSym;
        if (!TryFormatRecv(instance, sym, out formattedSym))
        {
            return false;
        }

        // Unsubscribe must receive the same unformatted sym to unbind this same formatted name.
        instance.Bind(formattedSym);

        return false;
    }

    public static bool Unsubscribe(string sym)
    {
        int channel;
        if (!TryParseChannel(sym, out channel))
        {
            Debug.LogErrorFormat("Couldn't parse first character of sym '{0}' into valid channel number", sym);
            return false;
        }

        LibPdInstance instance;
        if (!LibPDInstanceManager.GetInstance(channel, out instance))
        {
            Debug.LogErrorFormat("Couldn't get instances for channel {0}", channel);
            return false;
        }

        string formattedSym;
        if (!TryFormatRecv(instance, sym, out formattedSym))
        {
            return false;
        }

        instance.UnBind(formattedSym);

        return false;
    }

    /// <summary>
    /// Only the first character counts, so channels 0–9 are addressable; for example, "12-x" parses
    /// as channel 1. A non-digit first character returns false with channel 0, and an empty string
    /// makes Substring throw.
    /// </summary>
    public static bool TryParseChannel(string recv, out int channel)
    {
        string channelStr = recv.Substring(0, 1);
        channel = -1;
        return int.TryParse(channelStr, out channel);
    }

    /// <summary>
    /// Drops the channel character and prefixes the instance's $0. Any exception on the way is
    /// logged and returns false, leaving formattedRecv equal to recv.
    /// </summary>
    public static bool TryFormatRecv(LibPdInstance instance, string recv, out string formattedRecv)
    {
        formattedRecv = recv;
        try
        {
            string subStr = recv.Substring(1);
            formattedRecv = instance.GetDollarZero() + subStr;
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("Could not format recv {0} for patch instance {1} Ex: {2}", recv, instance, ex);
        }

        return false;
    }

}
