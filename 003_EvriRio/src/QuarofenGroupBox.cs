using System.Windows.Forms;

namespace EvriRio
{
	/// <summary>
	/// GroupBox subclass with no added behaviour.
	/// </summary>
	public class QuarofenGroupBox : GroupBox
	{
		public QuarofenGroupBox()
		{
		}
	}
}
