/*
 * Maps named actions to Unity key codes through a list edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyboardMapper : MonoBehaviour
{
    public enum Actions
    {
        Play
    }

    public List<KeyboardMapping> mappings;

    public KeyCode GetKey(Actions action)
    {
        //O(n)
        KeyboardMapping mapping = null;
        // The first matching entry wins, so later duplicates are ignored. If no entry matches, the
        // method throws instead of returning a default key.
        for (int i = 0; i < mappings.Count; i++)
        {
            if (mappings[i].action == action)
            {
                mapping = mappings[i];
                break;
            }
        }

        if (mapping == null)
        {
            throw new System.Exception("No Keyboard Mapping can be found for action " + action.ToString());
        }

        return mapping.keyCode;
    }
}

[System.Serializable]
public class KeyboardMapping
{
    public KeyboardMapper.Actions action;
    public KeyCode keyCode;
}
