namespace EvriRio.Controls2
{
	partial class TabsForm
	{
		private System.ComponentModel.IContainer components = null;
		protected System.Windows.Forms.TabControl tabs;
		protected RowColLayout header;
		protected RowColLayout footer;

		private void InitializeComponent ()
		{
			this.tabs = new System.Windows.Forms.TabControl ();
			this.header = new RowColLayout ();
			this.footer = new RowColLayout ();
			this.SuspendLayout ();
			// 
			// tabs
			// 
			this.tabs.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tabs.Location = new System.Drawing.Point (9, 42);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size (773, 357);
			this.tabs.TabIndex = 1;
			// 
			// header
			// 
			this.header.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.header.Location = new System.Drawing.Point (12, 10);
			this.header.Name = "header";
			this.header.Size = new System.Drawing.Size (768, 24);
			this.header.StretchHorizontally = true;
			this.header.StretchVertically = false;
			this.header.TabIndex = 2;
			// 
			// footer
			// 
			this.footer.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.footer.Location = new System.Drawing.Point (11, 409);
			this.footer.Name = "footer";
			this.footer.Size = new System.Drawing.Size (769, 47);
			this.footer.StretchHorizontally = true;
			this.footer.StretchVertically = false;
			this.footer.TabIndex = 3;
			// 
			// TabsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF (7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size (792, 466);
			this.Controls.Add (this.footer);
			this.Controls.Add (this.header);
			this.Controls.Add (this.tabs);
			this.Name = "TabsForm";
			this.Padding = new System.Windows.Forms.Padding (9, 8, 9, 8);
			this.ResumeLayout (false);

		}
	}
}
