namespace Retail.Ui
{
    partial class DataEntryForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataEntryForm));
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblNumber = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.btnClear = new Retail.UiLib.TouchButton();
            this.btnDecimal = new Retail.UiLib.TouchButton();
            this.btnNum3 = new Retail.UiLib.TouchButton();
            this.btnNum2 = new Retail.UiLib.TouchButton();
            this.btnNum6 = new Retail.UiLib.TouchButton();
            this.btnNum0 = new Retail.UiLib.TouchButton();
            this.btnNum5 = new Retail.UiLib.TouchButton();
            this.btnNum1 = new Retail.UiLib.TouchButton();
            this.btnNum9 = new Retail.UiLib.TouchButton();
            this.btnNum4 = new Retail.UiLib.TouchButton();
            this.btnNum8 = new Retail.UiLib.TouchButton();
            this.btnNum7 = new Retail.UiLib.TouchButton();
            this.btnCancel = new Retail.UiLib.TouchButton();
            this.btnOk = new Retail.UiLib.TouchButton();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Location = new System.Drawing.Point(12, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(288, 36);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "Title";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNumber
            // 
            this.lblNumber.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblNumber.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblNumber.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumber.Location = new System.Drawing.Point(74, 192);
            this.lblNumber.Name = "lblNumber";
            this.lblNumber.Size = new System.Drawing.Size(226, 60);
            this.lblNumber.TabIndex = 3;
            this.lblNumber.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 72);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(288, 108);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.Text = "Message";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // btnClear
            // 
            this.btnClear.ColorClass = Retail.UiLib.ButtonColorClass.Yellow;
            this.btnClear.ColSpan = 1;
            this.btnClear.Command = null;
            this.btnClear.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnClear.Location = new System.Drawing.Point(12, 192);
            this.btnClear.Name = "btnClear";
            this.btnClear.RowSpan = 1;
            this.btnClear.Size = new System.Drawing.Size(60, 60);
            this.btnClear.TabIndex = 33;
            this.btnClear.Text = "CE";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnDecimal
            // 
            this.btnDecimal.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnDecimal.ColSpan = 1;
            this.btnDecimal.Command = null;
            this.btnDecimal.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnDecimal.Location = new System.Drawing.Point(432, 192);
            this.btnDecimal.Name = "btnDecimal";
            this.btnDecimal.RowSpan = 1;
            this.btnDecimal.Size = new System.Drawing.Size(58, 58);
            this.btnDecimal.TabIndex = 22;
            this.btnDecimal.Text = ",";
            this.btnDecimal.Click += new System.EventHandler(this.btnDecimal_Click);
            // 
            // btnNum3
            // 
            this.btnNum3.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum3.ColSpan = 1;
            this.btnNum3.Command = null;
            this.btnNum3.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum3.Location = new System.Drawing.Point(432, 132);
            this.btnNum3.Name = "btnNum3";
            this.btnNum3.RowSpan = 1;
            this.btnNum3.Size = new System.Drawing.Size(58, 58);
            this.btnNum3.TabIndex = 24;
            this.btnNum3.Text = "3";
            this.btnNum3.Click += new System.EventHandler(this.btnNum3_Click);
            // 
            // btnNum2
            // 
            this.btnNum2.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum2.ColSpan = 1;
            this.btnNum2.Command = null;
            this.btnNum2.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum2.Location = new System.Drawing.Point(372, 132);
            this.btnNum2.Name = "btnNum2";
            this.btnNum2.RowSpan = 1;
            this.btnNum2.Size = new System.Drawing.Size(58, 58);
            this.btnNum2.TabIndex = 23;
            this.btnNum2.Text = "2";
            this.btnNum2.Click += new System.EventHandler(this.btnNum2_Click);
            // 
            // btnNum6
            // 
            this.btnNum6.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum6.ColSpan = 1;
            this.btnNum6.Command = null;
            this.btnNum6.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum6.Location = new System.Drawing.Point(432, 72);
            this.btnNum6.Name = "btnNum6";
            this.btnNum6.RowSpan = 1;
            this.btnNum6.Size = new System.Drawing.Size(58, 58);
            this.btnNum6.TabIndex = 30;
            this.btnNum6.Text = "6";
            this.btnNum6.Click += new System.EventHandler(this.btnNum6_Click);
            // 
            // btnNum0
            // 
            this.btnNum0.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum0.ColSpan = 1;
            this.btnNum0.Command = null;
            this.btnNum0.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum0.Location = new System.Drawing.Point(312, 192);
            this.btnNum0.Name = "btnNum0";
            this.btnNum0.RowSpan = 1;
            this.btnNum0.Size = new System.Drawing.Size(118, 58);
            this.btnNum0.TabIndex = 29;
            this.btnNum0.Text = "0";
            this.btnNum0.Click += new System.EventHandler(this.btnNum0_Click);
            // 
            // btnNum5
            // 
            this.btnNum5.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum5.ColSpan = 1;
            this.btnNum5.Command = null;
            this.btnNum5.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum5.Location = new System.Drawing.Point(372, 72);
            this.btnNum5.Name = "btnNum5";
            this.btnNum5.RowSpan = 1;
            this.btnNum5.Size = new System.Drawing.Size(58, 58);
            this.btnNum5.TabIndex = 32;
            this.btnNum5.Text = "5";
            this.btnNum5.Click += new System.EventHandler(this.btnNum5_Click);
            // 
            // btnNum1
            // 
            this.btnNum1.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum1.ColSpan = 1;
            this.btnNum1.Command = null;
            this.btnNum1.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum1.Location = new System.Drawing.Point(312, 132);
            this.btnNum1.Name = "btnNum1";
            this.btnNum1.RowSpan = 1;
            this.btnNum1.Size = new System.Drawing.Size(58, 58);
            this.btnNum1.TabIndex = 31;
            this.btnNum1.Text = "1";
            this.btnNum1.Click += new System.EventHandler(this.btnNum1_Click);
            // 
            // btnNum9
            // 
            this.btnNum9.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum9.ColSpan = 1;
            this.btnNum9.Command = null;
            this.btnNum9.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum9.Location = new System.Drawing.Point(432, 12);
            this.btnNum9.Name = "btnNum9";
            this.btnNum9.RowSpan = 1;
            this.btnNum9.Size = new System.Drawing.Size(58, 58);
            this.btnNum9.TabIndex = 26;
            this.btnNum9.Text = "9";
            this.btnNum9.Click += new System.EventHandler(this.btnNum9_Click);
            // 
            // btnNum4
            // 
            this.btnNum4.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum4.ColSpan = 1;
            this.btnNum4.Command = null;
            this.btnNum4.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum4.Location = new System.Drawing.Point(312, 72);
            this.btnNum4.Name = "btnNum4";
            this.btnNum4.RowSpan = 1;
            this.btnNum4.Size = new System.Drawing.Size(58, 58);
            this.btnNum4.TabIndex = 25;
            this.btnNum4.Text = "4";
            this.btnNum4.Click += new System.EventHandler(this.btnNum4_Click);
            // 
            // btnNum8
            // 
            this.btnNum8.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum8.ColSpan = 1;
            this.btnNum8.Command = null;
            this.btnNum8.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum8.Location = new System.Drawing.Point(372, 12);
            this.btnNum8.Name = "btnNum8";
            this.btnNum8.RowSpan = 1;
            this.btnNum8.Size = new System.Drawing.Size(58, 58);
            this.btnNum8.TabIndex = 28;
            this.btnNum8.Text = "8";
            this.btnNum8.Click += new System.EventHandler(this.btnNum8_Click);
            // 
            // btnNum7
            // 
            this.btnNum7.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
            this.btnNum7.ColSpan = 1;
            this.btnNum7.Command = null;
            this.btnNum7.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnNum7.Location = new System.Drawing.Point(312, 12);
            this.btnNum7.Name = "btnNum7";
            this.btnNum7.RowSpan = 1;
            this.btnNum7.Size = new System.Drawing.Size(58, 58);
            this.btnNum7.TabIndex = 27;
            this.btnNum7.Text = "7";
            this.btnNum7.Click += new System.EventHandler(this.btnNum7_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.ColorClass = Retail.UiLib.ButtonColorClass.Red;
            this.btnCancel.ColSpan = 1;
            this.btnCancel.Command = null;
            this.btnCancel.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnCancel.Location = new System.Drawing.Point(12, 300);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.RowSpan = 1;
            this.btnCancel.Size = new System.Drawing.Size(180, 58);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Άκυρο";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnOk.ColSpan = 1;
            this.btnOk.Command = null;
            this.btnOk.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnOk.Location = new System.Drawing.Point(312, 300);
            this.btnOk.Name = "btnOk";
            this.btnOk.RowSpan = 1;
            this.btnOk.Size = new System.Drawing.Size(180, 58);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "ΟΚ";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(12, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(288, 2);
            this.label2.TabIndex = 36;
            this.label2.Text = "label2";
            // 
            // DataEntryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(503, 370);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnDecimal);
            this.Controls.Add(this.btnNum3);
            this.Controls.Add(this.btnNum2);
            this.Controls.Add(this.btnNum6);
            this.Controls.Add(this.btnNum0);
            this.Controls.Add(this.btnNum5);
            this.Controls.Add(this.btnNum1);
            this.Controls.Add(this.btnNum9);
            this.Controls.Add(this.btnNum4);
            this.Controls.Add(this.btnNum8);
            this.Controls.Add(this.btnNum7);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblNumber);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblTitle);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.Name = "NumberEntryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);

        }

        #endregion

        private Retail.UiLib.TouchButton btnCancel;
        private Retail.UiLib.TouchButton btnOk;
        private System.Windows.Forms.Label lblTitle;
        private Retail.UiLib.TouchButton btnDecimal;
        private Retail.UiLib.TouchButton btnNum3;
        private Retail.UiLib.TouchButton btnNum2;
        private Retail.UiLib.TouchButton btnNum6;
        private Retail.UiLib.TouchButton btnNum0;
        private Retail.UiLib.TouchButton btnNum5;
        private Retail.UiLib.TouchButton btnNum1;
        private Retail.UiLib.TouchButton btnNum9;
        private Retail.UiLib.TouchButton btnNum4;
        private Retail.UiLib.TouchButton btnNum8;
        private Retail.UiLib.TouchButton btnNum7;
        private System.Windows.Forms.Label lblNumber;
        private Retail.UiLib.TouchButton btnClear;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label label2;
    }
}
