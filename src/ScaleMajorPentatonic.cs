/// <summary>
/// Five-interval major pentatonic scale. MapInterval moves the minor second to the major second,
/// the minor third and fourth to the major third, the augmented fourth to the fifth, and the minor
/// sixth and both sevenths to the major sixth.
/// </summary>
public class ScaleMajorPentatonic : ScaleConfig
{
	public ScaleMajorPentatonic()
	{
		Init(Scales.MajorPentatonic,new[]{ 
			Intervals.Uni1, Intervals.Maj2, Intervals.Maj3, Intervals.Per5, Intervals.Maj6});
	}

	public override Intervals MapInterval(Intervals inputInterval)
	{
		Intervals resultingInterval = inputInterval;
		switch (inputInterval)
		{
			case Intervals.Min2: resultingInterval = Intervals.Maj2; break;
			case Intervals.Min3: 
			case Intervals.Per4: 
				resultingInterval = Intervals.Maj3; break;
			case Intervals.Aug4: resultingInterval = Intervals.Per5; break;
			case Intervals.Min6:
			case Intervals.Min7:
			case Intervals.Maj7:
				resultingInterval = Intervals.Maj6; break;
		}

		return resultingInterval;
	}
}
