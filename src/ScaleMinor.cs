/// <summary>
/// Minor scale of seven intervals. MapInterval lifts the minor second to major and the augmented
/// fourth to the fifth, and lowers major thirds, sixths and sevenths to minor. In-scale intervals
/// are left unchanged.
/// </summary>
public class ScaleMinor : ScaleConfig
{
    public ScaleMinor()
    {
        Init(Scales.Minor, new[] {Intervals.Uni1, Intervals.Maj2, Intervals.Min3, Intervals.Per4, Intervals.Per5,Intervals.Min6,Intervals.Min7});
    }

    public override Intervals MapInterval(Intervals inputNote)
    {
        Intervals resultingInterval = inputNote;
        switch (inputNote)
        {
            case Intervals.Min2: resultingInterval = Intervals.Maj2; break;
            case Intervals.Maj3: resultingInterval = Intervals.Min3; break;
            case Intervals.Aug4: resultingInterval = Intervals.Per5; break;
            case Intervals.Maj6: resultingInterval = Intervals.Min6; break;
            case Intervals.Maj7: resultingInterval = Intervals.Min7; break;
        }

        return resultingInterval;
    }
}
