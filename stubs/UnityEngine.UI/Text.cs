// Stand-in for UnityEngine.UI's legacy Text (UI package): the string shown; drawing is inert.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
}
