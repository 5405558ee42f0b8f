/// <summary>
/// Major scale of seven intervals. MapInterval raises minor seconds, thirds, sixths and sevenths to
/// major and lowers the augmented fourth to the fourth. Intervals already in the pattern pass
/// through.
/// </summary>
public class ScaleMajor : ScaleConfig
{
    public ScaleMajor()
    {
        Init(Scales.Major, new[] {
            Intervals.Uni1,Intervals.Maj2,Intervals.Maj3,Intervals.Per4,
            Intervals.Per5,Intervals.Maj6,Intervals.Maj7});
	}

    public override Intervals MapInterval(Intervals inputInterval)
    {
        Intervals resultingInterval = inputInterval;
        switch (inputInterval)
        {
            case Intervals.Min2: resultingInterval = Intervals.Maj2; break;
            case Intervals.Min3: resultingInterval = Intervals.Maj3; break;
            case Intervals.Aug4: resultingInterval = Intervals.Per4; break;
            case Intervals.Min6: resultingInterval = Intervals.Maj6; break;
            case Intervals.Min7: resultingInterval = Intervals.Maj7; break;
        }

        return resultingInterval;
    }
}
