namespace Retail.Ui {
    partial class InformationForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InformationForm));
            this.btnOk = new Retail.UiLib.TouchButton();
            this.lblText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnOk.ColorClass = Retail.UiLib.ButtonColorClass.Green;
            this.btnOk.ColSpan = 1;
            this.btnOk.Command = null;
            this.btnOk.DisplayKey = System.Windows.Forms.Keys.None;
            this.btnOk.Location = new System.Drawing.Point(240, 184);
            this.btnOk.Name = "btnOk";
            this.btnOk.RowSpan = 1;
            this.btnOk.Size = new System.Drawing.Size(177, 58);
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
            // InformationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(661, 255);
            this.ControlBox = false;
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblText);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "InformationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        private Retail.UiLib.TouchButton btnOk;
        private System.Windows.Forms.Label lblText;
    }
}
