/// <summary>
/// Five-interval minor pentatonic scale. MapInterval sends both seconds to the minor third, the
/// major third to the fourth and the augmented fourth to the fifth. Both sixths and the major
/// seventh go to the minor seventh.
/// </summary>
public class ScaleMinorPentatonic : ScaleConfig
{
	public ScaleMinorPentatonic()
	{
		Init(Scales.MinorPentatonic,new[]{ 
			Intervals.Uni1, 
			Intervals.Min3, Intervals.Per4, Intervals.Per5, 
			Intervals.Min7});
	}

	public override Intervals MapInterval(Intervals inputNote)
	{
		Intervals resultingInterval = inputNote;
		switch (inputNote)
		{
			case Intervals.Min2: 
			case Intervals.Maj2: 
				resultingInterval = Intervals.Min3; break;
			case Intervals.Maj3: resultingInterval = Intervals.Per4; break;
			case Intervals.Aug4: resultingInterval = Intervals.Per5; break;
			case Intervals.Min6: 
			case Intervals.Maj6: 
			case Intervals.Maj7:
				resultingInterval = Intervals.Min7; break;
		}

		return resultingInterval;
	}
}
