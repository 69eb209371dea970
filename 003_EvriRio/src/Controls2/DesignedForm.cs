/*
 * Builds a master-detail test form. InitializeComponent creates the labels, text boxes, drop-downs
 * and buttons, places one row of fields in the inherited header and a labelled grid of fields on a
 * single tab page, and positions the inherited tabs, grid and footer. Only the first text box on
 * the tab is data-bound, through formBindingSource, which starts with the Company type as its
 * source and gets an actual instance from Bind.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace EvriRio.Controls2
{
    public class DesignedForm : EvriRio.Controls2.MasterDetailForm
    {

        public DesignedForm()
        {
            // This must run before Bind, because it creates formBindingSource; calling Bind
            // earlier would throw on the null field.
            InitializeComponent();
        }

        #region Designer
        private System.Windows.Forms.TabPage tabPage1;
        private RowColLayout tabRowCol;
        private QuarofenLabel quarofenLabel1;
        private QuarofenTextBox quarofenTextBox2;
        private QuarofenLabel quarofenLabel2;
        private QuarofenTextBox quarofenTextBox1;
        private System.Windows.Forms.BindingSource formBindingSource;
        private QuarofenLabel quarofenLabel7;
        private QuarofenLabel quarofenLabel6;
        private QuarofenTextBox quarofenTextBox8;
        private QuarofenTextBox quarofenTextBox7;
        private QuarofenTextBox quarofenTextBox4;
        private QuarofenTextBox quarofenTextBox6;
        private QuarofenTextBox quarofenTextBox5;
        private QuarofenTextBox quarofenTextBox3;
        private QuarofenLabel quarofenLabel5;
        private QuarofenLabel quarofenLabel4;
        private QuarofenLabel quarofenLabel3;
        private System.Windows.Forms.Button button1;
        private QuarofenButton quarofenButton1;
        private QuarofenDropDownList quarofenDropDownList2;
        private QuarofenDropDownList quarofenDropDownList1;
        private QuarofenLabel quarofenLabel11;
        private QuarofenLabel quarofenLabel10;
        private QuarofenTextBox quarofenTextBox10;
        private QuarofenTextBox quarofenTextBox9;
        private QuarofenLabel quarofenLabel9;
        private QuarofenLabel quarofenLabel8;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The inherited areas are stacked with 8-pixel gaps: header from y 8 to 32, tabs from 40
        /// to 175, grid from 183 to 403, and footer from 411 to 458, inside the 466-pixel-high
        /// client area.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabRowCol = new EvriRio.Controls2.RowColLayout();
            this.quarofenButton1 = new EvriRio.QuarofenButton();
            this.quarofenDropDownList2 = new EvriRio.QuarofenDropDownList();
            this.quarofenDropDownList1 = new EvriRio.QuarofenDropDownList();
            this.quarofenLabel11 = new EvriRio.QuarofenLabel();
            this.quarofenLabel7 = new EvriRio.QuarofenLabel();
            this.quarofenLabel10 = new EvriRio.QuarofenLabel();
            this.quarofenLabel6 = new EvriRio.QuarofenLabel();
            this.quarofenTextBox8 = new EvriRio.QuarofenTextBox();
            this.quarofenTextBox10 = new EvriRio.QuarofenTextBox();
            this.quarofenTextBox9 = new EvriRio.QuarofenTextBox();
            this.quarofenTextBox7 = new EvriRio.QuarofenTextBox();
            this.quarofenTextBox2 = new EvriRio.QuarofenTextBox();
            this.quarofenLabel9 = new EvriRio.QuarofenLabel();
            this.quarofenLabel2 = new EvriRio.QuarofenLabel();
            this.quarofenTextBox1 = new EvriRio.QuarofenTextBox();
            this.formBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.quarofenLabel8 = new EvriRio.QuarofenLabel();
            this.quarofenLabel1 = new EvriRio.QuarofenLabel();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.quarofenTextBox4 = new EvriRio.QuarofenTextBox();
            this.quarofenTextBox6 = new EvriRio.QuarofenTextBox();
            this.quarofenTextBox5 = new EvriRio.QuarofenTextBox();
            this.quarofenTextBox3 = new EvriRio.QuarofenTextBox();
            this.quarofenLabel5 = new EvriRio.QuarofenLabel();
            this.quarofenLabel4 = new EvriRio.QuarofenLabel();
            this.quarofenLabel3 = new EvriRio.QuarofenLabel();
            this.button1 = new System.Windows.Forms.Button();
            this.tabs.SuspendLayout();
            this.header.SuspendLayout();
            this.tabRowCol.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.formBindingSource)).BeginInit();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabPage1);
            this.tabs.Location = new System.Drawing.Point(8, 40);
            this.tabs.Size = new System.Drawing.Size(775, 135);
            // 
            // grid
            // 
            this.grid.Location = new System.Drawing.Point(8, 183);
            this.grid.Size = new System.Drawing.Size(775, 220);
            // 
            // header
            // 
            this.header.Controls.Add(this.quarofenTextBox4);
            this.header.Controls.Add(this.quarofenTextBox6);
            this.header.Controls.Add(this.quarofenTextBox5);
            this.header.Controls.Add(this.quarofenTextBox3);
            this.header.Controls.Add(this.quarofenLabel5);
            this.header.Controls.Add(this.quarofenLabel4);
            this.header.Controls.Add(this.quarofenLabel3);
            this.header.Controls.Add(this.button1);
            this.header.Location = new System.Drawing.Point(8, 8);
            this.header.Size = new System.Drawing.Size(775, 24);
            // 
            // footer
            // 
            this.footer.Location = new System.Drawing.Point(8, 411);
            this.footer.Size = new System.Drawing.Size(775, 47);
            // 
            // tabRowCol
            // 
            this.tabRowCol.Controls.Add(this.quarofenButton1);
            this.tabRowCol.Controls.Add(this.quarofenDropDownList2);
            this.tabRowCol.Controls.Add(this.quarofenDropDownList1);
            this.tabRowCol.Controls.Add(this.quarofenLabel11);
            this.tabRowCol.Controls.Add(this.quarofenLabel7);
            this.tabRowCol.Controls.Add(this.quarofenLabel10);
            this.tabRowCol.Controls.Add(this.quarofenLabel6);
            this.tabRowCol.Controls.Add(this.quarofenTextBox8);
            this.tabRowCol.Controls.Add(this.quarofenTextBox10);
            this.tabRowCol.Controls.Add(this.quarofenTextBox9);
            this.tabRowCol.Controls.Add(this.quarofenTextBox7);
            this.tabRowCol.Controls.Add(this.quarofenTextBox2);
            this.tabRowCol.Controls.Add(this.quarofenLabel9);
            this.tabRowCol.Controls.Add(this.quarofenLabel2);
            this.tabRowCol.Controls.Add(this.quarofenTextBox1);
            this.tabRowCol.Controls.Add(this.quarofenLabel8);
            this.tabRowCol.Controls.Add(this.quarofenLabel1);
            this.tabRowCol.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabRowCol.Location = new System.Drawing.Point(8, 8);
            this.tabRowCol.Name = "tabRowCol";
            this.tabRowCol.Size = new System.Drawing.Size(751, 93);
            this.tabRowCol.StretchHorizontally = true;
            this.tabRowCol.StretchVertically = false;
            this.tabRowCol.TabIndex = 0;
            // 
            // quarofenButton1
            // 
            this.quarofenButton1.BackColor = System.Drawing.SystemColors.Control;
            this.quarofenButton1.Location = new System.Drawing.Point(168, 0);
            this.quarofenButton1.Name = "quarofenButton1";
            this.quarofenButton1.Size = new System.Drawing.Size(23, 20);
            this.quarofenButton1.TabIndex = 7;
            this.quarofenButton1.Text = "...";
            this.quarofenButton1.UseVisualStyleBackColor = false;
            // 
            // quarofenDropDownList2
            // 
            this.quarofenDropDownList2.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenDropDownList2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.quarofenDropDownList2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.quarofenDropDownList2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.quarofenDropDownList2.FormattingEnabled = true;
            this.quarofenDropDownList2.GridCellBehaviour = false;
            this.quarofenDropDownList2.ItemHeight = 13;
            this.quarofenDropDownList2.Location = new System.Drawing.Point(444, 0);
            this.quarofenDropDownList2.MaxDropDownItems = 12;
            this.quarofenDropDownList2.Name = "quarofenDropDownList2";
            this.quarofenDropDownList2.Size = new System.Drawing.Size(119, 19);
            this.quarofenDropDownList2.TabIndex = 6;
            // 
            // quarofenDropDownList1
            // 
            this.quarofenDropDownList1.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenDropDownList1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.quarofenDropDownList1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.quarofenDropDownList1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.quarofenDropDownList1.FormattingEnabled = true;
            this.quarofenDropDownList1.GridCellBehaviour = false;
            this.quarofenDropDownList1.ItemHeight = 13;
            this.quarofenDropDownList1.Location = new System.Drawing.Point(444, 23);
            this.quarofenDropDownList1.MaxDropDownItems = 12;
            this.quarofenDropDownList1.Name = "quarofenDropDownList1";
            this.quarofenDropDownList1.Size = new System.Drawing.Size(143, 19);
            this.quarofenDropDownList1.TabIndex = 6;
            // 
            // quarofenLabel11
            // 
            this.quarofenLabel11.AutoEllipsis = true;
            this.quarofenLabel11.DebugLayout = false;
            this.quarofenLabel11.Location = new System.Drawing.Point(372, 69);
            this.quarofenLabel11.Name = "quarofenLabel11";
            this.quarofenLabel11.Size = new System.Drawing.Size(71, 20);
            this.quarofenLabel11.TabIndex = 5;
            this.quarofenLabel11.Text = "Χώρα";
            this.quarofenLabel11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // quarofenLabel7
            // 
            this.quarofenLabel7.AutoEllipsis = true;
            this.quarofenLabel7.DebugLayout = false;
            this.quarofenLabel7.Location = new System.Drawing.Point(0, 69);
            this.quarofenLabel7.Name = "quarofenLabel7";
            this.quarofenLabel7.Size = new System.Drawing.Size(71, 20);
            this.quarofenLabel7.TabIndex = 5;
            this.quarofenLabel7.Text = "ΔΟΥ";
            this.quarofenLabel7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // quarofenLabel10
            // 
            this.quarofenLabel10.AutoEllipsis = true;
            this.quarofenLabel10.DebugLayout = false;
            this.quarofenLabel10.Location = new System.Drawing.Point(372, 46);
            this.quarofenLabel10.Name = "quarofenLabel10";
            this.quarofenLabel10.Size = new System.Drawing.Size(71, 20);
            this.quarofenLabel10.TabIndex = 5;
            this.quarofenLabel10.Text = "Πόλη";
            this.quarofenLabel10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // quarofenLabel6
            // 
            this.quarofenLabel6.AutoEllipsis = true;
            this.quarofenLabel6.DebugLayout = false;
            this.quarofenLabel6.Location = new System.Drawing.Point(0, 46);
            this.quarofenLabel6.Name = "quarofenLabel6";
            this.quarofenLabel6.Size = new System.Drawing.Size(71, 20);
            this.quarofenLabel6.TabIndex = 5;
            this.quarofenLabel6.Text = "ΑΦΜ";
            this.quarofenLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // quarofenTextBox8
            // 
            this.quarofenTextBox8.AllowEdit = true;
            this.quarofenTextBox8.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox8.GridCellBehaviour = false;
            this.quarofenTextBox8.Location = new System.Drawing.Point(72, 69);
            this.quarofenTextBox8.MemoEditBehaviour = false;
            this.quarofenTextBox8.Multiline = true;
            this.quarofenTextBox8.Name = "quarofenTextBox8";
            this.quarofenTextBox8.Size = new System.Drawing.Size(203, 20);
            this.quarofenTextBox8.TabIndex = 4;
            this.quarofenTextBox8.WordWrap = false;
            // 
            // quarofenTextBox10
            // 
            this.quarofenTextBox10.AllowEdit = true;
            this.quarofenTextBox10.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox10.GridCellBehaviour = false;
            this.quarofenTextBox10.Location = new System.Drawing.Point(444, 69);
            this.quarofenTextBox10.MemoEditBehaviour = false;
            this.quarofenTextBox10.Multiline = true;
            this.quarofenTextBox10.Name = "quarofenTextBox10";
            this.quarofenTextBox10.Size = new System.Drawing.Size(143, 20);
            this.quarofenTextBox10.TabIndex = 4;
            this.quarofenTextBox10.WordWrap = false;
            // 
            // quarofenTextBox9
            // 
            this.quarofenTextBox9.AllowEdit = true;
            this.quarofenTextBox9.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox9.GridCellBehaviour = false;
            this.quarofenTextBox9.Location = new System.Drawing.Point(444, 46);
            this.quarofenTextBox9.MemoEditBehaviour = false;
            this.quarofenTextBox9.Multiline = true;
            this.quarofenTextBox9.Name = "quarofenTextBox9";
            this.quarofenTextBox9.Size = new System.Drawing.Size(203, 20);
            this.quarofenTextBox9.TabIndex = 4;
            this.quarofenTextBox9.WordWrap = false;
            // 
            // quarofenTextBox7
            // 
            this.quarofenTextBox7.AllowEdit = true;
            this.quarofenTextBox7.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox7.GridCellBehaviour = false;
            this.quarofenTextBox7.Location = new System.Drawing.Point(72, 46);
            this.quarofenTextBox7.MemoEditBehaviour = false;
            this.quarofenTextBox7.Multiline = true;
            this.quarofenTextBox7.Name = "quarofenTextBox7";
            this.quarofenTextBox7.Size = new System.Drawing.Size(143, 20);
            this.quarofenTextBox7.TabIndex = 4;
            this.quarofenTextBox7.WordWrap = false;
            // 
            // quarofenTextBox2
            // 
            this.quarofenTextBox2.AllowEdit = true;
            this.quarofenTextBox2.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox2.GridCellBehaviour = false;
            this.quarofenTextBox2.Location = new System.Drawing.Point(72, 23);
            this.quarofenTextBox2.MemoEditBehaviour = false;
            this.quarofenTextBox2.Multiline = true;
            this.quarofenTextBox2.Name = "quarofenTextBox2";
            this.quarofenTextBox2.Size = new System.Drawing.Size(203, 20);
            this.quarofenTextBox2.TabIndex = 4;
            this.quarofenTextBox2.WordWrap = false;
            // 
            // quarofenLabel9
            // 
            this.quarofenLabel9.AutoEllipsis = true;
            this.quarofenLabel9.DebugLayout = false;
            this.quarofenLabel9.Location = new System.Drawing.Point(372, 23);
            this.quarofenLabel9.Name = "quarofenLabel9";
            this.quarofenLabel9.Size = new System.Drawing.Size(71, 20);
            this.quarofenLabel9.TabIndex = 3;
            this.quarofenLabel9.Text = "ΦΠΑ";
            this.quarofenLabel9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // quarofenLabel2
            // 
            this.quarofenLabel2.AutoEllipsis = true;
            this.quarofenLabel2.DebugLayout = false;
            this.quarofenLabel2.Location = new System.Drawing.Point(0, 23);
            this.quarofenLabel2.Name = "quarofenLabel2";
            this.quarofenLabel2.Size = new System.Drawing.Size(71, 20);
            this.quarofenLabel2.TabIndex = 3;
            this.quarofenLabel2.Text = "Επωνυμία";
            this.quarofenLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // quarofenTextBox1
            // 
            this.quarofenTextBox1.AllowEdit = true;
            this.quarofenTextBox1.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.formBindingSource, "Id", true));
            this.quarofenTextBox1.GridCellBehaviour = false;
            this.quarofenTextBox1.Location = new System.Drawing.Point(72, 0);
            this.quarofenTextBox1.MemoEditBehaviour = false;
            this.quarofenTextBox1.Multiline = true;
            this.quarofenTextBox1.Name = "quarofenTextBox1";
            this.quarofenTextBox1.Size = new System.Drawing.Size(83, 20);
            this.quarofenTextBox1.TabIndex = 2;
            this.quarofenTextBox1.WordWrap = false;
            // 
            // formBindingSource
            // 
            this.formBindingSource.DataSource = typeof(EvriRio.Company);
            // 
            // quarofenLabel8
            // 
            this.quarofenLabel8.AutoEllipsis = true;
            this.quarofenLabel8.DebugLayout = false;
            this.quarofenLabel8.Location = new System.Drawing.Point(372, 0);
            this.quarofenLabel8.Name = "quarofenLabel8";
            this.quarofenLabel8.Size = new System.Drawing.Size(71, 20);
            this.quarofenLabel8.TabIndex = 1;
            this.quarofenLabel8.Text = "Τύπος";
            this.quarofenLabel8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // quarofenLabel1
            // 
            this.quarofenLabel1.AutoEllipsis = true;
            this.quarofenLabel1.DebugLayout = false;
            this.quarofenLabel1.Location = new System.Drawing.Point(0, 0);
            this.quarofenLabel1.Name = "quarofenLabel1";
            this.quarofenLabel1.Size = new System.Drawing.Size(71, 20);
            this.quarofenLabel1.TabIndex = 1;
            this.quarofenLabel1.Text = "Κωδικός";
            this.quarofenLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.tabRowCol);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(8);
            this.tabPage1.Size = new System.Drawing.Size(767, 109);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Γενικά";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // quarofenTextBox4
            // 
            this.quarofenTextBox4.AllowEdit = true;
            this.quarofenTextBox4.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox4.GridCellBehaviour = false;
            this.quarofenTextBox4.Location = new System.Drawing.Point(112, 0);
            this.quarofenTextBox4.MemoEditBehaviour = false;
            this.quarofenTextBox4.Multiline = true;
            this.quarofenTextBox4.Name = "quarofenTextBox4";
            this.quarofenTextBox4.Size = new System.Drawing.Size(207, 20);
            this.quarofenTextBox4.TabIndex = 9;
            this.quarofenTextBox4.WordWrap = false;
            // 
            // quarofenTextBox6
            // 
            this.quarofenTextBox6.AllowEdit = true;
            this.quarofenTextBox6.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox6.GridCellBehaviour = false;
            this.quarofenTextBox6.Location = new System.Drawing.Point(478, 0);
            this.quarofenTextBox6.MemoEditBehaviour = false;
            this.quarofenTextBox6.Multiline = true;
            this.quarofenTextBox6.Name = "quarofenTextBox6";
            this.quarofenTextBox6.Size = new System.Drawing.Size(83, 20);
            this.quarofenTextBox6.TabIndex = 12;
            this.quarofenTextBox6.WordWrap = false;
            // 
            // quarofenTextBox5
            // 
            this.quarofenTextBox5.AllowEdit = true;
            this.quarofenTextBox5.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox5.GridCellBehaviour = false;
            this.quarofenTextBox5.Location = new System.Drawing.Point(372, 0);
            this.quarofenTextBox5.MemoEditBehaviour = false;
            this.quarofenTextBox5.Multiline = true;
            this.quarofenTextBox5.Name = "quarofenTextBox5";
            this.quarofenTextBox5.Size = new System.Drawing.Size(35, 20);
            this.quarofenTextBox5.TabIndex = 10;
            this.quarofenTextBox5.WordWrap = false;
            // 
            // quarofenTextBox3
            // 
            this.quarofenTextBox3.AllowEdit = true;
            this.quarofenTextBox3.BackColor = System.Drawing.SystemColors.Window;
            this.quarofenTextBox3.GridCellBehaviour = false;
            this.quarofenTextBox3.Location = new System.Drawing.Point(64, 0);
            this.quarofenTextBox3.MemoEditBehaviour = false;
            this.quarofenTextBox3.Multiline = true;
            this.quarofenTextBox3.Name = "quarofenTextBox3";
            this.quarofenTextBox3.Size = new System.Drawing.Size(47, 20);
            this.quarofenTextBox3.TabIndex = 11;
            this.quarofenTextBox3.WordWrap = false;
            // 
            // quarofenLabel5
            // 
            this.quarofenLabel5.AutoEllipsis = true;
            this.quarofenLabel5.DebugLayout = false;
            this.quarofenLabel5.Location = new System.Drawing.Point(416, 0);
            this.quarofenLabel5.Name = "quarofenLabel5";
            this.quarofenLabel5.Size = new System.Drawing.Size(55, 22);
            this.quarofenLabel5.TabIndex = 7;
            this.quarofenLabel5.Text = "Αριθμός";
            this.quarofenLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // quarofenLabel4
            // 
            this.quarofenLabel4.AutoEllipsis = true;
            this.quarofenLabel4.DebugLayout = false;
            this.quarofenLabel4.Location = new System.Drawing.Point(324, 0);
            this.quarofenLabel4.Name = "quarofenLabel4";
            this.quarofenLabel4.Size = new System.Drawing.Size(47, 20);
            this.quarofenLabel4.TabIndex = 6;
            this.quarofenLabel4.Text = "Σειρά";
            this.quarofenLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // quarofenLabel3
            // 
            this.quarofenLabel3.AutoEllipsis = true;
            this.quarofenLabel3.DebugLayout = false;
            this.quarofenLabel3.Location = new System.Drawing.Point(0, 0);
            this.quarofenLabel3.Name = "quarofenLabel3";
            this.quarofenLabel3.Size = new System.Drawing.Size(63, 20);
            this.quarofenLabel3.TabIndex = 8;
            this.quarofenLabel3.Text = "Παρ/κό";
            this.quarofenLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(658, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(117, 22);
            this.button1.TabIndex = 4;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // DesignedForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.ClientSize = new System.Drawing.Size(791, 466);
            this.Name = "DesignedForm";
            this.ShowFooter = true;
            this.ShowHeader = true;
            this.ShowTabs = true;
            this.Text = "Δοκιμαστική Φόρμα";
            this.tabs.ResumeLayout(false);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.tabRowCol.ResumeLayout(false);
            this.tabRowCol.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.formBindingSource)).EndInit();
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public void Bind(Company c)
        {
            // Replacing the type-only DataSource with an instance keeps the "Id" (code) binding of
            // quarofenTextBox1 and makes it show and edit that company. Passing another company
            // rebinds the same controls.
            this.formBindingSource.DataSource = c;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
        }


    }
}
