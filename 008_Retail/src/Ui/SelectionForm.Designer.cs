namespace Retail.Ui
{
  partial class SelectionForm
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

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionForm));
      this.btnSel4 = new Retail.UiLib.TouchButton();
      this.btnSel3 = new Retail.UiLib.TouchButton();
      this.btnSel2 = new Retail.UiLib.TouchButton();
      this.btnSel1 = new Retail.UiLib.TouchButton();
      this.btnCancel = new Retail.UiLib.TouchButton();
      this.btnDown = new Retail.UiLib.TouchButton();
      this.btnUp = new Retail.UiLib.TouchButton();
      this.label2 = new System.Windows.Forms.Label();
      this.lblTitle = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // btnSel4
      // 
      this.btnSel4.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
      this.btnSel4.ColSpan = 1;
      this.btnSel4.Command = null;
      this.btnSel4.DisplayKey = System.Windows.Forms.Keys.None;
      this.btnSel4.Location = new System.Drawing.Point(12, 240);
      this.btnSel4.Name = "btnSel4";
      this.btnSel4.RowSpan = 1;
      this.btnSel4.Size = new System.Drawing.Size(408, 58);
      this.btnSel4.TabIndex = 29;
      this.btnSel4.Text = "4";
      this.btnSel4.Click += new System.EventHandler(this.btnSel4_Click);
      // 
      // btnSel3
      // 
      this.btnSel3.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
      this.btnSel3.ColSpan = 1;
      this.btnSel3.Command = null;
      this.btnSel3.DisplayKey = System.Windows.Forms.Keys.None;
      this.btnSel3.Location = new System.Drawing.Point(12, 180);
      this.btnSel3.Name = "btnSel3";
      this.btnSel3.RowSpan = 1;
      this.btnSel3.Size = new System.Drawing.Size(408, 58);
      this.btnSel3.TabIndex = 31;
      this.btnSel3.Text = "3";
      this.btnSel3.Click += new System.EventHandler(this.btnSel3_Click);
      // 
      // btnSel2
      // 
      this.btnSel2.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
      this.btnSel2.ColSpan = 1;
      this.btnSel2.Command = null;
      this.btnSel2.DisplayKey = System.Windows.Forms.Keys.None;
      this.btnSel2.Location = new System.Drawing.Point(12, 120);
      this.btnSel2.Name = "btnSel2";
      this.btnSel2.RowSpan = 1;
      this.btnSel2.Size = new System.Drawing.Size(408, 58);
      this.btnSel2.TabIndex = 25;
      this.btnSel2.Text = "2";
      this.btnSel2.Click += new System.EventHandler(this.btnSel2_Click);
      // 
      // btnSel1
      // 
      this.btnSel1.ColorClass = Retail.UiLib.ButtonColorClass.LightGray;
      this.btnSel1.ColSpan = 1;
      this.btnSel1.Command = null;
      this.btnSel1.DisplayKey = System.Windows.Forms.Keys.None;
      this.btnSel1.Location = new System.Drawing.Point(12, 60);
      this.btnSel1.Name = "btnSel1";
      this.btnSel1.RowSpan = 1;
      this.btnSel1.Size = new System.Drawing.Size(408, 58);
      this.btnSel1.TabIndex = 27;
      this.btnSel1.Text = "1";
      this.btnSel1.Click += new System.EventHandler(this.btnSel1_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.ColorClass = Retail.UiLib.ButtonColorClass.Red;
      this.btnCancel.ColSpan = 1;
      this.btnCancel.Command = null;
      this.btnCancel.DisplayKey = System.Windows.Forms.Keys.None;
      this.btnCancel.Location = new System.Drawing.Point(12, 348);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.RowSpan = 1;
      this.btnCancel.Size = new System.Drawing.Size(180, 58);
      this.btnCancel.TabIndex = 5;
      this.btnCancel.Text = "Άκυρο";
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnDown
      // 
      this.btnDown.ColorClass = Retail.UiLib.ButtonColorClass.DarkGray;
      this.btnDown.ColSpan = 1;
      this.btnDown.Command = null;
      this.btnDown.DisplayKey = System.Windows.Forms.Keys.None;
      this.btnDown.Location = new System.Drawing.Point(432, 180);
      this.btnDown.Name = "btnDown";
      this.btnDown.RowSpan = 1;
      this.btnDown.Size = new System.Drawing.Size(60, 118);
      this.btnDown.TabIndex = 29;
      this.btnDown.Text = "v";
      this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
      // 
      // btnUp
      // 
      this.btnUp.ColorClass = Retail.UiLib.ButtonColorClass.DarkGray;
      this.btnUp.ColSpan = 1;
      this.btnUp.Command = null;
      this.btnUp.DisplayKey = System.Windows.Forms.Keys.None;
      this.btnUp.Location = new System.Drawing.Point(432, 60);
      this.btnUp.Name = "btnUp";
      this.btnUp.RowSpan = 1;
      this.btnUp.Size = new System.Drawing.Size(60, 118);
      this.btnUp.TabIndex = 29;
      this.btnUp.Text = "^";
      this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
      // 
      // label2
      // 
      this.label2.BackColor = System.Drawing.SystemColors.ControlText;
      this.label2.Location = new System.Drawing.Point(12, 48);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(480, 2);
      this.label2.TabIndex = 38;
      this.label2.Text = "label2";
      // 
      // lblTitle
      // 
      this.lblTitle.Location = new System.Drawing.Point(12, 7);
      this.lblTitle.Name = "lblTitle";
      this.lblTitle.Size = new System.Drawing.Size(480, 36);
      this.lblTitle.TabIndex = 37;
      this.lblTitle.Text = "Title";
      this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // SelectionForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(503, 418);
      this.ControlBox = false;
      this.Controls.Add(this.label2);
      this.Controls.Add(this.lblTitle);
      this.Controls.Add(this.btnUp);
      this.Controls.Add(this.btnDown);
      this.Controls.Add(this.btnSel4);
      this.Controls.Add(this.btnSel3);
      this.Controls.Add(this.btnSel2);
      this.Controls.Add(this.btnSel1);
      this.Controls.Add(this.btnCancel);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Margin = new System.Windows.Forms.Padding(6);
      this.Name = "SelectionForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.ResumeLayout(false);

    }

    #endregion

    private Retail.UiLib.TouchButton btnCancel;
    private Retail.UiLib.TouchButton btnSel4;
    private Retail.UiLib.TouchButton btnSel3;
    private Retail.UiLib.TouchButton btnSel2;
    private Retail.UiLib.TouchButton btnSel1;
    private Retail.UiLib.TouchButton btnDown;
    private Retail.UiLib.TouchButton btnUp;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label lblTitle;
  }
}
