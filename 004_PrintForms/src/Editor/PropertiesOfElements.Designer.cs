namespace PrintForms.Editor
{
    partial class PropertiesOfElements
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
            this.chkAutoHeight = new System.Windows.Forms.CheckBox();
            this.chkTextWrap = new System.Windows.Forms.CheckBox();
            this.chkSkipIfZero = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.numDecimals = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.cmbAlignment = new System.Windows.Forms.ComboBox();
            this.chkLastPageOnly = new System.Windows.Forms.CheckBox();
            this.chkBarCode = new System.Windows.Forms.CheckBox();
            this.chkBarCodeDeadZone = new System.Windows.Forms.CheckBox();
            this.chkBarCodeCode = new System.Windows.Forms.CheckBox();
            this.printablePropertiesControl1 = new PrintForms.Editor.PropertiesOfPrintables();
            ((System.ComponentModel.ISupportInitialize)(this.numDecimals)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Location = new System.Drawing.Point(6, 383);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(197, 7);
            this.groupBox2.TabIndex = 41;
            this.groupBox2.TabStop = false;
            // 
            // chkAutoHeight
            // 
            this.chkAutoHeight.AutoSize = true;
            this.chkAutoHeight.Location = new System.Drawing.Point(34, 495);
            this.chkAutoHeight.Name = "chkAutoHeight";
            this.chkAutoHeight.Size = new System.Drawing.Size(105, 17);
            this.chkAutoHeight.TabIndex = 23;
            this.chkAutoHeight.Text = "Αυτόματο ύψος";
            this.chkAutoHeight.UseVisualStyleBackColor = true;
            this.chkAutoHeight.CheckedChanged += new System.EventHandler(this.chkAutoHeight_CheckedChanged);
            // 
            // chkTextWrap
            // 
            this.chkTextWrap.AutoSize = true;
            this.chkTextWrap.Location = new System.Drawing.Point(7, 472);
            this.chkTextWrap.Name = "chkTextWrap";
            this.chkTextWrap.Size = new System.Drawing.Size(134, 17);
            this.chkTextWrap.TabIndex = 22;
            this.chkTextWrap.Text = "Αναδίπλωση κειμένου";
            this.chkTextWrap.UseVisualStyleBackColor = true;
            this.chkTextWrap.CheckedChanged += new System.EventHandler(this.chkTextWrap_CheckedChanged);
            // 
            // chkSkipIfZero
            // 
            this.chkSkipIfZero.AutoSize = true;
            this.chkSkipIfZero.Location = new System.Drawing.Point(7, 449);
            this.chkSkipIfZero.Name = "chkSkipIfZero";
            this.chkSkipIfZero.Size = new System.Drawing.Size(120, 17);
            this.chkSkipIfZero.TabIndex = 21;
            this.chkSkipIfZero.Text = "Μηδέν = απόκρυψη";
            this.chkSkipIfZero.UseVisualStyleBackColor = true;
            this.chkSkipIfZero.CheckedChanged += new System.EventHandler(this.chkSkipIfZero_CheckedChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(3, 426);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(53, 13);
            this.label9.TabIndex = 11;
            this.label9.Text = "Δεκαδικά";
            // 
            // numDecimals
            // 
            this.numDecimals.Location = new System.Drawing.Point(97, 423);
            this.numDecimals.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numDecimals.Name = "numDecimals";
            this.numDecimals.Size = new System.Drawing.Size(49, 20);
            this.numDecimals.TabIndex = 20;
            this.numDecimals.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numDecimals.ValueChanged += new System.EventHandler(this.numDecimals_ValueChanged);
            this.numDecimals.Validated += new System.EventHandler(this.numDecimals_Validated);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(3, 398);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(51, 13);
            this.label10.TabIndex = 11;
            this.label10.Text = "Στοίχιση";
            // 
            // cmbAlignment
            // 
            this.cmbAlignment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbAlignment.DropDownHeight = 200;
            this.cmbAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAlignment.FormattingEnabled = true;
            this.cmbAlignment.IntegralHeight = false;
            this.cmbAlignment.Location = new System.Drawing.Point(97, 396);
            this.cmbAlignment.MaxDropDownItems = 20;
            this.cmbAlignment.Name = "cmbAlignment";
            this.cmbAlignment.Size = new System.Drawing.Size(103, 21);
            this.cmbAlignment.TabIndex = 19;
            this.cmbAlignment.SelectedIndexChanged += new System.EventHandler(this.cmbAlignment_SelectedIndexChanged);
            // 
            // chkLastPageOnly
            // 
            this.chkLastPageOnly.AutoSize = true;
            this.chkLastPageOnly.Location = new System.Drawing.Point(7, 587);
            this.chkLastPageOnly.Name = "chkLastPageOnly";
            this.chkLastPageOnly.Size = new System.Drawing.Size(142, 17);
            this.chkLastPageOnly.TabIndex = 27;
            this.chkLastPageOnly.Text = "Τελευταία σελίδα μόνο";
            this.chkLastPageOnly.UseVisualStyleBackColor = true;
            this.chkLastPageOnly.CheckedChanged += new System.EventHandler(this.chkLastPageOnly_CheckedChanged);
            // 
            // chkBarCode
            // 
            this.chkBarCode.AutoSize = true;
            this.chkBarCode.Location = new System.Drawing.Point(7, 518);
            this.chkBarCode.Name = "chkBarCode";
            this.chkBarCode.Size = new System.Drawing.Size(85, 17);
            this.chkBarCode.TabIndex = 24;
            this.chkBarCode.Text = "Ως BarCode";
            this.chkBarCode.UseVisualStyleBackColor = true;
            this.chkBarCode.CheckedChanged += new System.EventHandler(this.chkBarCode_CheckedChanged);
            // 
            // chkBarCodeDeadZone
            // 
            this.chkBarCodeDeadZone.AutoSize = true;
            this.chkBarCodeDeadZone.Location = new System.Drawing.Point(35, 541);
            this.chkBarCodeDeadZone.Name = "chkBarCodeDeadZone";
            this.chkBarCodeDeadZone.Size = new System.Drawing.Size(150, 17);
            this.chkBarCodeDeadZone.TabIndex = 25;
            this.chkBarCodeDeadZone.Text = "Κενός χώρος ασφαλείας";
            this.chkBarCodeDeadZone.UseVisualStyleBackColor = true;
            this.chkBarCodeDeadZone.CheckedChanged += new System.EventHandler(this.chkBarCodeDeadZone_CheckedChanged);
            // 
            // chkBarCodeCode
            // 
            this.chkBarCodeCode.AutoSize = true;
            this.chkBarCodeCode.Location = new System.Drawing.Point(35, 564);
            this.chkBarCodeCode.Name = "chkBarCodeCode";
            this.chkBarCodeCode.Size = new System.Drawing.Size(117, 17);
            this.chkBarCodeCode.TabIndex = 26;
            this.chkBarCodeCode.Text = "Εμφάνιση κωδικού";
            this.chkBarCodeCode.UseVisualStyleBackColor = true;
            this.chkBarCodeCode.CheckedChanged += new System.EventHandler(this.chkBarCodeCode_CheckedChanged);
            // 
            // printablePropertiesControl1
            // 
            this.printablePropertiesControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.printablePropertiesControl1.Location = new System.Drawing.Point(0, 0);
            this.printablePropertiesControl1.Name = "printablePropertiesControl1";
            this.printablePropertiesControl1.Size = new System.Drawing.Size(205, 385);
            this.printablePropertiesControl1.TabIndex = 42;
            // 
            // PropertiesOfElements
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.printablePropertiesControl1);
            this.Controls.Add(this.cmbAlignment);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.numDecimals);
            this.Controls.Add(this.chkLastPageOnly);
            this.Controls.Add(this.chkBarCodeCode);
            this.Controls.Add(this.chkBarCodeDeadZone);
            this.Controls.Add(this.chkAutoHeight);
            this.Controls.Add(this.chkBarCode);
            this.Controls.Add(this.chkTextWrap);
            this.Controls.Add(this.chkSkipIfZero);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Name = "PropertiesOfElements";
            this.Size = new System.Drawing.Size(206, 610);
            ((System.ComponentModel.ISupportInitialize)(this.numDecimals)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkAutoHeight;
        private System.Windows.Forms.CheckBox chkTextWrap;
        private System.Windows.Forms.CheckBox chkSkipIfZero;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.NumericUpDown numDecimals;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox cmbAlignment;
        private System.Windows.Forms.CheckBox chkLastPageOnly;
        private System.Windows.Forms.CheckBox chkBarCode;
        private System.Windows.Forms.CheckBox chkBarCodeDeadZone;
        private System.Windows.Forms.CheckBox chkBarCodeCode;
        private PropertiesOfPrintables printablePropertiesControl1;
    }
}
