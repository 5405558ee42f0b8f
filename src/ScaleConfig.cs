/// <summary>
/// Defines the scale base class, which stores a scale id and its interval pattern, with Init
/// setting steps to the pattern length. Also defines ScaleAtonal, which lists all twelve intervals
/// and returns any interval unchanged.
/// </summary>
public class ScaleAtonal : ScaleConfig
{
	public ScaleAtonal()
	{ 
		Init(Scales.Atonal, new []{Intervals.Uni1, Intervals.Min2, Intervals.Maj2, Intervals.Min3, Intervals.Maj3, Intervals.Per4, Intervals.Aug4, Intervals.Per5, Intervals.Min6, Intervals.Maj6, Intervals.Min7, Intervals.Maj7});
	}
	
	public override Intervals MapInterval(Intervals inputInterval)
	{
		return inputInterval;
	}
}

public abstract class ScaleConfig
{
	public Scales scale;
	
	public Intervals[] pattern;

	public int steps;
    
	public abstract Intervals MapInterval(Intervals inputInterval);

	protected void Init(Scales scale, Intervals[] pattern)
	{
		this.scale = scale;
		this.pattern = pattern;

		steps = pattern.Length;
	}
}
