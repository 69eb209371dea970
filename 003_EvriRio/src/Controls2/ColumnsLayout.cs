/*
 * A WinForms panel that lays its child controls side by side as columns. Each added child gets a
 * ColumnInfo entry and loses it when removed, and every change to children or Gap re-runs layout.
 * OnLayout gives fixed columns their exact pixel width and shares the remaining inner width among
 * the other columns in proportion to their WidthPixels. It stretches every child to the inner
 * height, grows the panel if it is too small, and then asks the parent to lay out again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace EvriRio.Controls2
{
	[Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
	public class ColumnsLayout : Panel, IDebugLayout
	{
		private bool debugLayout;
		/// <summary>
		/// Pixels between neighbouring columns only; no gap is added before the first column or
		/// after the last.
		/// </summary>
		private int gap = Metrics.ColumnsLayoutHorizontalGap;
		/// <summary>
		/// One entry per child control; the order of this list, not of Controls, decides the
		/// left-to-right order in OnLayout.
		/// </summary>
		private List<ColumnInfo> columns = new List<ColumnInfo>();

		public ColumnsLayout()
		{
		}

		public int Gap
		{
			get { return gap; }
			set 
			{ 
				gap = value;

				// Re-run OnLayout so the new spacing takes effect at once.
				PerformLayout();
			}
		}

        public List<ColumnInfo> Columns
        {
            get { return columns; }
        }

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);

			// Parent.Controls index doesn't necessarily reflect the ord of the controls
			int idx = Controls.IndexOf(e.Control);
			// A new entry starts as a variable column with weight 100.
			ColumnInfo ci = new ColumnInfo();
			ci.Control = e.Control;
			Columns.Insert(idx, ci);

			PerformLayout();
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);

			// parent.Controls index doesn't necessarily reflect the ord of the controls
			ColumnInfo ci = Columns.Find(delegate(ColumnInfo c) { return c.Control == e.Control; });
			if (ci!=null)
				Columns.Remove(ci);

			PerformLayout();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			if (Columns.Count==0)
			{
				return;
			}

			int totalRowVariable=0;
			int totalFixed=0;
			int maxChildHeight=0;
			foreach (ColumnInfo ci in Columns)
			{
				if (ci.FixedWidth)
					totalFixed += ci.WidthPixels;
				else
					totalRowVariable += ci.WidthPixels;

				// The largest child minimum height plus vertical padding sets the minimum panel height.
				maxChildHeight = Math.Max(maxChildHeight, ci.Control.MinimumSize.Height + Padding.Vertical);
			}
			// Width left for variable columns. Example: Width 500, padding 10 on each side, Gap 5,
			// three columns with one fixed at 100: 500 - 20 - 10 - 100 = 370. This can go negative
			// when the panel is too narrow.
			int innerWidth = Width - Padding.Horizontal - Gap*(Columns.Count-1) - totalFixed;

			int left = Padding.Left;
			for (int i=0 ; i<Columns.Count ; ++i)
			{
				ColumnInfo ci = Columns[i];
                int columnWidth;
                if (ci.FixedWidth)
                    columnWidth = ci.WidthPixels;
                else
                    columnWidth = (int)Math.Round((totalRowVariable==0 ? 1 : (double)ci.WidthPixels/totalRowVariable)*innerWidth, 0, MidpointRounding.AwayFromZero);
				ci.Control.Top = Padding.Top;
				ci.Control.Left = left;
				ci.Control.Width = columnWidth;
				ci.Control.Height = Height - Padding.Vertical;

				left += columnWidth;
				if (i<Columns.Count-1)
					left += Gap;
			}
			// left now holds the total width the columns need, padding included.
			left += Padding.Right;

			// always keep the required minimum dimensions
			if (Width<left)
				Width = left;
			if (Height<maxChildHeight)
				Height = maxChildHeight;

			// The panel's size may have changed, so the parent re-arranges around it.
			if (Parent != null)
				Parent.PerformLayout();
		}

		public bool DebugLayout
		{
			get { return debugLayout; }
			set 
			{
				debugLayout = value;

				// A faint translucent black fill makes the panel's bounds visible while debugging.
				BackColor = debugLayout ? Color.FromArgb(20, 0, 0, 0) : Color.Transparent;
			}
		}

		/// <summary>
		/// Layout settings for one child: WidthPixels is an exact width when FixedWidth is set,
		/// otherwise a relative weight.
		/// </summary>
		public class ColumnInfo
		{
			Control control;
			int widthPixels = 100;
			bool fixedWidth;

			[Browsable(false)]
			public Control Control
			{
				get { return control; }
				set { control = value; }
			}
			public string ControlName
			{
				get 
				{
					if (control!=null)
						return control.Name;
					// Placeholder name shown when no control is attached.
					return "(none)";
				}
			}
			public int WidthPixels
			{
				get { return widthPixels; }
				set { widthPixels = value; }
			}
			public bool FixedWidth
			{
				get { return fixedWidth; }
				set { fixedWidth = value; }
			}
		}
	}
}
