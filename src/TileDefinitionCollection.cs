using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This asset maintains a collection of tile definitions.
/// We can then create variants of this graph that have different tile prefab mappings.
/// </summary>
public class TileDefinitionCollection : ScriptableObject
{
    public List<TileDefinition> definitions;

    /// <summary>
    /// Linear search by type; when nothing matches it logs an error and falls back to the first
    /// definition, so the list must not be empty.
    /// </summary>
    public TileDefinition GetDefinition(Tile.Types tileType)
    {
        for(int i = 0; i < definitions.Count; i++)
        {
            if(definitions[i].type == tileType)
            {
                return definitions[i];
            }
        }

        Debug.LogError("Could not find a definition for " + tileType.ToString());
        return definitions[0];
    }
}
