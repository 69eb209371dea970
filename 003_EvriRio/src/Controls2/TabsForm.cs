/*
 * Lays out a header strip at the top, a footer strip pinned to the bottom and the tab control
 * filling the space between them. All three sit inside the form padding, with the base form's Gap
 * between them.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace EvriRio.Controls2
{
	public partial class TabsForm : QuarofenForm
	{
		private bool showHeader = true;
		private bool showFooter = true;

		public TabsForm ()
		{
			InitializeComponent ();
		}

		[Browsable(true)]
		public bool ShowHeader
		{
			// Returns the stored flag, because header.Visible reads false while the form itself is
			// not shown.
			get { return showHeader; }
			set
			{
				showHeader = value;
				header.Visible = value;
				PerformLayout ();
			}
		}

		[Browsable(true)]
		public bool ShowFooter
		{
			get { return showFooter; }
			set
			{
				showFooter = value;
				footer.Visible = value;
				PerformLayout ();
			}
		}

		protected override void OnLayout (LayoutEventArgs levent)
		{
			base.OnLayout (levent);
			var x = Padding.Left;
			var y = Padding.Top;
			var w = ClientSize.Width - Padding.Horizontal;
			var h = ClientSize.Height - Padding.Vertical;
			if (header != null && header.Visible)
			{
				header.Top = y;
				header.Left = x;
				header.Width = w;
				y += header.Height + Gap;
				h -= header.Height + Gap;
			}
			if (footer != null && footer.Visible)
			{
				// With ClientSize 792x466, padding 9,8,9,8, a 24-pixel header, the 47-pixel footer
				// and Gap 8, the tabs span 40 to 403 and the footer starts at 411.
				footer.Top = ClientSize.Height - Padding.Bottom - footer.Height;
				footer.Left = x;
				footer.Width = w;
				h -= footer.Height + Gap;
			}
			if (tabs != null)
			{
				tabs.Top = y;
				tabs.Height = h;
				tabs.Left = x;
				tabs.Width = w;
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}
	}
}
