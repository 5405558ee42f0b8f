/// <summary>
/// Pairs an armed flag with a count of ticks, both as public fields.
/// </summary>
public struct TicksRemaining
{
	public bool armed;
	public int ticks;
}
