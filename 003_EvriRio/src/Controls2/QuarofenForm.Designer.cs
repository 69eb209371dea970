namespace EvriRio.Controls2
{
	partial class QuarofenForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (QuarofenForm));
			this.SuspendLayout ();
			this.AutoScaleDimensions = new System.Drawing.SizeF (7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb (((int) (((byte) (183)))), ((int) (((byte) (214)))), ((int) (((byte) (232)))));
			this.ClientSize = new System.Drawing.Size (792, 466);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font ("Verdana", 8.25F);
			this.Icon = ((System.Drawing.Icon) (resources.GetObject ("$this.Icon")));
			this.Name = "QuarofenForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout (false);

		}
	}
}
