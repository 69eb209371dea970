/*
 * Stacks controls added with AddRow from top to bottom at the left padding edge. Fixed rows keep
 * their HeightPixels, and the remaining height is split among the other rows in proportion to
 * their HeightPixels. The panel only ever grows, to fit its rows and its widest control, and asks
 * its parent to lay out again afterwards.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design.Behavior;

namespace EvriRio.Controls2
{
	/// <summary>
	/// Stacks controls vertically, in rows.
	/// </summary>
	/// <remarks>
	/// The height of a row can be a percentage of the total height, or it can be fixed.
	/// If you add a control with a percentage height value, then fixed-height controls
	/// will act as gaps between the flexible-height controls.
	/// </remarks>
	[Designer ("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof (IDesigner))]
	public class RowsLayout : Panel, IDebugLayout
	{
		private int gap = Metrics.RowsLayoutVerticalGap;
		private bool debugLayout;

		/// <summary>
		/// HeightPixels is a pixel height for fixed rows and a relative weight for all other rows.
		/// </summary>
		struct RowInfo { public Control Control; public int HeightPixels; public bool FixedHeight; }
		List<RowInfo> rowInfos = new List<RowInfo> ();

		public RowsLayout ()
		{
			initAutoGrow ();
		}

		public void AddRow (Control control, int heightPixels, bool fixedHeight = false)
		{
			var rowInfo = new RowInfo ();
			rowInfo.Control = control;
			rowInfo.HeightPixels = heightPixels;
			rowInfo.FixedHeight = fixedHeight;
			rowInfos.Add (rowInfo);
			updateAutoGrow ();
			Controls.Add (control);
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

		private void initAutoGrow ()
		{
			// Starts empty, so updateAutoGrow and OnLayout set the size from the rows.
			Size = new Size (0, 0);
		}

		/// <summary>
		/// Sets up a sane minimum size.
		/// </summary>
		private void updateAutoGrow ()
		{
			int maxGrowWidth = 0;
			// Rows of 20, 30 and 40 with Gap 4 and no padding need at least 98 pixels.
			int maxGrowHeight = Padding.Vertical + Gap * (rowInfos.Count - 1);

			foreach (var rowInfo in rowInfos)
			{
				maxGrowWidth = Math.Max (maxGrowWidth, rowInfo.Control.Width + Padding.Horizontal);
				maxGrowHeight += rowInfo.HeightPixels;
			}
			if (Width < maxGrowWidth) Width = maxGrowWidth;
			if (Height < maxGrowHeight) Height = maxGrowHeight;
		}

		protected override void OnLayout (LayoutEventArgs levent)
		{
			base.OnLayout (levent);
			if (rowInfos.Count == 0) return;
			var proportionalRowsSizeSum = 0;
			var fixedRowsSizeSum = 0;
			var maxWidth = 0;
			foreach (var rowInfo in rowInfos)
			{
				if (rowInfo.FixedHeight) fixedRowsSizeSum += rowInfo.HeightPixels;
				else proportionalRowsSizeSum += rowInfo.HeightPixels;
				maxWidth = Math.Max (maxWidth, rowInfo.Control.Width + Padding.Horizontal);
			}
			// With Height 200, no padding, Gap 4, a fixed 20 row and weights 1 and 3, this leaves
			// 172 pixels, giving rows of 43 and 129 at y 24 and 71.
			var proportionalSpacePx = Height - Padding.Vertical - Gap * (rowInfos.Count - 1) - fixedRowsSizeSum;
			var y = Padding.Top;
			for (var i = 0; i < rowInfos.Count; ++i)
			{
				var rowInfo = rowInfos[i];
				int rowHeight;
				// Fixed rows keep their pixels. If the proportional weights sum to zero, each
				// proportional row takes the whole leftover space.
				if (rowInfo.FixedHeight) rowHeight = rowInfo.HeightPixels;
				else rowHeight = (int) Math.Round ((proportionalRowsSizeSum == 0 ? 1d : (double) rowInfo.HeightPixels / (double) proportionalRowsSizeSum) * proportionalSpacePx, 0, MidpointRounding.AwayFromZero);
				rowInfo.Control.Top = y;
				rowInfo.Control.Left = Padding.Left;
				rowInfo.Control.Height = rowHeight;
				y += rowHeight;
				if (i < rowInfos.Count - 1)
				{
					y += Gap;
				}
			}
			y += Padding.Bottom;
			// The panel grows but never shrinks; the parent relayout lets an enclosing layout
			// react to the new size.
			if (Height < y) Height = y;
			if (Width < maxWidth) Width = maxWidth;
			if (Parent != null) Parent.PerformLayout ();
		}

		public bool DebugLayout
		{
			get { return debugLayout; }
			set
			{
				debugLayout = value;
				BackColor = debugLayout ? Color.FromArgb (20, 0, 0, 0) : Color.Transparent;
			}
		}
	}
}
