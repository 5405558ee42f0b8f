/*
 * Holds a profile's display name and unique id and converts them to and from a dictionary keyed
 * "name" and "uid"; Deserialize needs both keys.
 */
using System.Collections.Generic;

public class UserMetaData : ISerializable
{
    public string username;
    public string uid;

    public object Serialize()
    {
        var data = new Dictionary<string, object>();
        data.Add("name", username);
        data.Add("uid", uid);
        return data;
    }
    public void Deserialize(object data)
    {
        var castedData = (Dictionary<string, object>)data;
        username = (string)castedData["name"];
        uid = (string)castedData["uid"];
    }
}
