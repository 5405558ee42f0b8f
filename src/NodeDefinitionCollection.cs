using UnityEngine;
using System.Collections.Generic;

public class NodeDefinitionCollection : ScriptableObject
{
    /// <summary>
    /// Searches linearly for the first definition of that type. When none matches, it falls back to
    /// the first entry, and an empty list throws.
    /// </summary>
    public NodeDefinition GetDefinition(Node.Types nodeType)
    {
        for(int i=0; i<definitions.Count; i++)
        {
            if (definitions[i].kind == nodeType)
            {
                return definitions[i];
            }
        }
        return definitions[0];
    }
    
    public List<NodeDefinition> definitions;

}
