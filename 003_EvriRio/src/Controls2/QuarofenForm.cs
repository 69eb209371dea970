using System;
using System.Windows.Forms;

namespace EvriRio.Controls2
{
	/**	QuarofenForm is the primary base form used by projects. It supports base functionality like debug
	 * layout and sensible gaps between main controls.
	 */

	public partial class QuarofenForm : Form
	{
		/// <summary>
		/// Flipping debug layout walks every nested control, so it is kept here and pushed down to
		/// them.
		/// </summary>
		private bool debugLayout; // only QuarofenForm decides on debug layout, and notifies children.
		private int gap = 8;

		public QuarofenForm ()
		{
			Padding = new Padding (8);
			InitializeComponent ();
		}

		public int Gap
		{
			get { return gap; }
			set
			{
				gap = value;
				PerformLayout ();
			}
		}

		protected override void OnResize (EventArgs e)
		{
			base.OnResize (e);
			// Layout runs again on every resize so the derived forms' OnLayout can refit their
			// areas.
			PerformLayout ();
		}

		public bool DebugLayout
		{
			get { return debugLayout; }
			set
			{
				// The early return skips the tree walk when the value doesn't change.
				if (value == debugLayout) return;
				debugLayout = value;
				notifyDebugLayout (this);
			}
		}

		/// <summary>
		/// Recursively passes the DebugLayout value to controls that support the feature.
		/// </summary>
		private void notifyDebugLayout(Control root)
		{
			foreach (Control child in root.Controls)
			{
				// IDebugLayout wins over RowColLayout. Recursion reaches controls at any depth.
				if (child is IDebugLayout) ((IDebugLayout) child).DebugLayout = DebugLayout;
				else if (child is RowColLayout) ((RowColLayout) child).DrawGuides = DebugLayout;
				notifyDebugLayout (child);
			}
		}

		protected override bool ProcessCmdKey (ref Message msg, Keys keyData)
		{
			// Ctrl+numpad * toggles debug layout. Returning true consumes the key so the focused
			// control never sees it.
			if (keyData == (Keys.Control | Keys.Multiply))
			{
				DebugLayout = !DebugLayout;
				return true;
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null)) components.Dispose ();
			base.Dispose (disposing);
		}
	}
}
