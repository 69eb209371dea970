namespace Retail
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.StatusBar statusBar1;
        private System.Windows.Forms.StatusBarPanel statConnection;
        private System.Windows.Forms.StatusBarPanel statUser;
        private System.Windows.Forms.StatusBarPanel statCompany;
        private System.Windows.Forms.StatusBarPanel statYear;
        private System.Windows.Forms.StatusBarPanel statPrinter;
        private System.Windows.Forms.StatusBarPanel statDate;
        private System.Windows.Forms.Panel pnlClientArea;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.statConnection = new System.Windows.Forms.StatusBarPanel();
            this.statUser = new System.Windows.Forms.StatusBarPanel();
            this.statCompany = new System.Windows.Forms.StatusBarPanel();
            this.statYear = new System.Windows.Forms.StatusBarPanel();
            this.statPrinter = new System.Windows.Forms.StatusBarPanel();
            this.statDate = new System.Windows.Forms.StatusBarPanel();
            this.pnlClientArea = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.statConnection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statCompany)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statYear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statPrinter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statDate)).BeginInit();
            this.SuspendLayout();
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 712);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
                this.statConnection,
                this.statUser,
                this.statCompany,
                this.statYear,
                this.statPrinter,
                this.statDate});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(1016, 22);
            this.statusBar1.TabIndex = 0;
            // 
            // statConnection
            // 
            this.statConnection.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statConnection.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statConnection.Name = "statConnection";
            this.statConnection.Width = 166;
            // 
            // statUser
            // 
            this.statUser.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statUser.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statUser.Name = "statUser";
            this.statUser.Width = 166;
            // 
            // statCompany
            // 
            this.statCompany.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statCompany.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statCompany.Name = "statCompany";
            this.statCompany.Width = 166;
            // 
            // statYear
            // 
            this.statYear.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statYear.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statYear.Name = "statYear";
            this.statYear.Width = 166;
            // 
            // statPrinter
            // 
            this.statPrinter.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statPrinter.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statPrinter.Name = "statPrinter";
            this.statPrinter.Width = 166;
            // 
            // statDate
            // 
            this.statDate.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statDate.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statDate.Name = "statDate";
            this.statDate.Width = 166;
            // 
            // pnlClientArea
            // 
            this.pnlClientArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlClientArea.Location = new System.Drawing.Point(12, 12);
            this.pnlClientArea.Name = "pnlClientArea";
            this.pnlClientArea.Size = new System.Drawing.Size(984, 684);
            this.pnlClientArea.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ClientSize = new System.Drawing.Size(1016, 734);
            this.Controls.Add(this.pnlClientArea);
            this.Controls.Add(this.statusBar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "ΦΟΙΝΙΞ Εντατική Λιανική";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.statConnection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statCompany)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statYear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statPrinter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statDate)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
