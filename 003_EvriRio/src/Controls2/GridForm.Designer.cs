using System.ComponentModel;
using System.Windows.Forms;

namespace EvriRio.Controls2
{
	partial class GridForm
	{
		private System.ComponentModel.IContainer components = null;
		protected QuarofenGrid grid;
		protected RowColLayout header;
		protected RowColLayout footer;
		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent ()
		{
			QuarofenGridColumn grid_columns0 = new QuarofenGridColumn ();
			QuarofenGridColumn grid_columns1 = new QuarofenGridColumn ();
			this.grid = new QuarofenGrid ();
			this.header = new RowColLayout ();
			this.footer = new RowColLayout ();
			this.SuspendLayout ();
			// 
			// grid
			// 
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			grid_columns0.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
			grid_columns0.AttributeName = "zxcvzxcvzxcv";
			grid_columns0.Caption = "asdf";
			grid_columns0.DecimalDigits = -1;
			grid_columns0.Name = "noe1";
			grid_columns0.Visible = true;
			grid_columns0.Width = 10;
			grid_columns1.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
			grid_columns1.AttributeName = "desc";
			grid_columns1.Caption = "Περιγραφή";
			grid_columns1.DecimalDigits = -1;
			grid_columns1.Name = "noe2";
			grid_columns1.Visible = true;
			grid_columns1.Width = 30;
			new QuarofenGridColumnCollection ().Add (grid_columns0);
			new QuarofenGridColumnCollection ().Add (grid_columns1);
			this.grid.CurrentColNo = 0;
			this.grid.CurrentRowNo = 0;
			this.grid.Font = new System.Drawing.Font ("Verdana", 8.25F);
			this.grid.FrozenColumns = 0;
			this.grid.Location = new System.Drawing.Point (9, 44);
			this.grid.Name = "grid";
			this.grid.QuickFindMode = false;
			this.grid.ReadOnly = false;
			this.grid.ReadWrite = true;
			this.grid.ShowRowNumbers = false;
			this.grid.Size = new System.Drawing.Size (773, 381);
			this.grid.TabIndex = 1;
			this.grid.Text = "mariaPentagiotissa";
			this.grid.TopVisibleRow = 0;
			this.grid.ViewportLeftOffset = 0;
			// 
			// header
			// 
			this.header.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.header.Location = new System.Drawing.Point (8, 9);
			this.header.Name = "header";
			this.header.Size = new System.Drawing.Size (775, 24);
			this.header.StretchHorizontally = true;
			this.header.StretchVertically = false;
			this.header.TabIndex = 2;
			// 
			// footer
			// 
			this.footer.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.footer.Location = new System.Drawing.Point (8, 434);
			this.footer.Name = "footer";
			this.footer.Size = new System.Drawing.Size (774, 24);
			this.footer.StretchHorizontally = true;
			this.footer.StretchVertically = false;
			this.footer.TabIndex = 3;
			// 
			// GridForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF (7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size (792, 466);
			this.Controls.Add (this.footer);
			this.Controls.Add (this.header);
			this.Controls.Add (this.grid);
			this.Name = "GridForm";
			this.Padding = new System.Windows.Forms.Padding (9, 8, 9, 8);
			this.ResumeLayout (false);

		}
	}
}
