/// <summary>
/// Something the audio thread plays at a given tick (a note on or off); the event lists and
/// buffers order and drain these by Tick, then call Dispatch.
/// </summary>
public interface IAudioEvent
{
    int Tick { get; }
    void Dispatch();
}
