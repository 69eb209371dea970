namespace EvriRio {
    partial class LaserFormProperties {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.txtPageHeight = new System.Windows.Forms.TextBox();
            this.chkLandscape = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPageWidth = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cmbFontName = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.numFontSize = new System.Windows.Forms.NumericUpDown();
            this.btnContent = new System.Windows.Forms.Button();
            this.txtContent = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.txtTopMargin = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtLeftMargin = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.chkPrintTwice = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numFontSize)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(220, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "Form";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtPageHeight
            // 
            this.txtPageHeight.Location = new System.Drawing.Point(56, 81);
            this.txtPageHeight.Name = "txtPageHeight";
            this.txtPageHeight.Size = new System.Drawing.Size(32, 20);
            this.txtPageHeight.TabIndex = 4;
            this.txtPageHeight.Text = "297";
            this.txtPageHeight.Leave += new System.EventHandler(this.txtPageHeight_Leave);
            // 
            // chkLandscape
            // 
            this.chkLandscape.Location = new System.Drawing.Point(59, 138);
            this.chkLandscape.Name = "chkLandscape";
            this.chkLandscape.Size = new System.Drawing.Size(80, 20);
            this.chkLandscape.TabIndex = 5;
            this.chkLandscape.Text = "Landscape";
            this.chkLandscape.CheckedChanged += new System.EventHandler(this.chkLandscape_CheckedChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 20);
            this.label3.TabIndex = 1;
            this.label3.Text = "Πλάτος";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPageWidth
            // 
            this.txtPageWidth.Location = new System.Drawing.Point(56, 57);
            this.txtPageWidth.Name = "txtPageWidth";
            this.txtPageWidth.Size = new System.Drawing.Size(32, 20);
            this.txtPageWidth.TabIndex = 3;
            this.txtPageWidth.Text = "210";
            this.txtPageWidth.Leave += new System.EventHandler(this.txtPageWidth_Leave);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(0, 80);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 20);
            this.label5.TabIndex = 4;
            this.label5.Text = "Υψος";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(98, 81);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(24, 20);
            this.label6.TabIndex = 6;
            this.label6.Text = "mm";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(98, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(24, 20);
            this.label2.TabIndex = 3;
            this.label2.Text = "mm";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(3, 297);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 20);
            this.label4.TabIndex = 1;
            this.label4.Text = "Γραμ/ρά";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbFontName
            // 
            this.cmbFontName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFontName.Location = new System.Drawing.Point(55, 297);
            this.cmbFontName.MaxDropDownItems = 24;
            this.cmbFontName.Name = "cmbFontName";
            this.cmbFontName.Size = new System.Drawing.Size(121, 21);
            this.cmbFontName.TabIndex = 8;
            this.cmbFontName.SelectedIndexChanged += new System.EventHandler(this.cmbFontName_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(2, 321);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(53, 20);
            this.label7.TabIndex = 1;
            this.label7.Text = "Μέγεθος";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numFontSize
            // 
            this.numFontSize.Location = new System.Drawing.Point(55, 321);
            this.numFontSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numFontSize.Name = "numFontSize";
            this.numFontSize.Size = new System.Drawing.Size(56, 20);
            this.numFontSize.TabIndex = 9;
            this.numFontSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numFontSize.ValueChanged += new System.EventHandler(this.numFontSize_ValueChanged);
            // 
            // btnContent
            // 
            this.btnContent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnContent.Location = new System.Drawing.Point(199, 32);
            this.btnContent.Name = "btnContent";
            this.btnContent.Size = new System.Drawing.Size(21, 21);
            this.btnContent.TabIndex = 2;
            this.btnContent.Text = "...";
            this.btnContent.Click += new System.EventHandler(this.btnContent_Click);
            // 
            // txtContent
            // 
            this.txtContent.Location = new System.Drawing.Point(56, 32);
            this.txtContent.Name = "txtContent";
            this.txtContent.Size = new System.Drawing.Size(136, 20);
            this.txtContent.TabIndex = 1;
            this.txtContent.TextChanged += new System.EventHandler(this.txtContent_TextChanged);
            this.txtContent.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtContent_KeyDown);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(0, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(56, 20);
            this.label8.TabIndex = 0;
            this.label8.Text = "Περιεχ.";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(56, 106);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(79, 13);
            this.label9.TabIndex = 13;
            this.label9.Text = "A4 = 210 x 297";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(56, 122);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(79, 13);
            this.label10.TabIndex = 13;
            this.label10.Text = "A5 = 148 x 210";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(100, 223);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(24, 20);
            this.label11.TabIndex = 3;
            this.label11.Text = "mm";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(100, 247);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(24, 20);
            this.label12.TabIndex = 6;
            this.label12.Text = "mm";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(0, 247);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(57, 20);
            this.label13.TabIndex = 4;
            this.label13.Text = "Αριστερά";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtTopMargin
            // 
            this.txtTopMargin.Location = new System.Drawing.Point(58, 223);
            this.txtTopMargin.Name = "txtTopMargin";
            this.txtTopMargin.Size = new System.Drawing.Size(32, 20);
            this.txtTopMargin.TabIndex = 6;
            this.txtTopMargin.Text = "210";
            this.txtTopMargin.Leave += new System.EventHandler(this.txtTopMargin_Leave);
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(0, 223);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(57, 20);
            this.label14.TabIndex = 1;
            this.label14.Text = "Πάνω";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtLeftMargin
            // 
            this.txtLeftMargin.Location = new System.Drawing.Point(58, 247);
            this.txtLeftMargin.Name = "txtLeftMargin";
            this.txtLeftMargin.Size = new System.Drawing.Size(32, 20);
            this.txtLeftMargin.TabIndex = 7;
            this.txtLeftMargin.Text = "297";
            this.txtLeftMargin.Leave += new System.EventHandler(this.txtLeftMargin_Leave);
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(-3, 200);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(189, 20);
            this.label15.TabIndex = 1;
            this.label15.Text = "Περιθώρια όλης της φόρμας";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkPrintTwice
            // 
            this.chkPrintTwice.Location = new System.Drawing.Point(58, 162);
            this.chkPrintTwice.Name = "chkPrintTwice";
            this.chkPrintTwice.Size = new System.Drawing.Size(118, 20);
            this.chkPrintTwice.TabIndex = 5;
            this.chkPrintTwice.Text = "Διπλή εκτύπωση";
            this.chkPrintTwice.CheckedChanged += new System.EventHandler(this.chkPrintTwice_CheckedChanged);
            // 
            // LaserFormProperties
            // 
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.btnContent);
            this.Controls.Add(this.txtContent);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.numFontSize);
            this.Controls.Add(this.cmbFontName);
            this.Controls.Add(this.txtLeftMargin);
            this.Controls.Add(this.txtPageHeight);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.chkPrintTwice);
            this.Controls.Add(this.chkLandscape);
            this.Controls.Add(this.txtTopMargin);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.txtPageWidth);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label7);
            this.Name = "LaserFormProperties";
            this.Size = new System.Drawing.Size(220, 462);
            ((System.ComponentModel.ISupportInitialize)(this.numFontSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtPageHeight;
        private System.Windows.Forms.CheckBox chkLandscape;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtPageWidth;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cmbFontName;
        private System.Windows.Forms.NumericUpDown numFontSize;
        private System.Windows.Forms.Button btnContent;
        private System.Windows.Forms.TextBox txtContent;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtTopMargin;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtLeftMargin;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.CheckBox chkPrintTwice;
    }
}
