using System.Collections.Generic;

/// <summary>
/// Helper to track data versioning and purpose of the data. No need and isn't useful for organization to extend this class unless needed.
/// </summary>
public class APIMetaData
{
    public int APILevel { get => apiLevel; set => apiLevel = value; }

    private int apiLevel = 8;

    public void CurrySerialized(Dictionary<string, object> hash)
    {
        // Throws if the dictionary already holds an "apiMeta" key.
        hash.Add("apiMeta", Serialize());
    }

    public object UpgradeOnLoad(object data, System.Func<object, int, object> upgradeCallback)
    {
        Deserialize(data);
        // Applies one upgrade step per missing level, e.g. saved level 5 runs the callback for 5,
        // 6 and 7, then stops at 8.
        while (APILevel < 8)
        {
            data = upgradeCallback(data, APILevel);
            APILevel++;
        }
        return data;
    }

    private object Serialize()
    {
        var data = new Dictionary<string, object>();
        data.Add("apiLevel", APILevel);
        return data;
    }

    private void Deserialize(object data)
    {
        apiLevel = DeserializeAPILevel(data);
    }

    public static int DeserializeAPILevel(object data)
    {
        if (data is Dictionary<string, object> apiMetaHash)
        {
            if (apiMetaHash.ContainsKey("apiMeta"))
            {
                return (int)((Dictionary<string, object>)apiMetaHash["apiMeta"])["apiLevel"];
            }
        }

        // Data without an "apiMeta" entry counts as level 0, so it gets every upgrade step.
        return 0;
    }
}
