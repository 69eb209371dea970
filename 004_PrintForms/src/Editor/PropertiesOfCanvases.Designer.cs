namespace PrintForms.Editor
{
    partial class PropertiesOfCanvases
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkLastPageOnly = new System.Windows.Forms.CheckBox();
            this.cmbReplication = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.printablePropertiesControl1 = new PrintForms.Editor.PropertiesOfPrintables();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Location = new System.Drawing.Point(7, 384);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(199, 7);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            // 
            // chkLastPageOnly
            // 
            this.chkLastPageOnly.AutoSize = true;
            this.chkLastPageOnly.Location = new System.Drawing.Point(6, 424);
            this.chkLastPageOnly.Name = "chkLastPageOnly";
            this.chkLastPageOnly.Size = new System.Drawing.Size(142, 17);
            this.chkLastPageOnly.TabIndex = 20;
            this.chkLastPageOnly.Text = "Τελευταία σελίδα μόνο";
            this.chkLastPageOnly.UseVisualStyleBackColor = true;
            this.chkLastPageOnly.CheckedChanged += new System.EventHandler(this.chkLastPageOnly_CheckedChanged);
            // 
            // cmbReplication
            // 
            this.cmbReplication.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbReplication.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbReplication.FormattingEnabled = true;
            this.cmbReplication.Location = new System.Drawing.Point(96, 397);
            this.cmbReplication.Name = "cmbReplication";
            this.cmbReplication.Size = new System.Drawing.Size(108, 21);
            this.cmbReplication.TabIndex = 19;
            this.cmbReplication.SelectedIndexChanged += new System.EventHandler(this.cmbReplication_SelectedIndexChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(3, 401);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(64, 13);
            this.label9.TabIndex = 0;
            this.label9.Text = "Επανάληψη";
            // 
            // printablePropertiesControl1
            // 
            this.printablePropertiesControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.printablePropertiesControl1.Location = new System.Drawing.Point(0, 0);
            this.printablePropertiesControl1.Name = "printablePropertiesControl1";
            this.printablePropertiesControl1.Size = new System.Drawing.Size(205, 387);
            this.printablePropertiesControl1.TabIndex = 21;
            // 
            // PropertiesOfCanvases
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.printablePropertiesControl1);
            this.Controls.Add(this.cmbReplication);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.chkLastPageOnly);
            this.Controls.Add(this.label9);
            this.Name = "PropertiesOfCanvases";
            this.Size = new System.Drawing.Size(208, 448);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkLastPageOnly;
        private System.Windows.Forms.ComboBox cmbReplication;
        private System.Windows.Forms.Label label9;
        private PropertiesOfPrintables printablePropertiesControl1;
    }
}
