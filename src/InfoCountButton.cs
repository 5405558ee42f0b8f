/// <summary>
/// Info panel button whose data is an int, shown as its number.
/// </summary>
public class InfoCountButton: InfoPanelButton<int>
{
    private void Awake()
    {
        base.Awake();
    }
}
