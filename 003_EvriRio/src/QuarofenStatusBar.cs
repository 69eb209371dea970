/*
 * A StatusBar subclass whose constructor adds no behaviour of its own.
 */
using System.Windows.Forms;

namespace EvriRio
{
	class QuarofenStatusBar : StatusBar
	{
		public QuarofenStatusBar()
		{
		}

	}
}
