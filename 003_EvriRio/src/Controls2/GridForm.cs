/*
 * Places an optional header strip at the top and an optional footer strip at the bottom, and
 * stretches the grid over the space between them. All three sit inside the form padding, with the
 * base form's Gap between them. ShowHeader and ShowFooter rerun layout, so the grid takes up any
 * space they free.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace EvriRio.Controls2
{
	/// <summary>
	/// A form that primarily displays a grid (QuarofenGrid).
	/// </summary>
	/// <remarks>
	/// The form can contain header and footer controls.
	/// </remarks>
	public partial class GridForm : QuarofenForm
	{
		public GridForm ()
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
			// Layout can already run from the base constructor, before InitializeComponent has
			// created these controls.
			if (header == null || footer == null || grid == null)
				return;
			var x = Padding.Left;
			var y = Padding.Top;
			var w = ClientSize.Width - Padding.Horizontal;
			var h = ClientSize.Height - Padding.Vertical;
			if (header.Visible)
			{
				header.Top = y;
				header.Left = x;
				header.Width = w;
				y += header.Height + Gap;
				h -= header.Height + Gap;
			}
			if (footer.Visible)
			{
				// With ClientSize 792x466, padding 9,8,9,8, 24-pixel strips and Gap 8, the header
				// sits at 8, the footer at 434 and the grid spans 40 to 426.
				footer.Top = ClientSize.Height - Padding.Bottom - footer.Height;
				footer.Left = x;
				footer.Width = w;
				h -= footer.Height + Gap;
			}
			grid.Top = y;
			grid.Height = h;
			grid.Left = x;
			grid.Width = w;
		}
	}
}
