namespace Retail.Ui
{
  partial class ConfirmationForm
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmationForm));
      this.btnCancel = new Retail.UiLib.TouchButton();
      this.btnOk = new Retail.UiLib.TouchButton();
      this.lblText = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // btnCancel
      // 
      this.btnCancel.ColorClass = Retail.UiLib.ButtonColorClass.Red;
      this.btnCancel.ColSpan = 1;
      this.btnCancel.Command = null;
      this.btnCancel.DisplayKey = System.Windows.Forms.Keys.None;
      this.btnCancel.Location = new System.Drawing.Point(12, 184);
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
      this.btnOk.Location = new System.Drawing.Point(468, 184);
      this.btnOk.Name = "btnOk";
      this.btnOk.RowSpan = 1;
      this.btnOk.Size = new System.Drawing.Size(180, 58);
      this.btnOk.TabIndex = 4;
      this.btnOk.Text = "ΟΚ";
      this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
      // 
      // lblText
      // 
      this.lblText.Location = new System.Drawing.Point(5, 24);
      this.lblText.Name = "lblText";
      this.lblText.Size = new System.Drawing.Size(644, 138);
      this.lblText.TabIndex = 3;
      this.lblText.Text = "label1";
      this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // ConfirmationForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(661, 255);
      this.ControlBox = false;
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOk);
      this.Controls.Add(this.lblText);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Margin = new System.Windows.Forms.Padding(6);
      this.Name = "ConfirmationForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.ResumeLayout(false);

    }

    #endregion

    private Retail.UiLib.TouchButton btnCancel;
    private Retail.UiLib.TouchButton btnOk;
    private System.Windows.Forms.Label lblText;
  }
}
