/// <summary>
/// A selectable background button specialised to TonePModel.Mode values.
/// </summary>
public class ModeTypeButtons : SelectableBgButton<TonePModel.Mode>
{
	
}
