using System.ComponentModel;
using System.Windows.Forms;

namespace EvriRio.Controls2
{
	/// <summary>
	/// A standard master-detail UI, where a grid of data records is in the main
	/// part of the form and a tab control below that with each tab showing data
	/// for the currently-selected record.
	/// </summary>
	public partial class MasterDetailForm : QuarofenForm
	{
		public MasterDetailForm ()
		{
			InitializeComponent ();
		}

		[Browsable (true)]
		public bool ShowHeader
		{
			get { return header.Visible; }
			set
			{
				header.Visible = value;
				PerformLayout ();
			}
		}
		[Browsable (true)]
		public bool ShowTabs
		{
			get { return tabs.Visible; }
			set
			{
				tabs.Visible = value;
				PerformLayout ();
			}
		}
		[Browsable (true)]
		public bool ShowFooter
		{
			get { return footer.Visible; }
			set
			{
				footer.Visible = value;
				PerformLayout ();
			}
		}

		protected override void OnLayout (LayoutEventArgs levent)
		{
			base.OnLayout (levent);
			// Left, top and width use a fixed 8 pixel margin, while the footer position uses
			// Padding.Bottom.
			var x = 8;
			var y = 8;
			var w = ClientSize.Width - 16;
			var h = ClientSize.Height - 16;
			if (header != null && header.Visible)
			{
				header.Top = y;
				header.Left = x;
				header.Width = w;
				y += header.Height + Gap;
				h -= header.Height + Gap;
			}
			// The tabs keep their designed height and sit below the header, and the grid takes
			// whatever height remains under them.
			if (tabs != null && tabs.Visible)
			{
				tabs.Top = y;
				tabs.Left = x;
				tabs.Width = w;
				y += tabs.Height + Gap;
				h -= tabs.Height + Gap;
			}
			if (footer != null && footer.Visible)
			{
				footer.Top = ClientSize.Height - Padding.Bottom - footer.Height;
				footer.Left = x;
				footer.Width = w;
				h -= footer.Height + Gap;
			}
			// Example with a 24 high header, 110 high tabs, a 24 high footer and gap 8 in a 466
			// high client: the grid is at top 158 and 450-32-118-32 = 268 high.
			if (grid != null)
			{
				grid.Top = y;
				grid.Height = h;
				grid.Left = x;
				grid.Width = w;
			}
		}
	}
}
