namespace EvriRio.Controls2
{
	partial class MasterDetailForm
	{
		private System.ComponentModel.IContainer components = null;
		protected System.Windows.Forms.TabControl tabs;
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

		private void InitializeComponent()
		{
			this.tabs = new System.Windows.Forms.TabControl();
			this.grid = new EvriRio.QuarofenGrid();
			this.header = new EvriRio.Controls2.RowColLayout();
			this.footer = new EvriRio.Controls2.RowColLayout();
			this.SuspendLayout();
			// 
			// tabs
			// 
			this.tabs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tabs.Location = new System.Drawing.Point(9, 37);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(774, 110);
			this.tabs.TabIndex = 1;
			// 
			// grid
			// 
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.grid.CurrentColNo = 0;
			this.grid.CurrentRowNo = 0;
			this.grid.Font = new System.Drawing.Font("Verdana", 8.25F);
			this.grid.FrozenColumns = 0;
			this.grid.Location = new System.Drawing.Point(9, 157);
			this.grid.Name = "grid";
			this.grid.QuickFindMode = false;
			this.grid.ReadOnly = false;
			this.grid.ReadWrite = true;
			this.grid.ShowRowNumbers = false;
			this.grid.Size = new System.Drawing.Size(774, 236);
			this.grid.TabIndex = 2;
			this.grid.Text = "quarofenGrid1";
			this.grid.TopVisibleRow = 0;
			this.grid.ViewportLeftOffset = 0;
			// 
			// header
			// 
			this.header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.header.Location = new System.Drawing.Point(8, 7);
			this.header.Name = "header";
			this.header.StretchHorizontally = true;
			this.header.StretchVertically = false;
			this.header.TabIndex = 4;
			// 
			// footer
			// 
			this.footer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.footer.Location = new System.Drawing.Point(9, 406);
			this.footer.Name = "footer";
			this.footer.StretchHorizontally = true;
			this.footer.StretchVertically = false;
			this.footer.TabIndex = 5;
			// 
			// MasterDetailForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 466);
			this.Controls.Add(this.footer);
			this.Controls.Add(this.header);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.tabs);
			this.Name = "MasterDetailForm";
			this.Padding = new System.Windows.Forms.Padding(9, 8, 9, 8);
			this.ResumeLayout(false);

		}
	}
}
