/// <summary>
/// The component that carries a module's parameter values to its plug-in (Pure Data patch or
/// mixer): set up for an instrument id and channel, torn down on unload, Dispatch sends every value
/// again. Serialize/Deserialize hold the values of a preset.
/// </summary>
public interface IModuleMapping : ISerializable
{
    void Setup(string instrumentID, int channel);
    void TearDown();
    void Dispatch();
}
