namespace Retail.Ui
{
    partial class SalesGridPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grid = new EvriRio.QuarofenGrid();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowAppend = false;
            this.grid.AllowDelete = false;
            this.grid.AllowEdit = false;
            this.grid.AllowMoveRow = false;
            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grid.AttributeName = "Lines";
            this.grid.CurrentColNo = 0;
            this.grid.CurrentRowNo = 0;
            this.grid.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grid.FrozenColumns = 0;
            this.grid.FullRowNavigation = true;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.ReadWrite = false;
            this.grid.ShowRowNumbers = true;
            this.grid.Size = new System.Drawing.Size(486, 221);
            this.grid.TabIndex = 0;
            this.grid.Text = "quarofenGrid1";
            this.grid.TopVisibleRow = 0;
            this.grid.ViewportLeftOffset = 0;
            // 
            // SalesGridPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SalesGridPanel";
            this.Size = new System.Drawing.Size(485, 224);
            this.ResumeLayout(false);

        }

        #endregion

        public EvriRio.QuarofenGrid grid;
    }
}
