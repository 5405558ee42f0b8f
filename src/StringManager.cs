/*
 * Turns library strings into display text by replacing <br> with a line break and upper-casing
 * everything. ResolveActionWord fills a {0} placeholder with Tap on mobile or Click otherwise.
 */
using System;
using MonsterLove.StateMachine;
using UnityEngine;

public class StringManager : MonoBehaviour
{
    public StringLibrary dictionary;

    public string GetString(StringLibraryKey key)
    {
        return Resolve(dictionary.FindString(key));
    }

    public string ResolveActionWord(string input)
    {
        return Resolve(string.Format(input, GetActionVerb(Main.isMobile)));
    }

    public string Resolve(string input)
    {
        return input.Replace("<br>", Environment.NewLine).ToUpper();
    }

    string GetActionVerb(bool isTouch)
    {
        if(isTouch)
            return "Tap";
        else
            return "Click";
    }
}
