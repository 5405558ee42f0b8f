/// <summary>
/// The game's own serialization contract (not System.Runtime.Serialization's): Serialize gives plain data
/// (dictionaries, lists, strings, numbers) for the JSON writer, Deserialize reads the same shape back.
/// </summary>
public interface ISerializable
{
    object Serialize();
    void Deserialize(object data);
}
