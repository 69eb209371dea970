/*
 * Keeps child controls placed as the container resizes. On load it records each child's bounds. On
 * each later layout it either scales those bounds by the ratio of current to initial size or, on
 * an axis that does not stretch, moves or widens each child by its Anchor flags. OnResize
 * recomputes the ratios and cell size before asking for layout, and children added or removed
 * after load are tracked the same way. In the designer, child moves and resizes re-record the
 * baseline, optionally snapped to a row/column grid that can be drawn as guides.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace EvriRio.Controls2
{
	/// <summary>
	/// The parent-control designer lets the forms designer drop child controls into this container.
	/// </summary>
	[Designer (typeof (RowColLayoutDesigner))]
	public class RowColLayout : UserControl
	{
		/// <summary>
		/// Base cell size in pixels at scale 1; colWidth and rowHeight are these times the current
		/// multipliers.
		/// </summary>
		private const int initialColWidth = 12;
		private const int initialRowHeight = 23;
		/// <summary>
		/// The gaps are cut from sizes by GetSize and SnapTo so that neighbouring controls don't
		/// touch.
		/// </summary>
		private const int initialColumnGap = 1;
		private const int initialRowGap = 3;

		// scale scale
		private int initialWidth;
		private int initialHeight;
		private float colWidth = initialColWidth; // cols and rows default size
		private float rowHeight = initialRowHeight;
		private float rowGap = initialRowGap; // gaps between cols and rows
		private float colGap = initialColumnGap;
		/// <summary>
		/// Current size divided by size at load; it stays 1 on an axis that does not stretch.
		/// </summary>
		private float multiplierX;
		private float multiplierY;

		// layout
		private bool stretchHorizontally = true;
		private bool stretchVertically;

		// guides
		private bool drawGuides;
		private bool snapToGuides;

		// fields
		protected bool loaded;
		/// <summary>
		/// One entry per tracked child, kept in the same order as Controls.
		/// </summary>
		private List<Coordinates> coordinatesList = new List<Coordinates> ();
		/// <summary>
		/// Set while OnLayout moves children, so the nested layout passes and design-time
		/// Move/Resize handlers this triggers are ignored.
		/// </summary>
		private bool layingOutChildren;

		public RowColLayout ()
		{
			SetStyle (ControlStyles.ContainerControl, true);
		}

		public bool StretchHorizontally
		{
			get { return stretchHorizontally; }
			set { stretchHorizontally = value; }
		}

		public bool StretchVertically
		{
			get { return stretchVertically; }
			set { stretchVertically = value; }
		}

		[DesignOnly (true)]
		public bool DrawGuides
		{
			get { return drawGuides; }
			set { drawGuides = value; Invalidate (); }
		}

		[DesignOnly (true)]
		public bool SnapToGuides
		{
			get { return snapToGuides; }
			set
			{
				snapToGuides = value;
				if (snapToGuides && loaded)
				{
					foreach (var c in coordinatesList)
					{
						// Turning snapping on after load snaps every existing child at once.
						c.SnapTo (colWidth, rowHeight, colGap, rowGap);
					}
				}
			}
		}

		/// <summary>
		/// Cell origins ignore gaps: row 2, col 3 at the base 12x23 cell gives (36, 46).
		/// </summary>
		public Point GetLocation (int row, int col)
		{
			return new Point ((int) Math.Round (col * colWidth), (int) Math.Round (row * rowHeight));
		}

		public Size GetSize (int widthCols, int heightRows)
		{
			// Gaps are cut from the far edges, truncated to whole pixels: 5 cols by 1 row at base
			// size is 59x20, so the next cell starts clear of it.
			return new Size ((int) Math.Round (widthCols * colWidth) - (int) colGap, (int) Math.Round (heightRows * rowHeight) - (int) rowGap);
		}

		public Rectangle GetBounds (int row, int col, int widthCols, int heightRows)
		{
			return new Rectangle (GetLocation (row, col), GetSize (widthCols, heightRows));
		}

		protected override void OnLoad (EventArgs e)
		{
			base.OnLoad (e);
			initialWidth = Width;
			initialHeight = Height;
			// Multipliers of 1 make the Unscale in addControl keep the load-time bounds unchanged.
			multiplierX = 1;
			multiplierY = 1;
			coordinatesList.Clear ();
			foreach (Control control in Controls)
			{
				addControl (control);
			}
			// Set on the field directly, without Invalidate; guides start on only in the designer.
			drawGuides = (Site != null && Site.DesignMode);
			loaded = true;
		}

		protected override void OnLayout (LayoutEventArgs levent)
		{
			base.OnLayout (levent);
			// Nothing is tracked before OnLoad, and re-entry caused by the children's own bound
			// changes is skipped.
			if (!loaded || layingOutChildren) return;
			try
			{
				layingOutChildren = true;
				SuspendLayout ();
				foreach (var coordinates in coordinatesList)
				{
					if (stretchHorizontally) coordinates.StretchHorizontal (multiplierX);
					else coordinates.AnchorHorizontal (initialWidth, Width);
					if (stretchVertically) coordinates.StretchVertical (multiplierY);
					else coordinates.AnchorVertical (initialHeight, Height);
				}
			}
			finally
			{
				layingOutChildren = false;
				ResumeLayout ();
			}
		}

		protected override void OnPaint (PaintEventArgs e)
		{
			base.OnPaint (e);
			if (!DrawGuides) return;
			using (var penGrid = new Pen (Color.FromArgb (32, 0, 0, 0), 1))
			{
				penGrid.DashStyle = DashStyle.Dash;
				for (double i = 0; i <= Width; i += colWidth)
				{
					e.Graphics.DrawLine (penGrid, (float) i, 0, (float) i, Height);
				}
				for (double row = 0; row <= Height; row += rowHeight)
				{
					e.Graphics.DrawLine (penGrid, 0, (float) row, Width, (float) row);
				}
			}
			using (var penThirds = new Pen (Color.FromArgb (96, 0, 0, 0), 1))
			{
				penThirds.DashStyle = DashStyle.Dash;
				// Darker lines mark quarters and thirds of the width using integer division: at
				// width 775 they fall at 193, 386, 579, 258 and 516.
				var q = Width / 4;
				var t = Width / 3;
				e.Graphics.DrawLine (penThirds, q, 0, q, Height);
				e.Graphics.DrawLine (penThirds, q * 2, 0, q * 2, Height);
				e.Graphics.DrawLine (penThirds, q * 3, 0, q * 3, Height);
				e.Graphics.DrawLine (penThirds, t, 0, t, Height);
				e.Graphics.DrawLine (penThirds, t * 2, 0, t * 2, Height);
			}
		}

		protected override void OnResize (EventArgs eventargs)
		{
			base.OnResize (eventargs);
			if (!loaded) return;
			// The multipliers must be current before PerformLayout applies them to the children.
			recalculateScale ();
			if (DrawGuides) Invalidate ();
			PerformLayout ();
		}

		protected override void OnControlAdded (ControlEventArgs e)
		{
			base.OnControlAdded (e);
			if (!loaded) return;
			addControl (e.Control);
		}

		protected override void OnControlRemoved (ControlEventArgs e)
		{
			base.OnControlRemoved (e);
			if (!loaded) return;
			removeControl (e.Control);
		}

		private void recalculateScale ()
		{
			// In the designer the current size becomes the new baseline, so resizing there never
			// scales children.
			if (Site != null && Site.DesignMode)
			{
				initialWidth = Width;
				initialHeight = Height;
				multiplierX = 1;
				multiplierY = 1;
				return;
			}

			if (!loaded) return;
			multiplierX = 1;
			multiplierY = 1;
			// A zero initial size leaves the multiplier at 1 instead of dividing by zero. Loaded
			// at width 775 and now 1000, multiplierX is about 1.29 and colWidth about 15.5.
			if (stretchHorizontally && initialWidth != 0)
			{
				multiplierX = (float) Width / initialWidth;
			}
			if (stretchVertically && initialHeight != 0)
			{
				multiplierY = (float) Height / initialHeight;
			}

			// calculate a new cell size
			colWidth = initialColWidth * multiplierX;
			rowHeight = initialRowHeight * multiplierY;
		}

		private void addControl (Control control)
		{
			var coordinates = new Coordinates (control);
			// Dividing by the current multipliers stores bounds in load-time terms: a control
			// added at Left 200 while multiplierX is 2 stores 100, which StretchHorizontal maps
			// back to 200.
			coordinates.Unscale (multiplierX, multiplierY);
			var i = Controls.IndexOf (control);
			// Inserting at the control's index in Controls keeps this list in step with the
			// children.
			coordinatesList.Insert (i, coordinates);

			// special handling for design-time
			if (Site != null && Site.DesignMode)
			{
				// Only in the designer do user drags update the baseline; removeControl detaches
				// these handlers again.
				control.Move += childMovedDesignTime;
				control.Resize += childResizedDesignTime;
			}
		}

		private void removeControl (Control control)
		{
			var coordinates = coordinatesList.Find (i => i.Control == control);
			coordinatesList.Remove (coordinates);

			// special handling for design-time
			if (Site != null && Site.DesignMode)
			{
				control.Move -= childMovedDesignTime;
				control.Resize -= childResizedDesignTime;
			}
		}

		private void childMovedDesignTime (object sender, EventArgs e)
		{
			// Moves made by OnLayout itself must not overwrite the baseline. In the designer the
			// multipliers stay 1, so raw bounds need no unscaling.
			if (layingOutChildren) return;
			var control = (Control) sender;
			var coordinates = coordinatesList.Find (i => i.Control == control);
			if (snapToGuides) coordinates.SnapTo (colWidth, rowHeight, colGap, rowGap);
			coordinates.Refresh ();
		}

		private void childResizedDesignTime (object sender, EventArgs e)
		{
			if (layingOutChildren) return;
			var control = (Control) sender;
			var coordinates = coordinatesList.Find (i => i.Control == control);
			if (snapToGuides) coordinates.SnapTo (colWidth, rowHeight, colGap, rowGap);
			coordinates.Refresh ();
		}

		/// <summary>
		/// A child together with its baseline bounds in unscaled, load-time coordinates.
		/// </summary>
		private class Coordinates
		{
			private Control control;
			private int originalTop, originalLeft, originalWidth, originalHeight;

			public Coordinates (Control control)
			{
				this.control = control;
				Refresh ();
			}

			[Browsable (false)]
			public Control Control
			{
				get { return control; }
				set { control = value; }
			}

			public string ControlName
			{
				get
				{
					if (control != null) return control.Name;
					return "(none)";
				}
			}

			public int OriginalTop { get { return originalTop; } }
			public int OriginalLeft { get { return originalLeft; } }
			public int OriginalWidth { get { return originalWidth; } }
			public int OriginalHeight { get { return originalHeight; } }
			public Point OriginalLocation { get { return new Point (OriginalLeft, OriginalTop); } }
			public Size OriginalSize { get { return new Size (OriginalWidth, OriginalHeight); } }
			public Rectangle OriginalBounds { get { return new Rectangle (OriginalLocation, OriginalSize); } }

			public void Refresh ()
			{
				originalTop = control.Top;
				originalLeft = control.Left;
				originalWidth = control.Width;
				originalHeight = control.Height;
			}

			public void Unscale (float multiplierX, float multiplierY)
			{
				if (multiplierX != 0)
				{
					originalLeft = (int) Math.Round (originalLeft / multiplierX);
					originalWidth = (int) Math.Round (originalWidth / multiplierX);
				}
				if (multiplierY != 0)
				{
					originalTop = (int) Math.Round (originalTop / multiplierY);
					originalHeight = (int) Math.Round (originalHeight / multiplierY);
				}
			}

			public void StretchHorizontal (float multiplier)
			{
				// OriginalLeft 100 and OriginalWidth 50 at multiplier 1.5 give Left 150 and Width
				// 75.
				control.Left = (int) Math.Round (OriginalLeft * multiplier);
				control.Width = (int) Math.Round (OriginalWidth * multiplier);
			}

			public void StretchVertical (float multiplier)
			{
				control.Top = (int) Math.Round (OriginalTop * multiplier);
				control.Height = (int) Math.Round (OriginalHeight * multiplier);
			}

			public void AnchorHorizontal (int initialWidth, int currentWidth)
			{
				var left = (control.Anchor & AnchorStyles.Left) != 0;
				var right = (control.Anchor & AnchorStyles.Right) != 0;
				if (left && !right) return; // nothing to do, the size is fixed
				if (!left && right)
				{
					// Keeps the distance from the left edge to the right border: loaded at width
					// 775 with Left 700, a width of 1000 gives Left 925.
					var pxFromRight = initialWidth - originalLeft;
					control.Left = currentWidth - pxFromRight;
				}
				else if (left && right)
				{
					// Grows the width by as much as the container grew: initial 775 and width 700,
					// now 1000, gives width 925. With neither flag set nothing changes.
					var pxFromRight = initialWidth - originalWidth;
					control.Width = currentWidth - pxFromRight;
				}
			}

			public void AnchorVertical (int initialHeight, int currentHeight)
			{
				var top = (control.Anchor & AnchorStyles.Top) != 0;
				var bottom = (control.Anchor & AnchorStyles.Bottom) != 0;
				if (top && !bottom) return; // nothing to do, the size is fixed
				// The same rules apply vertically: Bottom alone moves the control, and Top with
				// Bottom resizes it.
				if (!top && bottom)
				{
					var pxFromBottom = initialHeight - originalTop;
					control.Top = currentHeight - pxFromBottom;
				}
				else if (top && bottom)
				{
					var pxFromBottom = initialHeight - originalHeight;
					control.Height = currentHeight - pxFromBottom;
				}
			}

			public void SnapTo (float colWidth, float rowHeight, float colGap, float rowGap)
			{
				// Position snaps to the nearest cell edge, and size to whole cells minus the gap:
				// Left 17 with 12-pixel cells becomes 12, and Width 50 becomes 48 - 1 = 47.
				control.Top = snapValue (control.Top, rowHeight);
				control.Left = snapValue (control.Left, colWidth);
				control.Width = snapValue (control.Width, colWidth) - (int) colGap;
				control.Height = snapValue (control.Height, rowHeight) - (int) rowGap;
			}

			private int snapValue (int value, float granularity)
			{
				// Rounds to a whole number of cells and then back to pixels: 30 with granularity
				// 23 is 1 cell, so 23.
				return (int) Math.Round ((int) Math.Round (value / granularity) * granularity);
			}
		}
	}

	/// <summary>
	/// Adds nothing to ParentControlDesigner; it is the type named by RowColLayout's Designer
	/// attribute.
	/// </summary>
	public class RowColLayoutDesigner : ParentControlDesigner
	{
	}
}
