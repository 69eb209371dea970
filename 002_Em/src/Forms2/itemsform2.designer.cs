using System.Windows.Forms;
using System.Drawing;

using EvriRio;
using EvriRio.Controls2;

namespace Em.Forms2 {
	public partial class ItemsForm2 : TabsForm {
		void InitializeComponent() {
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.rowColLayout1 = new EvriRio.Controls2.RowColLayout();
			this.quarofenTextBox77 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox76 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel71 = new EvriRio.QuarofenLabel();
			this.quarofenLabel70 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox75 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel69 = new EvriRio.QuarofenLabel();
			this.quarofenLabel21 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox28 = new EvriRio.QuarofenTextBox();
			this.quarofenButton2 = new EvriRio.QuarofenButton();
			this.quarofenDropDownList1 = new EvriRio.QuarofenDropDownList();
			this.quarofenLabel56 = new EvriRio.QuarofenLabel();
			this.quarofenLabel55 = new EvriRio.QuarofenLabel();
			this.quarofenLabel53 = new EvriRio.QuarofenLabel();
			this.quarofenLabel9 = new EvriRio.QuarofenLabel();
			this.quarofenLabel8 = new EvriRio.QuarofenLabel();
			this.quarofenLabel7 = new EvriRio.QuarofenLabel();
			this.quarofenLabel10 = new EvriRio.QuarofenLabel();
			this.quarofenLabel39 = new EvriRio.QuarofenLabel();
			this.quarofenLabel3 = new EvriRio.QuarofenLabel();
			this.quarofenLabel57 = new EvriRio.QuarofenLabel();
			this.quarofenLabel4 = new EvriRio.QuarofenLabel();
			this.quarofenLabel11 = new EvriRio.QuarofenLabel();
			this.quarofenLabel50 = new EvriRio.QuarofenLabel();
			this.quarofenLabel54 = new EvriRio.QuarofenLabel();
			this.quarofenLabel52 = new EvriRio.QuarofenLabel();
			this.quarofenLabel51 = new EvriRio.QuarofenLabel();
			this.quarofenLabel48 = new EvriRio.QuarofenLabel();
			this.quarofenLabel6 = new EvriRio.QuarofenLabel();
			this.quarofenLabel72 = new EvriRio.QuarofenLabel();
			this.quarofenLabel5 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox64 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox61 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox70 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox14 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox69 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox67 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox7 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox6 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox71 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox8 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox63 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox68 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox66 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox5 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox65 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox60 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox15 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox81 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox13 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox80 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox12 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox11 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox79 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox78 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox4 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox3 = new EvriRio.QuarofenTextBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.rowColLayout2 = new EvriRio.Controls2.RowColLayout();
			this.quarofenTextBox59 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox57 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox58 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox56 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox55 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel47 = new EvriRio.QuarofenLabel();
			this.quarofenLabel46 = new EvriRio.QuarofenLabel();
			this.quarofenLabel41 = new EvriRio.QuarofenLabel();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.rowColLayout6 = new EvriRio.Controls2.RowColLayout();
			this.quarofenLabel68 = new EvriRio.QuarofenLabel();
			this.quarofenDropDownList2 = new EvriRio.QuarofenDropDownList();
			this.quarofenTextBox43 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel30 = new EvriRio.QuarofenLabel();
			this.quarofenLabel66 = new EvriRio.QuarofenLabel();
			this.quarofenLabel65 = new EvriRio.QuarofenLabel();
			this.quarofenLabel31 = new EvriRio.QuarofenLabel();
			this.quarofenLabel32 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox37 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox38 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox39 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox40 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox41 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox42 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel67 = new EvriRio.QuarofenLabel();
			this.quarofenLabel33 = new EvriRio.QuarofenLabel();
			this.quarofenLabel34 = new EvriRio.QuarofenLabel();
			this.quarofenLabel49 = new EvriRio.QuarofenLabel();
			this.quarofenLabel28 = new EvriRio.QuarofenLabel();
			this.quarofenLabel25 = new EvriRio.QuarofenLabel();
			this.quarofenLabel26 = new EvriRio.QuarofenLabel();
			this.quarofenLabel27 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox44 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox35 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox74 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox62 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox32 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox33 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox34 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel1 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox1 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel2 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox2 = new EvriRio.QuarofenTextBox();
			this.quarofenButton1 = new EvriRio.QuarofenButton();
			this.tabPage8 = new System.Windows.Forms.TabPage();
			this.rowColLayout8 = new EvriRio.Controls2.RowColLayout();
			this.quarofenGrid1 = new EvriRio.QuarofenGrid();
			this.quarofenLabel13 = new EvriRio.QuarofenLabel();
			this.quarofenLabel63 = new EvriRio.QuarofenLabel();
			this.quarofenLabel16 = new EvriRio.QuarofenLabel();
			this.quarofenLabel15 = new EvriRio.QuarofenLabel();
			this.quarofenLabel43 = new EvriRio.QuarofenLabel();
			this.quarofenLabel42 = new EvriRio.QuarofenLabel();
			this.quarofenLabel29 = new EvriRio.QuarofenLabel();
			this.quarofenLabel14 = new EvriRio.QuarofenLabel();
			this.quarofenLabel18 = new EvriRio.QuarofenLabel();
			this.quarofenLabel17 = new EvriRio.QuarofenLabel();
			this.quarofenLabel19 = new EvriRio.QuarofenLabel();
			this.quarofenLabel62 = new EvriRio.QuarofenLabel();
			this.quarofenLabel61 = new EvriRio.QuarofenLabel();
			this.quarofenLabel60 = new EvriRio.QuarofenLabel();
			this.quarofenLabel59 = new EvriRio.QuarofenLabel();
			this.quarofenLabel58 = new EvriRio.QuarofenLabel();
			this.quarofenLabel12 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox22 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox21 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox18 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox20 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox17 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox19 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox16 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox10 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox72 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox25 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox24 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox27 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox52 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox51 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox36 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox26 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox23 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox9 = new EvriRio.QuarofenTextBox();
			this.tabPage9 = new System.Windows.Forms.TabPage();
			this.rowColLayout7 = new EvriRio.Controls2.RowColLayout();
			this.quarofenLabel64 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox73 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel24 = new EvriRio.QuarofenLabel();
			this.quarofenLabel44 = new EvriRio.QuarofenLabel();
			this.quarofenLabel45 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox53 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox54 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel22 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox31 = new EvriRio.QuarofenTextBox();
			this.quarofenLabel35 = new EvriRio.QuarofenLabel();
			this.quarofenLabel38 = new EvriRio.QuarofenLabel();
			this.quarofenLabel40 = new EvriRio.QuarofenLabel();
			this.quarofenLabel37 = new EvriRio.QuarofenLabel();
			this.quarofenLabel36 = new EvriRio.QuarofenLabel();
			this.quarofenLabel23 = new EvriRio.QuarofenLabel();
			this.quarofenTextBox29 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox46 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox45 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox50 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox49 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox48 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox47 = new EvriRio.QuarofenTextBox();
			this.quarofenTextBox30 = new EvriRio.QuarofenTextBox();
			this.quarofenGrid2 = new EvriRio.QuarofenGrid();
			this.quarofenLabel20 = new EvriRio.QuarofenLabel();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.customFieldsLayout = new EvriRio.Controls2.RowColLayout();
			this.tabs.SuspendLayout();
			this.header.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.rowColLayout1.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.rowColLayout2.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.rowColLayout6.SuspendLayout();
			this.tabPage8.SuspendLayout();
			this.rowColLayout8.SuspendLayout();
			this.tabPage9.SuspendLayout();
			this.rowColLayout7.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabs
			// 
			this.tabs.Controls.Add(this.tabPage1);
			this.tabs.Controls.Add(this.tabPage8);
			this.tabs.Controls.Add(this.tabPage9);
			this.tabs.Controls.Add(this.tabPage4);
			this.tabs.Controls.Add(this.tabPage2);
			this.tabs.Controls.Add(this.tabPage3);
			this.tabs.Location = new System.Drawing.Point(9, 40);
			this.tabs.Size = new System.Drawing.Size(769, 411);
			// 
			// header
			// 
			this.header.Controls.Add(this.quarofenButton1);
			this.header.Controls.Add(this.quarofenTextBox2);
			this.header.Controls.Add(this.quarofenTextBox1);
			this.header.Controls.Add(this.quarofenLabel2);
			this.header.Controls.Add(this.quarofenLabel1);
			this.header.Location = new System.Drawing.Point(9, 8);
			this.header.Size = new System.Drawing.Size(769, 24);
			// 
			// footer
			// 
			this.footer.Location = new System.Drawing.Point(9, 427);
			this.footer.Size = new System.Drawing.Size(769, 24);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.rowColLayout1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(8);
			this.tabPage1.Size = new System.Drawing.Size(761, 385);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Γενικά";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// rowColLayout1
			// 
			this.rowColLayout1.Controls.Add(this.quarofenTextBox77);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox76);
			this.rowColLayout1.Controls.Add(this.quarofenLabel71);
			this.rowColLayout1.Controls.Add(this.quarofenLabel70);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox75);
			this.rowColLayout1.Controls.Add(this.quarofenLabel69);
			this.rowColLayout1.Controls.Add(this.quarofenLabel21);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox28);
			this.rowColLayout1.Controls.Add(this.quarofenButton2);
			this.rowColLayout1.Controls.Add(this.quarofenDropDownList1);
			this.rowColLayout1.Controls.Add(this.quarofenLabel56);
			this.rowColLayout1.Controls.Add(this.quarofenLabel55);
			this.rowColLayout1.Controls.Add(this.quarofenLabel53);
			this.rowColLayout1.Controls.Add(this.quarofenLabel9);
			this.rowColLayout1.Controls.Add(this.quarofenLabel8);
			this.rowColLayout1.Controls.Add(this.quarofenLabel7);
			this.rowColLayout1.Controls.Add(this.quarofenLabel10);
			this.rowColLayout1.Controls.Add(this.quarofenLabel39);
			this.rowColLayout1.Controls.Add(this.quarofenLabel3);
			this.rowColLayout1.Controls.Add(this.quarofenLabel57);
			this.rowColLayout1.Controls.Add(this.quarofenLabel4);
			this.rowColLayout1.Controls.Add(this.quarofenLabel11);
			this.rowColLayout1.Controls.Add(this.quarofenLabel50);
			this.rowColLayout1.Controls.Add(this.quarofenLabel54);
			this.rowColLayout1.Controls.Add(this.quarofenLabel52);
			this.rowColLayout1.Controls.Add(this.quarofenLabel51);
			this.rowColLayout1.Controls.Add(this.quarofenLabel48);
			this.rowColLayout1.Controls.Add(this.quarofenLabel6);
			this.rowColLayout1.Controls.Add(this.quarofenLabel72);
			this.rowColLayout1.Controls.Add(this.quarofenLabel5);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox64);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox61);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox70);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox14);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox69);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox67);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox7);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox6);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox71);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox8);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox63);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox68);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox66);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox5);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox65);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox60);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox15);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox81);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox13);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox80);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox12);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox11);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox79);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox78);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox4);
			this.rowColLayout1.Controls.Add(this.quarofenTextBox3);
			this.rowColLayout1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rowColLayout1.Location = new System.Drawing.Point(8, 8);
			this.rowColLayout1.Name = "rowColLayout1";
			this.rowColLayout1.Size = new System.Drawing.Size(745, 369);
			this.rowColLayout1.StretchHorizontally = true;
			this.rowColLayout1.StretchVertically = false;
			this.rowColLayout1.TabIndex = 0;
			// 
			// quarofenTextBox77
			// 
			this.quarofenTextBox77.AllowEdit = false;
			this.quarofenTextBox77.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox77.GridCellBehaviour = false;
			this.quarofenTextBox77.Location = new System.Drawing.Point(516, 345);
			this.quarofenTextBox77.MemoEditBehaviour = false;
			this.quarofenTextBox77.Multiline = true;
			this.quarofenTextBox77.Name = "quarofenTextBox77";
			this.quarofenTextBox77.ReadOnly = true;
			this.quarofenTextBox77.Size = new System.Drawing.Size(83, 20);
			this.quarofenTextBox77.TabIndex = 19;
			this.quarofenTextBox77.TabStop = false;
			this.quarofenTextBox77.WordWrap = false;
			// 
			// quarofenTextBox76
			// 
			this.quarofenTextBox76.AllowEdit = false;
			this.quarofenTextBox76.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox76.GridCellBehaviour = false;
			this.quarofenTextBox76.Location = new System.Drawing.Point(288, 345);
			this.quarofenTextBox76.MemoEditBehaviour = false;
			this.quarofenTextBox76.Multiline = true;
			this.quarofenTextBox76.Name = "quarofenTextBox76";
			this.quarofenTextBox76.ReadOnly = true;
			this.quarofenTextBox76.Size = new System.Drawing.Size(83, 20);
			this.quarofenTextBox76.TabIndex = 20;
			this.quarofenTextBox76.TabStop = false;
			this.quarofenTextBox76.WordWrap = false;
			// 
			// quarofenLabel71
			// 
			this.quarofenLabel71.AutoEllipsis = true;
			this.quarofenLabel71.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel71.Bold = false;
			this.quarofenLabel71.DebugLayout = false;
			this.quarofenLabel71.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel71.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel71.Location = new System.Drawing.Point(420, 345);
			this.quarofenLabel71.Name = "quarofenLabel71";
			this.quarofenLabel71.Reverse = false;
			this.quarofenLabel71.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel71.TabIndex = 17;
			this.quarofenLabel71.Text = "Αξία πώλησης";
			this.quarofenLabel71.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel70
			// 
			this.quarofenLabel70.AutoEllipsis = true;
			this.quarofenLabel70.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel70.Bold = false;
			this.quarofenLabel70.DebugLayout = false;
			this.quarofenLabel70.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel70.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel70.Location = new System.Drawing.Point(192, 345);
			this.quarofenLabel70.Name = "quarofenLabel70";
			this.quarofenLabel70.Reverse = false;
			this.quarofenLabel70.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel70.TabIndex = 18;
			this.quarofenLabel70.Text = "Αξία υπολοίπου";
			this.quarofenLabel70.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox75
			// 
			this.quarofenTextBox75.AllowEdit = false;
			this.quarofenTextBox75.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox75.GridCellBehaviour = false;
			this.quarofenTextBox75.Location = new System.Drawing.Point(60, 345);
			this.quarofenTextBox75.MemoEditBehaviour = false;
			this.quarofenTextBox75.Multiline = true;
			this.quarofenTextBox75.Name = "quarofenTextBox75";
			this.quarofenTextBox75.ReadOnly = true;
			this.quarofenTextBox75.Size = new System.Drawing.Size(83, 20);
			this.quarofenTextBox75.TabIndex = 16;
			this.quarofenTextBox75.TabStop = false;
			this.quarofenTextBox75.WordWrap = false;
			// 
			// quarofenLabel69
			// 
			this.quarofenLabel69.AutoEllipsis = true;
			this.quarofenLabel69.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel69.Bold = false;
			this.quarofenLabel69.DebugLayout = false;
			this.quarofenLabel69.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel69.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel69.Location = new System.Drawing.Point(0, 345);
			this.quarofenLabel69.Name = "quarofenLabel69";
			this.quarofenLabel69.Reverse = false;
			this.quarofenLabel69.Size = new System.Drawing.Size(59, 20);
			this.quarofenLabel69.TabIndex = 15;
			this.quarofenLabel69.Text = "Υπόλοιπο";
			this.quarofenLabel69.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel21
			// 
			this.quarofenLabel21.AutoEllipsis = true;
			this.quarofenLabel21.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel21.Bold = false;
			this.quarofenLabel21.DebugLayout = false;
			this.quarofenLabel21.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel21.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel21.Location = new System.Drawing.Point(504, 92);
			this.quarofenLabel21.Name = "quarofenLabel21";
			this.quarofenLabel21.Reverse = false;
			this.quarofenLabel21.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel21.TabIndex = 14;
			this.quarofenLabel21.Text = "Επιβάρυνση %";
			this.quarofenLabel21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox28
			// 
			this.quarofenTextBox28.AllowEdit = true;
			this.quarofenTextBox28.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox28.GridCellBehaviour = false;
			this.quarofenTextBox28.Location = new System.Drawing.Point(612, 92);
			this.quarofenTextBox28.MemoEditBehaviour = false;
			this.quarofenTextBox28.Multiline = true;
			this.quarofenTextBox28.Name = "quarofenTextBox28";
			this.quarofenTextBox28.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox28.TabIndex = 13;
			this.quarofenTextBox28.WordWrap = false;
			// 
			// quarofenButton2
			// 
			this.quarofenButton2.BackColor = System.Drawing.SystemColors.Control;
			this.quarofenButton2.Location = new System.Drawing.Point(360, 184);
			this.quarofenButton2.Name = "quarofenButton2";
			this.quarofenButton2.Size = new System.Drawing.Size(23, 20);
			this.quarofenButton2.TabIndex = 5;
			this.quarofenButton2.Text = "...";
			this.quarofenButton2.UseVisualStyleBackColor = false;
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
			this.quarofenDropDownList1.Location = new System.Drawing.Point(108, 0);
			this.quarofenDropDownList1.MaxDropDownItems = 12;
			this.quarofenDropDownList1.Name = "quarofenDropDownList1";
			this.quarofenDropDownList1.Size = new System.Drawing.Size(143, 19);
			this.quarofenDropDownList1.TabIndex = 4;
			// 
			// quarofenLabel56
			// 
			this.quarofenLabel56.AutoEllipsis = true;
			this.quarofenLabel56.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel56.Bold = false;
			this.quarofenLabel56.DebugLayout = false;
			this.quarofenLabel56.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel56.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel56.Location = new System.Drawing.Point(504, 138);
			this.quarofenLabel56.Name = "quarofenLabel56";
			this.quarofenLabel56.Reverse = false;
			this.quarofenLabel56.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel56.TabIndex = 3;
			this.quarofenLabel56.Text = "Σελίδα";
			this.quarofenLabel56.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel55
			// 
			this.quarofenLabel55.AutoEllipsis = true;
			this.quarofenLabel55.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel55.Bold = false;
			this.quarofenLabel55.DebugLayout = false;
			this.quarofenLabel55.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel55.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel55.Location = new System.Drawing.Point(504, 115);
			this.quarofenLabel55.Name = "quarofenLabel55";
			this.quarofenLabel55.Reverse = false;
			this.quarofenLabel55.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel55.TabIndex = 3;
			this.quarofenLabel55.Text = "Ράφι";
			this.quarofenLabel55.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel53
			// 
			this.quarofenLabel53.AutoEllipsis = true;
			this.quarofenLabel53.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel53.Bold = false;
			this.quarofenLabel53.DebugLayout = false;
			this.quarofenLabel53.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel53.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel53.Location = new System.Drawing.Point(504, 69);
			this.quarofenLabel53.Name = "quarofenLabel53";
			this.quarofenLabel53.Reverse = false;
			this.quarofenLabel53.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel53.TabIndex = 3;
			this.quarofenLabel53.Text = "Intrastat";
			this.quarofenLabel53.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel9
			// 
			this.quarofenLabel9.AutoEllipsis = true;
			this.quarofenLabel9.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel9.Bold = false;
			this.quarofenLabel9.DebugLayout = false;
			this.quarofenLabel9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel9.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel9.Location = new System.Drawing.Point(504, 46);
			this.quarofenLabel9.Name = "quarofenLabel9";
			this.quarofenLabel9.Reverse = false;
			this.quarofenLabel9.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel9.TabIndex = 3;
			this.quarofenLabel9.Text = "Συσχέτισης";
			this.quarofenLabel9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel8
			// 
			this.quarofenLabel8.AutoEllipsis = true;
			this.quarofenLabel8.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel8.Bold = false;
			this.quarofenLabel8.DebugLayout = false;
			this.quarofenLabel8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel8.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel8.Location = new System.Drawing.Point(504, 23);
			this.quarofenLabel8.Name = "quarofenLabel8";
			this.quarofenLabel8.Reverse = false;
			this.quarofenLabel8.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel8.TabIndex = 3;
			this.quarofenLabel8.Text = "BarCode";
			this.quarofenLabel8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel7
			// 
			this.quarofenLabel7.AutoEllipsis = true;
			this.quarofenLabel7.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel7.Bold = false;
			this.quarofenLabel7.DebugLayout = false;
			this.quarofenLabel7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel7.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel7.Location = new System.Drawing.Point(504, 0);
			this.quarofenLabel7.Name = "quarofenLabel7";
			this.quarofenLabel7.Reverse = false;
			this.quarofenLabel7.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel7.TabIndex = 3;
			this.quarofenLabel7.Text = "Κωδικός 2";
			this.quarofenLabel7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel10
			// 
			this.quarofenLabel10.AutoEllipsis = true;
			this.quarofenLabel10.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel10.Bold = false;
			this.quarofenLabel10.DebugLayout = false;
			this.quarofenLabel10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel10.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel10.Location = new System.Drawing.Point(0, 0);
			this.quarofenLabel10.Name = "quarofenLabel10";
			this.quarofenLabel10.Reverse = false;
			this.quarofenLabel10.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel10.TabIndex = 3;
			this.quarofenLabel10.Text = "Τύπος";
			this.quarofenLabel10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel39
			// 
			this.quarofenLabel39.AutoEllipsis = true;
			this.quarofenLabel39.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel39.Bold = false;
			this.quarofenLabel39.DebugLayout = false;
			this.quarofenLabel39.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel39.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel39.Location = new System.Drawing.Point(0, 46);
			this.quarofenLabel39.Name = "quarofenLabel39";
			this.quarofenLabel39.Reverse = false;
			this.quarofenLabel39.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel39.TabIndex = 3;
			this.quarofenLabel39.Text = "Φ.Π.Α. (μειωμένο)";
			this.quarofenLabel39.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel3
			// 
			this.quarofenLabel3.AutoEllipsis = true;
			this.quarofenLabel3.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel3.Bold = false;
			this.quarofenLabel3.DebugLayout = false;
			this.quarofenLabel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel3.Location = new System.Drawing.Point(0, 23);
			this.quarofenLabel3.Name = "quarofenLabel3";
			this.quarofenLabel3.Reverse = false;
			this.quarofenLabel3.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel3.TabIndex = 3;
			this.quarofenLabel3.Text = "Φ.Π.Α.";
			this.quarofenLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel57
			// 
			this.quarofenLabel57.AutoEllipsis = true;
			this.quarofenLabel57.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel57.Bold = false;
			this.quarofenLabel57.DebugLayout = false;
			this.quarofenLabel57.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel57.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel57.Location = new System.Drawing.Point(0, 184);
			this.quarofenLabel57.Name = "quarofenLabel57";
			this.quarofenLabel57.Reverse = false;
			this.quarofenLabel57.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel57.TabIndex = 3;
			this.quarofenLabel57.Text = "Ιστοσελίδα";
			this.quarofenLabel57.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel4
			// 
			this.quarofenLabel4.AutoEllipsis = true;
			this.quarofenLabel4.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel4.Bold = false;
			this.quarofenLabel4.DebugLayout = false;
			this.quarofenLabel4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel4.Location = new System.Drawing.Point(0, 161);
			this.quarofenLabel4.Name = "quarofenLabel4";
			this.quarofenLabel4.Reverse = false;
			this.quarofenLabel4.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel4.TabIndex = 3;
			this.quarofenLabel4.Text = "Ξένη περιγραφή";
			this.quarofenLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel11
			// 
			this.quarofenLabel11.AutoEllipsis = true;
			this.quarofenLabel11.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel11.Bold = false;
			this.quarofenLabel11.DebugLayout = false;
			this.quarofenLabel11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel11.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel11.Location = new System.Drawing.Point(0, 138);
			this.quarofenLabel11.Name = "quarofenLabel11";
			this.quarofenLabel11.Reverse = false;
			this.quarofenLabel11.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel11.TabIndex = 3;
			this.quarofenLabel11.Text = "Δεκαδικά";
			this.quarofenLabel11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel50
			// 
			this.quarofenLabel50.AutoEllipsis = true;
			this.quarofenLabel50.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel50.Bold = false;
			this.quarofenLabel50.DebugLayout = false;
			this.quarofenLabel50.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel50.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel50.Location = new System.Drawing.Point(0, 230);
			this.quarofenLabel50.Name = "quarofenLabel50";
			this.quarofenLabel50.Reverse = false;
			this.quarofenLabel50.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel50.TabIndex = 3;
			this.quarofenLabel50.Text = "ΣΚΚ Λιανικής";
			this.quarofenLabel50.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel54
			// 
			this.quarofenLabel54.AutoEllipsis = true;
			this.quarofenLabel54.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel54.Bold = false;
			this.quarofenLabel54.DebugLayout = false;
			this.quarofenLabel54.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel54.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel54.Location = new System.Drawing.Point(504, 184);
			this.quarofenLabel54.Name = "quarofenLabel54";
			this.quarofenLabel54.Reverse = false;
			this.quarofenLabel54.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel54.TabIndex = 3;
			this.quarofenLabel54.Text = "Κωδ. ΓΛ αγορών";
			this.quarofenLabel54.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel52
			// 
			this.quarofenLabel52.AutoEllipsis = true;
			this.quarofenLabel52.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel52.Bold = false;
			this.quarofenLabel52.DebugLayout = false;
			this.quarofenLabel52.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel52.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel52.Location = new System.Drawing.Point(504, 207);
			this.quarofenLabel52.Name = "quarofenLabel52";
			this.quarofenLabel52.Reverse = false;
			this.quarofenLabel52.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel52.TabIndex = 3;
			this.quarofenLabel52.Text = "Κωδ. ΓΛ πωλήσεων";
			this.quarofenLabel52.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel51
			// 
			this.quarofenLabel51.AutoEllipsis = true;
			this.quarofenLabel51.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel51.Bold = false;
			this.quarofenLabel51.DebugLayout = false;
			this.quarofenLabel51.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel51.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel51.Location = new System.Drawing.Point(504, 230);
			this.quarofenLabel51.Name = "quarofenLabel51";
			this.quarofenLabel51.Reverse = false;
			this.quarofenLabel51.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel51.TabIndex = 3;
			this.quarofenLabel51.Text = "Δασμ/κή κλάση";
			this.quarofenLabel51.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel48
			// 
			this.quarofenLabel48.AutoEllipsis = true;
			this.quarofenLabel48.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel48.Bold = false;
			this.quarofenLabel48.DebugLayout = false;
			this.quarofenLabel48.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel48.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel48.Location = new System.Drawing.Point(0, 207);
			this.quarofenLabel48.Name = "quarofenLabel48";
			this.quarofenLabel48.Reverse = false;
			this.quarofenLabel48.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel48.TabIndex = 3;
			this.quarofenLabel48.Text = "ΣΚΚ Χονδρικής";
			this.quarofenLabel48.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel6
			// 
			this.quarofenLabel6.AutoEllipsis = true;
			this.quarofenLabel6.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel6.Bold = false;
			this.quarofenLabel6.DebugLayout = false;
			this.quarofenLabel6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel6.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel6.Location = new System.Drawing.Point(0, 115);
			this.quarofenLabel6.Name = "quarofenLabel6";
			this.quarofenLabel6.Reverse = false;
			this.quarofenLabel6.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel6.TabIndex = 3;
			this.quarofenLabel6.Text = "Μον. μέτρησης";
			this.quarofenLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel72
			// 
			this.quarofenLabel72.AutoEllipsis = true;
			this.quarofenLabel72.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel72.Bold = false;
			this.quarofenLabel72.DebugLayout = false;
			this.quarofenLabel72.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel72.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel72.Location = new System.Drawing.Point(0, 69);
			this.quarofenLabel72.Name = "quarofenLabel72";
			this.quarofenLabel72.Reverse = false;
			this.quarofenLabel72.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel72.TabIndex = 3;
			this.quarofenLabel72.Text = "Ομάδα";
			this.quarofenLabel72.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel5
			// 
			this.quarofenLabel5.AutoEllipsis = true;
			this.quarofenLabel5.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel5.Bold = false;
			this.quarofenLabel5.DebugLayout = false;
			this.quarofenLabel5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel5.Location = new System.Drawing.Point(0, 92);
			this.quarofenLabel5.Name = "quarofenLabel5";
			this.quarofenLabel5.Reverse = false;
			this.quarofenLabel5.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel5.TabIndex = 3;
			this.quarofenLabel5.Text = "Κατηγορία";
			this.quarofenLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox64
			// 
			this.quarofenTextBox64.AllowEdit = false;
			this.quarofenTextBox64.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox64.GridCellBehaviour = false;
			this.quarofenTextBox64.Location = new System.Drawing.Point(156, 230);
			this.quarofenTextBox64.MemoEditBehaviour = false;
			this.quarofenTextBox64.Multiline = true;
			this.quarofenTextBox64.Name = "quarofenTextBox64";
			this.quarofenTextBox64.ReadOnly = true;
			this.quarofenTextBox64.Size = new System.Drawing.Size(263, 20);
			this.quarofenTextBox64.TabIndex = 2;
			this.quarofenTextBox64.TabStop = false;
			this.quarofenTextBox64.WordWrap = false;
			// 
			// quarofenTextBox61
			// 
			this.quarofenTextBox61.AllowEdit = false;
			this.quarofenTextBox61.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox61.GridCellBehaviour = false;
			this.quarofenTextBox61.Location = new System.Drawing.Point(156, 207);
			this.quarofenTextBox61.MemoEditBehaviour = false;
			this.quarofenTextBox61.Multiline = true;
			this.quarofenTextBox61.Name = "quarofenTextBox61";
			this.quarofenTextBox61.ReadOnly = true;
			this.quarofenTextBox61.Size = new System.Drawing.Size(263, 20);
			this.quarofenTextBox61.TabIndex = 2;
			this.quarofenTextBox61.TabStop = false;
			this.quarofenTextBox61.WordWrap = false;
			// 
			// quarofenTextBox70
			// 
			this.quarofenTextBox70.AllowEdit = true;
			this.quarofenTextBox70.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox70.GridCellBehaviour = false;
			this.quarofenTextBox70.Location = new System.Drawing.Point(612, 138);
			this.quarofenTextBox70.MemoEditBehaviour = false;
			this.quarofenTextBox70.Multiline = true;
			this.quarofenTextBox70.Name = "quarofenTextBox70";
			this.quarofenTextBox70.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox70.TabIndex = 2;
			this.quarofenTextBox70.WordWrap = false;
			// 
			// quarofenTextBox14
			// 
			this.quarofenTextBox14.AllowEdit = false;
			this.quarofenTextBox14.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox14.GridCellBehaviour = false;
			this.quarofenTextBox14.Location = new System.Drawing.Point(156, 115);
			this.quarofenTextBox14.MemoEditBehaviour = false;
			this.quarofenTextBox14.Multiline = true;
			this.quarofenTextBox14.Name = "quarofenTextBox14";
			this.quarofenTextBox14.ReadOnly = true;
			this.quarofenTextBox14.Size = new System.Drawing.Size(263, 20);
			this.quarofenTextBox14.TabIndex = 2;
			this.quarofenTextBox14.TabStop = false;
			this.quarofenTextBox14.WordWrap = false;
			// 
			// quarofenTextBox69
			// 
			this.quarofenTextBox69.AllowEdit = true;
			this.quarofenTextBox69.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox69.GridCellBehaviour = false;
			this.quarofenTextBox69.Location = new System.Drawing.Point(612, 115);
			this.quarofenTextBox69.MemoEditBehaviour = false;
			this.quarofenTextBox69.Multiline = true;
			this.quarofenTextBox69.Name = "quarofenTextBox69";
			this.quarofenTextBox69.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox69.TabIndex = 2;
			this.quarofenTextBox69.WordWrap = false;
			// 
			// quarofenTextBox67
			// 
			this.quarofenTextBox67.AllowEdit = true;
			this.quarofenTextBox67.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox67.GridCellBehaviour = false;
			this.quarofenTextBox67.Location = new System.Drawing.Point(612, 69);
			this.quarofenTextBox67.MemoEditBehaviour = false;
			this.quarofenTextBox67.Multiline = true;
			this.quarofenTextBox67.Name = "quarofenTextBox67";
			this.quarofenTextBox67.Size = new System.Drawing.Size(131, 20);
			this.quarofenTextBox67.TabIndex = 2;
			this.quarofenTextBox67.WordWrap = false;
			// 
			// quarofenTextBox7
			// 
			this.quarofenTextBox7.AllowEdit = true;
			this.quarofenTextBox7.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox7.GridCellBehaviour = false;
			this.quarofenTextBox7.Location = new System.Drawing.Point(612, 46);
			this.quarofenTextBox7.MemoEditBehaviour = false;
			this.quarofenTextBox7.Multiline = true;
			this.quarofenTextBox7.Name = "quarofenTextBox7";
			this.quarofenTextBox7.Size = new System.Drawing.Size(131, 20);
			this.quarofenTextBox7.TabIndex = 2;
			this.quarofenTextBox7.WordWrap = false;
			// 
			// quarofenTextBox6
			// 
			this.quarofenTextBox6.AllowEdit = true;
			this.quarofenTextBox6.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox6.GridCellBehaviour = false;
			this.quarofenTextBox6.Location = new System.Drawing.Point(612, 23);
			this.quarofenTextBox6.MemoEditBehaviour = false;
			this.quarofenTextBox6.Multiline = true;
			this.quarofenTextBox6.Name = "quarofenTextBox6";
			this.quarofenTextBox6.Size = new System.Drawing.Size(131, 20);
			this.quarofenTextBox6.TabIndex = 2;
			this.quarofenTextBox6.WordWrap = false;
			// 
			// quarofenTextBox71
			// 
			this.quarofenTextBox71.AllowEdit = true;
			this.quarofenTextBox71.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox71.GridCellBehaviour = false;
			this.quarofenTextBox71.Location = new System.Drawing.Point(108, 184);
			this.quarofenTextBox71.MemoEditBehaviour = false;
			this.quarofenTextBox71.Multiline = true;
			this.quarofenTextBox71.Name = "quarofenTextBox71";
			this.quarofenTextBox71.Size = new System.Drawing.Size(251, 20);
			this.quarofenTextBox71.TabIndex = 2;
			this.quarofenTextBox71.WordWrap = false;
			// 
			// quarofenTextBox8
			// 
			this.quarofenTextBox8.AllowEdit = true;
			this.quarofenTextBox8.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox8.GridCellBehaviour = false;
			this.quarofenTextBox8.Location = new System.Drawing.Point(108, 161);
			this.quarofenTextBox8.MemoEditBehaviour = false;
			this.quarofenTextBox8.Multiline = true;
			this.quarofenTextBox8.Name = "quarofenTextBox8";
			this.quarofenTextBox8.Size = new System.Drawing.Size(251, 20);
			this.quarofenTextBox8.TabIndex = 2;
			this.quarofenTextBox8.WordWrap = false;
			// 
			// quarofenTextBox63
			// 
			this.quarofenTextBox63.AllowEdit = true;
			this.quarofenTextBox63.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox63.GridCellBehaviour = false;
			this.quarofenTextBox63.Location = new System.Drawing.Point(108, 230);
			this.quarofenTextBox63.MemoEditBehaviour = false;
			this.quarofenTextBox63.Multiline = true;
			this.quarofenTextBox63.Name = "quarofenTextBox63";
			this.quarofenTextBox63.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox63.TabIndex = 2;
			this.quarofenTextBox63.WordWrap = false;
			// 
			// quarofenTextBox68
			// 
			this.quarofenTextBox68.AllowEdit = true;
			this.quarofenTextBox68.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox68.GridCellBehaviour = false;
			this.quarofenTextBox68.Location = new System.Drawing.Point(612, 184);
			this.quarofenTextBox68.MemoEditBehaviour = false;
			this.quarofenTextBox68.Multiline = true;
			this.quarofenTextBox68.Name = "quarofenTextBox68";
			this.quarofenTextBox68.Size = new System.Drawing.Size(131, 20);
			this.quarofenTextBox68.TabIndex = 2;
			this.quarofenTextBox68.WordWrap = false;
			// 
			// quarofenTextBox66
			// 
			this.quarofenTextBox66.AllowEdit = true;
			this.quarofenTextBox66.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox66.GridCellBehaviour = false;
			this.quarofenTextBox66.Location = new System.Drawing.Point(612, 207);
			this.quarofenTextBox66.MemoEditBehaviour = false;
			this.quarofenTextBox66.Multiline = true;
			this.quarofenTextBox66.Name = "quarofenTextBox66";
			this.quarofenTextBox66.Size = new System.Drawing.Size(131, 20);
			this.quarofenTextBox66.TabIndex = 2;
			this.quarofenTextBox66.WordWrap = false;
			// 
			// quarofenTextBox5
			// 
			this.quarofenTextBox5.AllowEdit = true;
			this.quarofenTextBox5.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox5.GridCellBehaviour = false;
			this.quarofenTextBox5.Location = new System.Drawing.Point(612, 0);
			this.quarofenTextBox5.MemoEditBehaviour = false;
			this.quarofenTextBox5.Multiline = true;
			this.quarofenTextBox5.Name = "quarofenTextBox5";
			this.quarofenTextBox5.Size = new System.Drawing.Size(131, 20);
			this.quarofenTextBox5.TabIndex = 2;
			this.quarofenTextBox5.WordWrap = false;
			// 
			// quarofenTextBox65
			// 
			this.quarofenTextBox65.AllowEdit = true;
			this.quarofenTextBox65.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox65.GridCellBehaviour = false;
			this.quarofenTextBox65.Location = new System.Drawing.Point(612, 230);
			this.quarofenTextBox65.MemoEditBehaviour = false;
			this.quarofenTextBox65.Multiline = true;
			this.quarofenTextBox65.Name = "quarofenTextBox65";
			this.quarofenTextBox65.Size = new System.Drawing.Size(131, 20);
			this.quarofenTextBox65.TabIndex = 2;
			this.quarofenTextBox65.WordWrap = false;
			// 
			// quarofenTextBox60
			// 
			this.quarofenTextBox60.AllowEdit = true;
			this.quarofenTextBox60.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox60.GridCellBehaviour = false;
			this.quarofenTextBox60.Location = new System.Drawing.Point(108, 207);
			this.quarofenTextBox60.MemoEditBehaviour = false;
			this.quarofenTextBox60.Multiline = true;
			this.quarofenTextBox60.Name = "quarofenTextBox60";
			this.quarofenTextBox60.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox60.TabIndex = 2;
			this.quarofenTextBox60.WordWrap = false;
			// 
			// quarofenTextBox15
			// 
			this.quarofenTextBox15.AllowEdit = true;
			this.quarofenTextBox15.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox15.GridCellBehaviour = false;
			this.quarofenTextBox15.Location = new System.Drawing.Point(108, 138);
			this.quarofenTextBox15.MemoEditBehaviour = false;
			this.quarofenTextBox15.Multiline = true;
			this.quarofenTextBox15.Name = "quarofenTextBox15";
			this.quarofenTextBox15.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox15.TabIndex = 2;
			this.quarofenTextBox15.WordWrap = false;
			// 
			// quarofenTextBox81
			// 
			this.quarofenTextBox81.AllowEdit = false;
			this.quarofenTextBox81.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox81.GridCellBehaviour = false;
			this.quarofenTextBox81.Location = new System.Drawing.Point(156, 69);
			this.quarofenTextBox81.MemoEditBehaviour = false;
			this.quarofenTextBox81.Multiline = true;
			this.quarofenTextBox81.Name = "quarofenTextBox81";
			this.quarofenTextBox81.ReadOnly = true;
			this.quarofenTextBox81.Size = new System.Drawing.Size(263, 20);
			this.quarofenTextBox81.TabIndex = 2;
			this.quarofenTextBox81.TabStop = false;
			this.quarofenTextBox81.WordWrap = false;
			// 
			// quarofenTextBox13
			// 
			this.quarofenTextBox13.AllowEdit = true;
			this.quarofenTextBox13.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox13.GridCellBehaviour = false;
			this.quarofenTextBox13.Location = new System.Drawing.Point(108, 115);
			this.quarofenTextBox13.MemoEditBehaviour = false;
			this.quarofenTextBox13.Multiline = true;
			this.quarofenTextBox13.Name = "quarofenTextBox13";
			this.quarofenTextBox13.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox13.TabIndex = 2;
			this.quarofenTextBox13.WordWrap = false;
			// 
			// quarofenTextBox80
			// 
			this.quarofenTextBox80.AllowEdit = true;
			this.quarofenTextBox80.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox80.GridCellBehaviour = false;
			this.quarofenTextBox80.Location = new System.Drawing.Point(108, 69);
			this.quarofenTextBox80.MemoEditBehaviour = false;
			this.quarofenTextBox80.Multiline = true;
			this.quarofenTextBox80.Name = "quarofenTextBox80";
			this.quarofenTextBox80.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox80.TabIndex = 2;
			this.quarofenTextBox80.WordWrap = false;
			// 
			// quarofenTextBox12
			// 
			this.quarofenTextBox12.AllowEdit = false;
			this.quarofenTextBox12.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox12.GridCellBehaviour = false;
			this.quarofenTextBox12.Location = new System.Drawing.Point(156, 92);
			this.quarofenTextBox12.MemoEditBehaviour = false;
			this.quarofenTextBox12.Multiline = true;
			this.quarofenTextBox12.Name = "quarofenTextBox12";
			this.quarofenTextBox12.ReadOnly = true;
			this.quarofenTextBox12.Size = new System.Drawing.Size(263, 20);
			this.quarofenTextBox12.TabIndex = 2;
			this.quarofenTextBox12.TabStop = false;
			this.quarofenTextBox12.WordWrap = false;
			// 
			// quarofenTextBox11
			// 
			this.quarofenTextBox11.AllowEdit = true;
			this.quarofenTextBox11.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox11.GridCellBehaviour = false;
			this.quarofenTextBox11.Location = new System.Drawing.Point(108, 92);
			this.quarofenTextBox11.MemoEditBehaviour = false;
			this.quarofenTextBox11.Multiline = true;
			this.quarofenTextBox11.Name = "quarofenTextBox11";
			this.quarofenTextBox11.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox11.TabIndex = 2;
			this.quarofenTextBox11.WordWrap = false;
			// 
			// quarofenTextBox79
			// 
			this.quarofenTextBox79.AllowEdit = false;
			this.quarofenTextBox79.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox79.GridCellBehaviour = false;
			this.quarofenTextBox79.Location = new System.Drawing.Point(156, 46);
			this.quarofenTextBox79.MemoEditBehaviour = false;
			this.quarofenTextBox79.Multiline = true;
			this.quarofenTextBox79.Name = "quarofenTextBox79";
			this.quarofenTextBox79.ReadOnly = true;
			this.quarofenTextBox79.Size = new System.Drawing.Size(263, 20);
			this.quarofenTextBox79.TabIndex = 2;
			this.quarofenTextBox79.TabStop = false;
			this.quarofenTextBox79.WordWrap = false;
			// 
			// quarofenTextBox78
			// 
			this.quarofenTextBox78.AllowEdit = true;
			this.quarofenTextBox78.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox78.GridCellBehaviour = false;
			this.quarofenTextBox78.Location = new System.Drawing.Point(108, 46);
			this.quarofenTextBox78.MemoEditBehaviour = false;
			this.quarofenTextBox78.Multiline = true;
			this.quarofenTextBox78.Name = "quarofenTextBox78";
			this.quarofenTextBox78.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox78.TabIndex = 2;
			this.quarofenTextBox78.WordWrap = false;
			// 
			// quarofenTextBox4
			// 
			this.quarofenTextBox4.AllowEdit = false;
			this.quarofenTextBox4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox4.GridCellBehaviour = false;
			this.quarofenTextBox4.Location = new System.Drawing.Point(156, 23);
			this.quarofenTextBox4.MemoEditBehaviour = false;
			this.quarofenTextBox4.Multiline = true;
			this.quarofenTextBox4.Name = "quarofenTextBox4";
			this.quarofenTextBox4.ReadOnly = true;
			this.quarofenTextBox4.Size = new System.Drawing.Size(263, 20);
			this.quarofenTextBox4.TabIndex = 2;
			this.quarofenTextBox4.TabStop = false;
			this.quarofenTextBox4.WordWrap = false;
			// 
			// quarofenTextBox3
			// 
			this.quarofenTextBox3.AllowEdit = true;
			this.quarofenTextBox3.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox3.GridCellBehaviour = false;
			this.quarofenTextBox3.Location = new System.Drawing.Point(108, 23);
			this.quarofenTextBox3.MemoEditBehaviour = false;
			this.quarofenTextBox3.Multiline = true;
			this.quarofenTextBox3.Name = "quarofenTextBox3";
			this.quarofenTextBox3.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox3.TabIndex = 2;
			this.quarofenTextBox3.WordWrap = false;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.rowColLayout2);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(8);
			this.tabPage3.Size = new System.Drawing.Size(761, 385);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Βοηθητικά";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// rowColLayout2
			// 
			this.rowColLayout2.Controls.Add(this.quarofenTextBox59);
			this.rowColLayout2.Controls.Add(this.quarofenTextBox57);
			this.rowColLayout2.Controls.Add(this.quarofenTextBox58);
			this.rowColLayout2.Controls.Add(this.quarofenTextBox56);
			this.rowColLayout2.Controls.Add(this.quarofenTextBox55);
			this.rowColLayout2.Controls.Add(this.quarofenLabel47);
			this.rowColLayout2.Controls.Add(this.quarofenLabel46);
			this.rowColLayout2.Controls.Add(this.quarofenLabel41);
			this.rowColLayout2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rowColLayout2.Location = new System.Drawing.Point(8, 8);
			this.rowColLayout2.Name = "rowColLayout2";
			this.rowColLayout2.Size = new System.Drawing.Size(745, 369);
			this.rowColLayout2.StretchHorizontally = true;
			this.rowColLayout2.StretchVertically = false;
			this.rowColLayout2.TabIndex = 0;
			// 
			// quarofenTextBox59
			// 
			this.quarofenTextBox59.AllowEdit = false;
			this.quarofenTextBox59.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.quarofenTextBox59.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox59.GridCellBehaviour = false;
			this.quarofenTextBox59.Location = new System.Drawing.Point(564, 347);
			this.quarofenTextBox59.MemoEditBehaviour = false;
			this.quarofenTextBox59.Multiline = true;
			this.quarofenTextBox59.Name = "quarofenTextBox59";
			this.quarofenTextBox59.ReadOnly = true;
			this.quarofenTextBox59.Size = new System.Drawing.Size(83, 20);
			this.quarofenTextBox59.TabIndex = 23;
			this.quarofenTextBox59.TabStop = false;
			this.quarofenTextBox59.WordWrap = false;
			// 
			// quarofenTextBox57
			// 
			this.quarofenTextBox57.AllowEdit = false;
			this.quarofenTextBox57.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.quarofenTextBox57.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox57.GridCellBehaviour = false;
			this.quarofenTextBox57.Location = new System.Drawing.Point(180, 347);
			this.quarofenTextBox57.MemoEditBehaviour = false;
			this.quarofenTextBox57.Multiline = true;
			this.quarofenTextBox57.Name = "quarofenTextBox57";
			this.quarofenTextBox57.ReadOnly = true;
			this.quarofenTextBox57.Size = new System.Drawing.Size(83, 20);
			this.quarofenTextBox57.TabIndex = 23;
			this.quarofenTextBox57.TabStop = false;
			this.quarofenTextBox57.WordWrap = false;
			// 
			// quarofenTextBox58
			// 
			this.quarofenTextBox58.AllowEdit = false;
			this.quarofenTextBox58.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.quarofenTextBox58.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox58.GridCellBehaviour = false;
			this.quarofenTextBox58.Location = new System.Drawing.Point(480, 347);
			this.quarofenTextBox58.MemoEditBehaviour = false;
			this.quarofenTextBox58.Multiline = true;
			this.quarofenTextBox58.Name = "quarofenTextBox58";
			this.quarofenTextBox58.ReadOnly = true;
			this.quarofenTextBox58.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox58.TabIndex = 23;
			this.quarofenTextBox58.TabStop = false;
			this.quarofenTextBox58.WordWrap = false;
			// 
			// quarofenTextBox56
			// 
			this.quarofenTextBox56.AllowEdit = false;
			this.quarofenTextBox56.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.quarofenTextBox56.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox56.GridCellBehaviour = false;
			this.quarofenTextBox56.Location = new System.Drawing.Point(96, 347);
			this.quarofenTextBox56.MemoEditBehaviour = false;
			this.quarofenTextBox56.Multiline = true;
			this.quarofenTextBox56.Name = "quarofenTextBox56";
			this.quarofenTextBox56.ReadOnly = true;
			this.quarofenTextBox56.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox56.TabIndex = 23;
			this.quarofenTextBox56.TabStop = false;
			this.quarofenTextBox56.WordWrap = false;
			// 
			// quarofenTextBox55
			// 
			this.quarofenTextBox55.AllowEdit = true;
			this.quarofenTextBox55.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.quarofenTextBox55.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox55.GridCellBehaviour = false;
			this.quarofenTextBox55.Location = new System.Drawing.Point(0, 23);
			this.quarofenTextBox55.MemoEditBehaviour = false;
			this.quarofenTextBox55.Multiline = true;
			this.quarofenTextBox55.Name = "quarofenTextBox55";
			this.quarofenTextBox55.Size = new System.Drawing.Size(743, 299);
			this.quarofenTextBox55.TabIndex = 22;
			this.quarofenTextBox55.WordWrap = false;
			// 
			// quarofenLabel47
			// 
			this.quarofenLabel47.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.quarofenLabel47.AutoEllipsis = true;
			this.quarofenLabel47.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel47.Bold = false;
			this.quarofenLabel47.DebugLayout = false;
			this.quarofenLabel47.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel47.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel47.Location = new System.Drawing.Point(372, 347);
			this.quarofenLabel47.Name = "quarofenLabel47";
			this.quarofenLabel47.Reverse = false;
			this.quarofenLabel47.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel47.TabIndex = 21;
			this.quarofenLabel47.Text = "Τελ. ενημέρωση";
			this.quarofenLabel47.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel46
			// 
			this.quarofenLabel46.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.quarofenLabel46.AutoEllipsis = true;
			this.quarofenLabel46.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel46.Bold = false;
			this.quarofenLabel46.DebugLayout = false;
			this.quarofenLabel46.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel46.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel46.Location = new System.Drawing.Point(0, 347);
			this.quarofenLabel46.Name = "quarofenLabel46";
			this.quarofenLabel46.Reverse = false;
			this.quarofenLabel46.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel46.TabIndex = 21;
			this.quarofenLabel46.Text = "Δημιουργία";
			this.quarofenLabel46.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel41
			// 
			this.quarofenLabel41.AutoEllipsis = true;
			this.quarofenLabel41.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel41.Bold = true;
			this.quarofenLabel41.DebugLayout = false;
			this.quarofenLabel41.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.quarofenLabel41.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel41.Location = new System.Drawing.Point(0, 0);
			this.quarofenLabel41.Name = "quarofenLabel41";
			this.quarofenLabel41.Reverse = false;
			this.quarofenLabel41.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel41.TabIndex = 21;
			this.quarofenLabel41.Text = "Σχόλια";
			this.quarofenLabel41.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.rowColLayout6);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Padding = new System.Windows.Forms.Padding(8);
			this.tabPage4.Size = new System.Drawing.Size(761, 385);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "Χαρακτηριστικά";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// rowColLayout6
			// 
			this.rowColLayout6.Controls.Add(this.quarofenLabel68);
			this.rowColLayout6.Controls.Add(this.quarofenDropDownList2);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox43);
			this.rowColLayout6.Controls.Add(this.quarofenLabel30);
			this.rowColLayout6.Controls.Add(this.quarofenLabel66);
			this.rowColLayout6.Controls.Add(this.quarofenLabel65);
			this.rowColLayout6.Controls.Add(this.quarofenLabel31);
			this.rowColLayout6.Controls.Add(this.quarofenLabel32);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox37);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox38);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox39);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox40);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox41);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox42);
			this.rowColLayout6.Controls.Add(this.quarofenLabel67);
			this.rowColLayout6.Controls.Add(this.quarofenLabel33);
			this.rowColLayout6.Controls.Add(this.quarofenLabel34);
			this.rowColLayout6.Controls.Add(this.quarofenLabel49);
			this.rowColLayout6.Controls.Add(this.quarofenLabel28);
			this.rowColLayout6.Controls.Add(this.quarofenLabel25);
			this.rowColLayout6.Controls.Add(this.quarofenLabel26);
			this.rowColLayout6.Controls.Add(this.quarofenLabel27);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox44);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox35);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox74);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox62);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox32);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox33);
			this.rowColLayout6.Controls.Add(this.quarofenTextBox34);
			this.rowColLayout6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rowColLayout6.Location = new System.Drawing.Point(8, 8);
			this.rowColLayout6.Name = "rowColLayout6";
			this.rowColLayout6.Size = new System.Drawing.Size(745, 369);
			this.rowColLayout6.StretchHorizontally = true;
			this.rowColLayout6.StretchVertically = false;
			this.rowColLayout6.TabIndex = 1;
			// 
			// quarofenLabel68
			// 
			this.quarofenLabel68.AutoEllipsis = true;
			this.quarofenLabel68.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel68.Bold = true;
			this.quarofenLabel68.DebugLayout = false;
			this.quarofenLabel68.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
			this.quarofenLabel68.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel68.Location = new System.Drawing.Point(372, 161);
			this.quarofenLabel68.Name = "quarofenLabel68";
			this.quarofenLabel68.Reverse = false;
			this.quarofenLabel68.Size = new System.Drawing.Size(227, 20);
			this.quarofenLabel68.TabIndex = 32;
			this.quarofenLabel68.Text = "Εγγυοδοσία";
			this.quarofenLabel68.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
			this.quarofenDropDownList2.Location = new System.Drawing.Point(480, 92);
			this.quarofenDropDownList2.MaxDropDownItems = 12;
			this.quarofenDropDownList2.Name = "quarofenDropDownList2";
			this.quarofenDropDownList2.Size = new System.Drawing.Size(215, 19);
			this.quarofenDropDownList2.TabIndex = 31;
			// 
			// quarofenTextBox43
			// 
			this.quarofenTextBox43.AllowEdit = true;
			this.quarofenTextBox43.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox43.GridCellBehaviour = false;
			this.quarofenTextBox43.Location = new System.Drawing.Point(108, 115);
			this.quarofenTextBox43.MemoEditBehaviour = false;
			this.quarofenTextBox43.Multiline = true;
			this.quarofenTextBox43.Name = "quarofenTextBox43";
			this.quarofenTextBox43.Size = new System.Drawing.Size(239, 135);
			this.quarofenTextBox43.TabIndex = 30;
			this.quarofenTextBox43.WordWrap = false;
			// 
			// quarofenLabel30
			// 
			this.quarofenLabel30.AutoEllipsis = true;
			this.quarofenLabel30.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel30.Bold = false;
			this.quarofenLabel30.DebugLayout = false;
			this.quarofenLabel30.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel30.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel30.Location = new System.Drawing.Point(372, 23);
			this.quarofenLabel30.Name = "quarofenLabel30";
			this.quarofenLabel30.Reverse = false;
			this.quarofenLabel30.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel30.TabIndex = 27;
			this.quarofenLabel30.Text = "Μεγεθολόγιο";
			this.quarofenLabel30.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel66
			// 
			this.quarofenLabel66.AutoEllipsis = true;
			this.quarofenLabel66.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel66.Bold = false;
			this.quarofenLabel66.DebugLayout = false;
			this.quarofenLabel66.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel66.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel66.Location = new System.Drawing.Point(372, 115);
			this.quarofenLabel66.Name = "quarofenLabel66";
			this.quarofenLabel66.Reverse = false;
			this.quarofenLabel66.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel66.TabIndex = 29;
			this.quarofenLabel66.Text = "Τίτλος Δ3";
			this.quarofenLabel66.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel65
			// 
			this.quarofenLabel65.AutoEllipsis = true;
			this.quarofenLabel65.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel65.Bold = false;
			this.quarofenLabel65.DebugLayout = false;
			this.quarofenLabel65.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel65.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel65.Location = new System.Drawing.Point(372, 92);
			this.quarofenLabel65.Name = "quarofenLabel65";
			this.quarofenLabel65.Reverse = false;
			this.quarofenLabel65.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel65.TabIndex = 29;
			this.quarofenLabel65.Text = "Σειρά";
			this.quarofenLabel65.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel31
			// 
			this.quarofenLabel31.AutoEllipsis = true;
			this.quarofenLabel31.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel31.Bold = false;
			this.quarofenLabel31.DebugLayout = false;
			this.quarofenLabel31.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel31.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel31.Location = new System.Drawing.Point(372, 69);
			this.quarofenLabel31.Name = "quarofenLabel31";
			this.quarofenLabel31.Reverse = false;
			this.quarofenLabel31.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel31.TabIndex = 29;
			this.quarofenLabel31.Text = "Διαστασολόγιο 3";
			this.quarofenLabel31.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel32
			// 
			this.quarofenLabel32.AutoEllipsis = true;
			this.quarofenLabel32.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel32.Bold = false;
			this.quarofenLabel32.DebugLayout = false;
			this.quarofenLabel32.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel32.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel32.Location = new System.Drawing.Point(372, 46);
			this.quarofenLabel32.Name = "quarofenLabel32";
			this.quarofenLabel32.Reverse = false;
			this.quarofenLabel32.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel32.TabIndex = 28;
			this.quarofenLabel32.Text = "Χρωματολόγιο";
			this.quarofenLabel32.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox37
			// 
			this.quarofenTextBox37.AllowEdit = false;
			this.quarofenTextBox37.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox37.GridCellBehaviour = false;
			this.quarofenTextBox37.Location = new System.Drawing.Point(528, 69);
			this.quarofenTextBox37.MemoEditBehaviour = false;
			this.quarofenTextBox37.Multiline = true;
			this.quarofenTextBox37.Name = "quarofenTextBox37";
			this.quarofenTextBox37.ReadOnly = true;
			this.quarofenTextBox37.Size = new System.Drawing.Size(215, 20);
			this.quarofenTextBox37.TabIndex = 26;
			this.quarofenTextBox37.TabStop = false;
			this.quarofenTextBox37.WordWrap = false;
			// 
			// quarofenTextBox38
			// 
			this.quarofenTextBox38.AllowEdit = true;
			this.quarofenTextBox38.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox38.GridCellBehaviour = false;
			this.quarofenTextBox38.Location = new System.Drawing.Point(480, 69);
			this.quarofenTextBox38.MemoEditBehaviour = false;
			this.quarofenTextBox38.Multiline = true;
			this.quarofenTextBox38.Name = "quarofenTextBox38";
			this.quarofenTextBox38.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox38.TabIndex = 25;
			this.quarofenTextBox38.WordWrap = false;
			// 
			// quarofenTextBox39
			// 
			this.quarofenTextBox39.AllowEdit = false;
			this.quarofenTextBox39.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox39.GridCellBehaviour = false;
			this.quarofenTextBox39.Location = new System.Drawing.Point(528, 46);
			this.quarofenTextBox39.MemoEditBehaviour = false;
			this.quarofenTextBox39.Multiline = true;
			this.quarofenTextBox39.Name = "quarofenTextBox39";
			this.quarofenTextBox39.ReadOnly = true;
			this.quarofenTextBox39.Size = new System.Drawing.Size(215, 20);
			this.quarofenTextBox39.TabIndex = 21;
			this.quarofenTextBox39.TabStop = false;
			this.quarofenTextBox39.WordWrap = false;
			// 
			// quarofenTextBox40
			// 
			this.quarofenTextBox40.AllowEdit = true;
			this.quarofenTextBox40.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox40.GridCellBehaviour = false;
			this.quarofenTextBox40.Location = new System.Drawing.Point(480, 46);
			this.quarofenTextBox40.MemoEditBehaviour = false;
			this.quarofenTextBox40.Multiline = true;
			this.quarofenTextBox40.Name = "quarofenTextBox40";
			this.quarofenTextBox40.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox40.TabIndex = 24;
			this.quarofenTextBox40.WordWrap = false;
			// 
			// quarofenTextBox41
			// 
			this.quarofenTextBox41.AllowEdit = false;
			this.quarofenTextBox41.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox41.GridCellBehaviour = false;
			this.quarofenTextBox41.Location = new System.Drawing.Point(528, 23);
			this.quarofenTextBox41.MemoEditBehaviour = false;
			this.quarofenTextBox41.Multiline = true;
			this.quarofenTextBox41.Name = "quarofenTextBox41";
			this.quarofenTextBox41.ReadOnly = true;
			this.quarofenTextBox41.Size = new System.Drawing.Size(215, 20);
			this.quarofenTextBox41.TabIndex = 23;
			this.quarofenTextBox41.TabStop = false;
			this.quarofenTextBox41.WordWrap = false;
			// 
			// quarofenTextBox42
			// 
			this.quarofenTextBox42.AllowEdit = true;
			this.quarofenTextBox42.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox42.GridCellBehaviour = false;
			this.quarofenTextBox42.Location = new System.Drawing.Point(480, 23);
			this.quarofenTextBox42.MemoEditBehaviour = false;
			this.quarofenTextBox42.Multiline = true;
			this.quarofenTextBox42.Name = "quarofenTextBox42";
			this.quarofenTextBox42.Size = new System.Drawing.Size(47, 20);
			this.quarofenTextBox42.TabIndex = 22;
			this.quarofenTextBox42.WordWrap = false;
			// 
			// quarofenLabel67
			// 
			this.quarofenLabel67.AutoEllipsis = true;
			this.quarofenLabel67.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel67.Bold = true;
			this.quarofenLabel67.DebugLayout = false;
			this.quarofenLabel67.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
			this.quarofenLabel67.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel67.Location = new System.Drawing.Point(0, 0);
			this.quarofenLabel67.Name = "quarofenLabel67";
			this.quarofenLabel67.Reverse = false;
			this.quarofenLabel67.Size = new System.Drawing.Size(227, 20);
			this.quarofenLabel67.TabIndex = 18;
			this.quarofenLabel67.Text = "Φυσικά χαρακτηριστικά";
			this.quarofenLabel67.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel33
			// 
			this.quarofenLabel33.AutoEllipsis = true;
			this.quarofenLabel33.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel33.Bold = true;
			this.quarofenLabel33.DebugLayout = false;
			this.quarofenLabel33.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
			this.quarofenLabel33.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel33.Location = new System.Drawing.Point(372, 0);
			this.quarofenLabel33.Name = "quarofenLabel33";
			this.quarofenLabel33.Reverse = false;
			this.quarofenLabel33.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel33.TabIndex = 18;
			this.quarofenLabel33.Text = "Διαστάσεις";
			this.quarofenLabel33.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel34
			// 
			this.quarofenLabel34.AutoEllipsis = true;
			this.quarofenLabel34.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel34.Bold = false;
			this.quarofenLabel34.DebugLayout = false;
			this.quarofenLabel34.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel34.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel34.Location = new System.Drawing.Point(0, 115);
			this.quarofenLabel34.Name = "quarofenLabel34";
			this.quarofenLabel34.Reverse = false;
			this.quarofenLabel34.Size = new System.Drawing.Size(95, 43);
			this.quarofenLabel34.TabIndex = 18;
			this.quarofenLabel34.Text = "Αναλυτική περιγραφή";
			this.quarofenLabel34.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel49
			// 
			this.quarofenLabel49.AutoEllipsis = true;
			this.quarofenLabel49.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel49.Bold = false;
			this.quarofenLabel49.DebugLayout = false;
			this.quarofenLabel49.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel49.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel49.Location = new System.Drawing.Point(0, 69);
			this.quarofenLabel49.Name = "quarofenLabel49";
			this.quarofenLabel49.Reverse = false;
			this.quarofenLabel49.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel49.TabIndex = 18;
			this.quarofenLabel49.Text = "Διαστάσεις";
			this.quarofenLabel49.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel28
			// 
			this.quarofenLabel28.AutoEllipsis = true;
			this.quarofenLabel28.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel28.Bold = false;
			this.quarofenLabel28.DebugLayout = false;
			this.quarofenLabel28.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel28.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel28.Location = new System.Drawing.Point(372, 184);
			this.quarofenLabel28.Name = "quarofenLabel28";
			this.quarofenLabel28.Reverse = false;
			this.quarofenLabel28.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel28.TabIndex = 18;
			this.quarofenLabel28.Text = "Κενό είδος";
			this.quarofenLabel28.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel25
			// 
			this.quarofenLabel25.AutoEllipsis = true;
			this.quarofenLabel25.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel25.Bold = false;
			this.quarofenLabel25.DebugLayout = false;
			this.quarofenLabel25.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel25.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel25.Location = new System.Drawing.Point(0, 92);
			this.quarofenLabel25.Name = "quarofenLabel25";
			this.quarofenLabel25.Reverse = false;
			this.quarofenLabel25.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel25.TabIndex = 18;
			this.quarofenLabel25.Text = "Συσκευασία";
			this.quarofenLabel25.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel26
			// 
			this.quarofenLabel26.AutoEllipsis = true;
			this.quarofenLabel26.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel26.Bold = false;
			this.quarofenLabel26.DebugLayout = false;
			this.quarofenLabel26.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel26.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel26.Location = new System.Drawing.Point(0, 46);
			this.quarofenLabel26.Name = "quarofenLabel26";
			this.quarofenLabel26.Reverse = false;
			this.quarofenLabel26.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel26.TabIndex = 19;
			this.quarofenLabel26.Text = "Ογκος";
			this.quarofenLabel26.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel27
			// 
			this.quarofenLabel27.AutoEllipsis = true;
			this.quarofenLabel27.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel27.Bold = false;
			this.quarofenLabel27.DebugLayout = false;
			this.quarofenLabel27.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel27.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel27.Location = new System.Drawing.Point(0, 23);
			this.quarofenLabel27.Name = "quarofenLabel27";
			this.quarofenLabel27.Reverse = false;
			this.quarofenLabel27.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel27.TabIndex = 20;
			this.quarofenLabel27.Text = "Βάρος";
			this.quarofenLabel27.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox44
			// 
			this.quarofenTextBox44.AllowEdit = false;
			this.quarofenTextBox44.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox44.GridCellBehaviour = false;
			this.quarofenTextBox44.Location = new System.Drawing.Point(552, 184);
			this.quarofenTextBox44.MemoEditBehaviour = false;
			this.quarofenTextBox44.Multiline = true;
			this.quarofenTextBox44.Name = "quarofenTextBox44";
			this.quarofenTextBox44.ReadOnly = true;
			this.quarofenTextBox44.Size = new System.Drawing.Size(191, 20);
			this.quarofenTextBox44.TabIndex = 16;
			this.quarofenTextBox44.TabStop = false;
			this.quarofenTextBox44.WordWrap = false;
			// 
			// quarofenTextBox35
			// 
			this.quarofenTextBox35.AllowEdit = true;
			this.quarofenTextBox35.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox35.GridCellBehaviour = false;
			this.quarofenTextBox35.Location = new System.Drawing.Point(480, 184);
			this.quarofenTextBox35.MemoEditBehaviour = false;
			this.quarofenTextBox35.Multiline = true;
			this.quarofenTextBox35.Name = "quarofenTextBox35";
			this.quarofenTextBox35.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox35.TabIndex = 16;
			this.quarofenTextBox35.WordWrap = false;
			// 
			// quarofenTextBox74
			// 
			this.quarofenTextBox74.AllowEdit = true;
			this.quarofenTextBox74.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox74.GridCellBehaviour = false;
			this.quarofenTextBox74.Location = new System.Drawing.Point(480, 115);
			this.quarofenTextBox74.MemoEditBehaviour = false;
			this.quarofenTextBox74.Multiline = true;
			this.quarofenTextBox74.Name = "quarofenTextBox74";
			this.quarofenTextBox74.Size = new System.Drawing.Size(167, 20);
			this.quarofenTextBox74.TabIndex = 16;
			this.quarofenTextBox74.WordWrap = false;
			// 
			// quarofenTextBox62
			// 
			this.quarofenTextBox62.AllowEdit = true;
			this.quarofenTextBox62.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox62.GridCellBehaviour = false;
			this.quarofenTextBox62.Location = new System.Drawing.Point(108, 69);
			this.quarofenTextBox62.MemoEditBehaviour = false;
			this.quarofenTextBox62.Multiline = true;
			this.quarofenTextBox62.Name = "quarofenTextBox62";
			this.quarofenTextBox62.Size = new System.Drawing.Size(167, 20);
			this.quarofenTextBox62.TabIndex = 16;
			this.quarofenTextBox62.WordWrap = false;
			// 
			// quarofenTextBox32
			// 
			this.quarofenTextBox32.AllowEdit = true;
			this.quarofenTextBox32.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox32.GridCellBehaviour = false;
			this.quarofenTextBox32.Location = new System.Drawing.Point(108, 92);
			this.quarofenTextBox32.MemoEditBehaviour = false;
			this.quarofenTextBox32.Multiline = true;
			this.quarofenTextBox32.Name = "quarofenTextBox32";
			this.quarofenTextBox32.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox32.TabIndex = 16;
			this.quarofenTextBox32.WordWrap = false;
			// 
			// quarofenTextBox33
			// 
			this.quarofenTextBox33.AllowEdit = true;
			this.quarofenTextBox33.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox33.GridCellBehaviour = false;
			this.quarofenTextBox33.Location = new System.Drawing.Point(108, 46);
			this.quarofenTextBox33.MemoEditBehaviour = false;
			this.quarofenTextBox33.Multiline = true;
			this.quarofenTextBox33.Name = "quarofenTextBox33";
			this.quarofenTextBox33.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox33.TabIndex = 15;
			this.quarofenTextBox33.WordWrap = false;
			// 
			// quarofenTextBox34
			// 
			this.quarofenTextBox34.AllowEdit = true;
			this.quarofenTextBox34.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox34.GridCellBehaviour = false;
			this.quarofenTextBox34.Location = new System.Drawing.Point(108, 23);
			this.quarofenTextBox34.MemoEditBehaviour = false;
			this.quarofenTextBox34.Multiline = true;
			this.quarofenTextBox34.Name = "quarofenTextBox34";
			this.quarofenTextBox34.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox34.TabIndex = 17;
			this.quarofenTextBox34.WordWrap = false;
			// 
			// quarofenLabel1
			// 
			this.quarofenLabel1.AutoEllipsis = true;
			this.quarofenLabel1.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel1.Bold = false;
			this.quarofenLabel1.DebugLayout = false;
			this.quarofenLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel1.Location = new System.Drawing.Point(0, 0);
			this.quarofenLabel1.Name = "quarofenLabel1";
			this.quarofenLabel1.Reverse = false;
			this.quarofenLabel1.Size = new System.Drawing.Size(59, 20);
			this.quarofenLabel1.TabIndex = 0;
			this.quarofenLabel1.Text = "Κωδικός";
			this.quarofenLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox1
			// 
			this.quarofenTextBox1.AllowEdit = true;
			this.quarofenTextBox1.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox1.GridCellBehaviour = false;
			this.quarofenTextBox1.Location = new System.Drawing.Point(60, 0);
			this.quarofenTextBox1.MemoEditBehaviour = false;
			this.quarofenTextBox1.Multiline = true;
			this.quarofenTextBox1.Name = "quarofenTextBox1";
			this.quarofenTextBox1.Size = new System.Drawing.Size(143, 20);
			this.quarofenTextBox1.TabIndex = 1;
			this.quarofenTextBox1.WordWrap = false;
			// 
			// quarofenLabel2
			// 
			this.quarofenLabel2.AutoEllipsis = true;
			this.quarofenLabel2.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel2.Bold = false;
			this.quarofenLabel2.DebugLayout = false;
			this.quarofenLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel2.Location = new System.Drawing.Point(216, 0);
			this.quarofenLabel2.Name = "quarofenLabel2";
			this.quarofenLabel2.Reverse = false;
			this.quarofenLabel2.Size = new System.Drawing.Size(71, 20);
			this.quarofenLabel2.TabIndex = 0;
			this.quarofenLabel2.Text = "Περιγραφή";
			this.quarofenLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox2
			// 
			this.quarofenTextBox2.AllowEdit = true;
			this.quarofenTextBox2.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox2.GridCellBehaviour = false;
			this.quarofenTextBox2.Location = new System.Drawing.Point(288, 0);
			this.quarofenTextBox2.MemoEditBehaviour = false;
			this.quarofenTextBox2.Multiline = true;
			this.quarofenTextBox2.Name = "quarofenTextBox2";
			this.quarofenTextBox2.Size = new System.Drawing.Size(251, 20);
			this.quarofenTextBox2.TabIndex = 1;
			this.quarofenTextBox2.WordWrap = false;
			// 
			// quarofenButton1
			// 
			this.quarofenButton1.BackColor = System.Drawing.SystemColors.Control;
			this.quarofenButton1.Image = global::Em.Properties.Resources.down_arrow;
			this.quarofenButton1.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.quarofenButton1.Location = new System.Drawing.Point(672, 0);
			this.quarofenButton1.Name = "quarofenButton1";
			this.quarofenButton1.Size = new System.Drawing.Size(95, 20);
			this.quarofenButton1.TabIndex = 2;
			this.quarofenButton1.Text = "Επιλογές";
			this.quarofenButton1.UseVisualStyleBackColor = false;
			// 
			// tabPage8
			// 
			this.tabPage8.Controls.Add(this.rowColLayout8);
			this.tabPage8.Location = new System.Drawing.Point(4, 22);
			this.tabPage8.Name = "tabPage8";
			this.tabPage8.Padding = new System.Windows.Forms.Padding(8);
			this.tabPage8.Size = new System.Drawing.Size(761, 385);
			this.tabPage8.TabIndex = 7;
			this.tabPage8.Text = "Πωλήσεις";
			this.tabPage8.UseVisualStyleBackColor = true;
			// 
			// rowColLayout8
			// 
			this.rowColLayout8.Controls.Add(this.quarofenGrid1);
			this.rowColLayout8.Controls.Add(this.quarofenLabel13);
			this.rowColLayout8.Controls.Add(this.quarofenLabel63);
			this.rowColLayout8.Controls.Add(this.quarofenLabel16);
			this.rowColLayout8.Controls.Add(this.quarofenLabel15);
			this.rowColLayout8.Controls.Add(this.quarofenLabel43);
			this.rowColLayout8.Controls.Add(this.quarofenLabel42);
			this.rowColLayout8.Controls.Add(this.quarofenLabel29);
			this.rowColLayout8.Controls.Add(this.quarofenLabel14);
			this.rowColLayout8.Controls.Add(this.quarofenLabel18);
			this.rowColLayout8.Controls.Add(this.quarofenLabel17);
			this.rowColLayout8.Controls.Add(this.quarofenLabel19);
			this.rowColLayout8.Controls.Add(this.quarofenLabel62);
			this.rowColLayout8.Controls.Add(this.quarofenLabel61);
			this.rowColLayout8.Controls.Add(this.quarofenLabel60);
			this.rowColLayout8.Controls.Add(this.quarofenLabel59);
			this.rowColLayout8.Controls.Add(this.quarofenLabel58);
			this.rowColLayout8.Controls.Add(this.quarofenLabel12);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox22);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox21);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox18);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox20);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox17);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox19);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox16);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox10);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox72);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox25);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox24);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox27);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox52);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox51);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox36);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox26);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox23);
			this.rowColLayout8.Controls.Add(this.quarofenTextBox9);
			this.rowColLayout8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rowColLayout8.Location = new System.Drawing.Point(8, 8);
			this.rowColLayout8.Name = "rowColLayout8";
			this.rowColLayout8.Size = new System.Drawing.Size(745, 369);
			this.rowColLayout8.StretchHorizontally = true;
			this.rowColLayout8.StretchVertically = false;
			this.rowColLayout8.TabIndex = 1;
			// 
			// quarofenGrid1
			// 
			this.quarofenGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.quarofenGrid1.CurrentColNo = 0;
			this.quarofenGrid1.CurrentRowNo = 0;
			this.quarofenGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.quarofenGrid1.FrozenColumns = 0;
			this.quarofenGrid1.Location = new System.Drawing.Point(0, 184);
			this.quarofenGrid1.Name = "quarofenGrid1";
			this.quarofenGrid1.QuickFindMode = false;
			this.quarofenGrid1.ReadOnly = false;
			this.quarofenGrid1.ReadWrite = true;
			this.quarofenGrid1.ShowRowNumbers = false;
			this.quarofenGrid1.Size = new System.Drawing.Size(743, 181);
			this.quarofenGrid1.TabIndex = 6;
			this.quarofenGrid1.Text = "quarofenGrid1";
			this.quarofenGrid1.TopVisibleRow = 0;
			this.quarofenGrid1.ViewportLeftOffset = 0;
			// 
			// quarofenLabel13
			// 
			this.quarofenLabel13.AutoEllipsis = true;
			this.quarofenLabel13.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel13.Bold = true;
			this.quarofenLabel13.DebugLayout = false;
			this.quarofenLabel13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.quarofenLabel13.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel13.Location = new System.Drawing.Point(144, 0);
			this.quarofenLabel13.Name = "quarofenLabel13";
			this.quarofenLabel13.Reverse = false;
			this.quarofenLabel13.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel13.TabIndex = 5;
			this.quarofenLabel13.Text = "Επίπεδα";
			this.quarofenLabel13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel63
			// 
			this.quarofenLabel63.AutoEllipsis = true;
			this.quarofenLabel63.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel63.Bold = false;
			this.quarofenLabel63.DebugLayout = false;
			this.quarofenLabel63.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel63.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel63.Location = new System.Drawing.Point(288, 115);
			this.quarofenLabel63.Name = "quarofenLabel63";
			this.quarofenLabel63.Reverse = false;
			this.quarofenLabel63.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel63.TabIndex = 5;
			this.quarofenLabel63.Text = "Προμήθεια %";
			this.quarofenLabel63.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel16
			// 
			this.quarofenLabel16.AutoEllipsis = true;
			this.quarofenLabel16.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel16.Bold = false;
			this.quarofenLabel16.DebugLayout = false;
			this.quarofenLabel16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel16.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel16.Location = new System.Drawing.Point(288, 92);
			this.quarofenLabel16.Name = "quarofenLabel16";
			this.quarofenLabel16.Reverse = false;
			this.quarofenLabel16.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel16.TabIndex = 5;
			this.quarofenLabel16.Text = "Μεγ. εκπτ %";
			this.quarofenLabel16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel15
			// 
			this.quarofenLabel15.AutoEllipsis = true;
			this.quarofenLabel15.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel15.Bold = false;
			this.quarofenLabel15.DebugLayout = false;
			this.quarofenLabel15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel15.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel15.Location = new System.Drawing.Point(288, 69);
			this.quarofenLabel15.Name = "quarofenLabel15";
			this.quarofenLabel15.Reverse = false;
			this.quarofenLabel15.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel15.TabIndex = 5;
			this.quarofenLabel15.Text = "Εκπτ 2 %";
			this.quarofenLabel15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel43
			// 
			this.quarofenLabel43.AutoEllipsis = true;
			this.quarofenLabel43.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel43.Bold = false;
			this.quarofenLabel43.DebugLayout = false;
			this.quarofenLabel43.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel43.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel43.Location = new System.Drawing.Point(552, 46);
			this.quarofenLabel43.Name = "quarofenLabel43";
			this.quarofenLabel43.Reverse = false;
			this.quarofenLabel43.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel43.TabIndex = 5;
			this.quarofenLabel43.Text = "Τελευταία πώληση";
			this.quarofenLabel43.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel42
			// 
			this.quarofenLabel42.AutoEllipsis = true;
			this.quarofenLabel42.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel42.Bold = false;
			this.quarofenLabel42.DebugLayout = false;
			this.quarofenLabel42.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel42.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel42.Location = new System.Drawing.Point(552, 23);
			this.quarofenLabel42.Name = "quarofenLabel42";
			this.quarofenLabel42.Reverse = false;
			this.quarofenLabel42.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel42.TabIndex = 5;
			this.quarofenLabel42.Text = "Πρώτη πώληση";
			this.quarofenLabel42.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel29
			// 
			this.quarofenLabel29.AutoEllipsis = true;
			this.quarofenLabel29.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel29.Bold = false;
			this.quarofenLabel29.DebugLayout = false;
			this.quarofenLabel29.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel29.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel29.Location = new System.Drawing.Point(552, 0);
			this.quarofenLabel29.Name = "quarofenLabel29";
			this.quarofenLabel29.Reverse = false;
			this.quarofenLabel29.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel29.TabIndex = 5;
			this.quarofenLabel29.Text = "Προτεινόμενη ποσ.";
			this.quarofenLabel29.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel14
			// 
			this.quarofenLabel14.AutoEllipsis = true;
			this.quarofenLabel14.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel14.Bold = false;
			this.quarofenLabel14.DebugLayout = false;
			this.quarofenLabel14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel14.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel14.Location = new System.Drawing.Point(288, 46);
			this.quarofenLabel14.Name = "quarofenLabel14";
			this.quarofenLabel14.Reverse = false;
			this.quarofenLabel14.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel14.TabIndex = 5;
			this.quarofenLabel14.Text = "Εκπτ 1 %";
			this.quarofenLabel14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel18
			// 
			this.quarofenLabel18.AutoEllipsis = true;
			this.quarofenLabel18.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel18.Bold = false;
			this.quarofenLabel18.DebugLayout = false;
			this.quarofenLabel18.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel18.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel18.Location = new System.Drawing.Point(288, 23);
			this.quarofenLabel18.Name = "quarofenLabel18";
			this.quarofenLabel18.Reverse = false;
			this.quarofenLabel18.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel18.TabIndex = 5;
			this.quarofenLabel18.Text = "Internet (M)";
			this.quarofenLabel18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel17
			// 
			this.quarofenLabel17.AutoEllipsis = true;
			this.quarofenLabel17.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel17.Bold = false;
			this.quarofenLabel17.DebugLayout = false;
			this.quarofenLabel17.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel17.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel17.Location = new System.Drawing.Point(288, 0);
			this.quarofenLabel17.Name = "quarofenLabel17";
			this.quarofenLabel17.Reverse = false;
			this.quarofenLabel17.Size = new System.Drawing.Size(95, 20);
			this.quarofenLabel17.TabIndex = 5;
			this.quarofenLabel17.Text = "Λιανικής (Μ)";
			this.quarofenLabel17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel19
			// 
			this.quarofenLabel19.AutoEllipsis = true;
			this.quarofenLabel19.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel19.Bold = true;
			this.quarofenLabel19.DebugLayout = false;
			this.quarofenLabel19.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
			this.quarofenLabel19.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel19.Location = new System.Drawing.Point(0, 161);
			this.quarofenLabel19.Name = "quarofenLabel19";
			this.quarofenLabel19.Reverse = false;
			this.quarofenLabel19.Size = new System.Drawing.Size(191, 20);
			this.quarofenLabel19.TabIndex = 5;
			this.quarofenLabel19.Text = "Τιμές ανά πελάτη";
			this.quarofenLabel19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel62
			// 
			this.quarofenLabel62.AutoEllipsis = true;
			this.quarofenLabel62.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel62.Bold = false;
			this.quarofenLabel62.DebugLayout = false;
			this.quarofenLabel62.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel62.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel62.Location = new System.Drawing.Point(0, 115);
			this.quarofenLabel62.Name = "quarofenLabel62";
			this.quarofenLabel62.Reverse = false;
			this.quarofenLabel62.Size = new System.Drawing.Size(23, 20);
			this.quarofenLabel62.TabIndex = 5;
			this.quarofenLabel62.Text = "5";
			this.quarofenLabel62.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel61
			// 
			this.quarofenLabel61.AutoEllipsis = true;
			this.quarofenLabel61.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel61.Bold = false;
			this.quarofenLabel61.DebugLayout = false;
			this.quarofenLabel61.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel61.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel61.Location = new System.Drawing.Point(0, 92);
			this.quarofenLabel61.Name = "quarofenLabel61";
			this.quarofenLabel61.Reverse = false;
			this.quarofenLabel61.Size = new System.Drawing.Size(23, 20);
			this.quarofenLabel61.TabIndex = 5;
			this.quarofenLabel61.Text = "4";
			this.quarofenLabel61.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel60
			// 
			this.quarofenLabel60.AutoEllipsis = true;
			this.quarofenLabel60.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel60.Bold = false;
			this.quarofenLabel60.DebugLayout = false;
			this.quarofenLabel60.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel60.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel60.Location = new System.Drawing.Point(0, 69);
			this.quarofenLabel60.Name = "quarofenLabel60";
			this.quarofenLabel60.Reverse = false;
			this.quarofenLabel60.Size = new System.Drawing.Size(23, 20);
			this.quarofenLabel60.TabIndex = 5;
			this.quarofenLabel60.Text = "3";
			this.quarofenLabel60.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel59
			// 
			this.quarofenLabel59.AutoEllipsis = true;
			this.quarofenLabel59.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel59.Bold = false;
			this.quarofenLabel59.DebugLayout = false;
			this.quarofenLabel59.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel59.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel59.Location = new System.Drawing.Point(0, 46);
			this.quarofenLabel59.Name = "quarofenLabel59";
			this.quarofenLabel59.Reverse = false;
			this.quarofenLabel59.Size = new System.Drawing.Size(23, 20);
			this.quarofenLabel59.TabIndex = 5;
			this.quarofenLabel59.Text = "2";
			this.quarofenLabel59.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel58
			// 
			this.quarofenLabel58.AutoEllipsis = true;
			this.quarofenLabel58.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel58.Bold = false;
			this.quarofenLabel58.DebugLayout = false;
			this.quarofenLabel58.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel58.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel58.Location = new System.Drawing.Point(0, 23);
			this.quarofenLabel58.Name = "quarofenLabel58";
			this.quarofenLabel58.Reverse = false;
			this.quarofenLabel58.Size = new System.Drawing.Size(23, 20);
			this.quarofenLabel58.TabIndex = 5;
			this.quarofenLabel58.Text = "1";
			this.quarofenLabel58.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel12
			// 
			this.quarofenLabel12.AutoEllipsis = true;
			this.quarofenLabel12.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel12.Bold = true;
			this.quarofenLabel12.DebugLayout = false;
			this.quarofenLabel12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.quarofenLabel12.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel12.Location = new System.Drawing.Point(24, 0);
			this.quarofenLabel12.Name = "quarofenLabel12";
			this.quarofenLabel12.Reverse = false;
			this.quarofenLabel12.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel12.TabIndex = 5;
			this.quarofenLabel12.Text = "Τιμές πώλησης";
			this.quarofenLabel12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox22
			// 
			this.quarofenTextBox22.AllowEdit = true;
			this.quarofenTextBox22.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox22.GridCellBehaviour = false;
			this.quarofenTextBox22.Location = new System.Drawing.Point(144, 115);
			this.quarofenTextBox22.MemoEditBehaviour = false;
			this.quarofenTextBox22.Multiline = true;
			this.quarofenTextBox22.Name = "quarofenTextBox22";
			this.quarofenTextBox22.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox22.TabIndex = 4;
			this.quarofenTextBox22.WordWrap = false;
			// 
			// quarofenTextBox21
			// 
			this.quarofenTextBox21.AllowEdit = true;
			this.quarofenTextBox21.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox21.GridCellBehaviour = false;
			this.quarofenTextBox21.Location = new System.Drawing.Point(24, 92);
			this.quarofenTextBox21.MemoEditBehaviour = false;
			this.quarofenTextBox21.Multiline = true;
			this.quarofenTextBox21.Name = "quarofenTextBox21";
			this.quarofenTextBox21.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox21.TabIndex = 4;
			this.quarofenTextBox21.WordWrap = false;
			// 
			// quarofenTextBox18
			// 
			this.quarofenTextBox18.AllowEdit = true;
			this.quarofenTextBox18.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox18.GridCellBehaviour = false;
			this.quarofenTextBox18.Location = new System.Drawing.Point(144, 69);
			this.quarofenTextBox18.MemoEditBehaviour = false;
			this.quarofenTextBox18.Multiline = true;
			this.quarofenTextBox18.Name = "quarofenTextBox18";
			this.quarofenTextBox18.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox18.TabIndex = 4;
			this.quarofenTextBox18.WordWrap = false;
			// 
			// quarofenTextBox20
			// 
			this.quarofenTextBox20.AllowEdit = true;
			this.quarofenTextBox20.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox20.GridCellBehaviour = false;
			this.quarofenTextBox20.Location = new System.Drawing.Point(144, 92);
			this.quarofenTextBox20.MemoEditBehaviour = false;
			this.quarofenTextBox20.Multiline = true;
			this.quarofenTextBox20.Name = "quarofenTextBox20";
			this.quarofenTextBox20.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox20.TabIndex = 4;
			this.quarofenTextBox20.WordWrap = false;
			// 
			// quarofenTextBox17
			// 
			this.quarofenTextBox17.AllowEdit = true;
			this.quarofenTextBox17.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox17.GridCellBehaviour = false;
			this.quarofenTextBox17.Location = new System.Drawing.Point(24, 69);
			this.quarofenTextBox17.MemoEditBehaviour = false;
			this.quarofenTextBox17.Multiline = true;
			this.quarofenTextBox17.Name = "quarofenTextBox17";
			this.quarofenTextBox17.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox17.TabIndex = 4;
			this.quarofenTextBox17.WordWrap = false;
			// 
			// quarofenTextBox19
			// 
			this.quarofenTextBox19.AllowEdit = true;
			this.quarofenTextBox19.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox19.GridCellBehaviour = false;
			this.quarofenTextBox19.Location = new System.Drawing.Point(24, 115);
			this.quarofenTextBox19.MemoEditBehaviour = false;
			this.quarofenTextBox19.Multiline = true;
			this.quarofenTextBox19.Name = "quarofenTextBox19";
			this.quarofenTextBox19.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox19.TabIndex = 4;
			this.quarofenTextBox19.WordWrap = false;
			// 
			// quarofenTextBox16
			// 
			this.quarofenTextBox16.AllowEdit = true;
			this.quarofenTextBox16.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox16.GridCellBehaviour = false;
			this.quarofenTextBox16.Location = new System.Drawing.Point(144, 46);
			this.quarofenTextBox16.MemoEditBehaviour = false;
			this.quarofenTextBox16.Multiline = true;
			this.quarofenTextBox16.Name = "quarofenTextBox16";
			this.quarofenTextBox16.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox16.TabIndex = 4;
			this.quarofenTextBox16.WordWrap = false;
			// 
			// quarofenTextBox10
			// 
			this.quarofenTextBox10.AllowEdit = true;
			this.quarofenTextBox10.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox10.GridCellBehaviour = false;
			this.quarofenTextBox10.Location = new System.Drawing.Point(24, 46);
			this.quarofenTextBox10.MemoEditBehaviour = false;
			this.quarofenTextBox10.Multiline = true;
			this.quarofenTextBox10.Name = "quarofenTextBox10";
			this.quarofenTextBox10.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox10.TabIndex = 4;
			this.quarofenTextBox10.WordWrap = false;
			// 
			// quarofenTextBox72
			// 
			this.quarofenTextBox72.AllowEdit = true;
			this.quarofenTextBox72.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox72.GridCellBehaviour = false;
			this.quarofenTextBox72.Location = new System.Drawing.Point(384, 115);
			this.quarofenTextBox72.MemoEditBehaviour = false;
			this.quarofenTextBox72.Multiline = true;
			this.quarofenTextBox72.Name = "quarofenTextBox72";
			this.quarofenTextBox72.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox72.TabIndex = 4;
			this.quarofenTextBox72.WordWrap = false;
			// 
			// quarofenTextBox25
			// 
			this.quarofenTextBox25.AllowEdit = true;
			this.quarofenTextBox25.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox25.GridCellBehaviour = false;
			this.quarofenTextBox25.Location = new System.Drawing.Point(384, 92);
			this.quarofenTextBox25.MemoEditBehaviour = false;
			this.quarofenTextBox25.Multiline = true;
			this.quarofenTextBox25.Name = "quarofenTextBox25";
			this.quarofenTextBox25.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox25.TabIndex = 4;
			this.quarofenTextBox25.WordWrap = false;
			// 
			// quarofenTextBox24
			// 
			this.quarofenTextBox24.AllowEdit = true;
			this.quarofenTextBox24.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox24.GridCellBehaviour = false;
			this.quarofenTextBox24.Location = new System.Drawing.Point(384, 69);
			this.quarofenTextBox24.MemoEditBehaviour = false;
			this.quarofenTextBox24.Multiline = true;
			this.quarofenTextBox24.Name = "quarofenTextBox24";
			this.quarofenTextBox24.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox24.TabIndex = 4;
			this.quarofenTextBox24.WordWrap = false;
			// 
			// quarofenTextBox27
			// 
			this.quarofenTextBox27.AllowEdit = true;
			this.quarofenTextBox27.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox27.GridCellBehaviour = false;
			this.quarofenTextBox27.Location = new System.Drawing.Point(384, 23);
			this.quarofenTextBox27.MemoEditBehaviour = false;
			this.quarofenTextBox27.Multiline = true;
			this.quarofenTextBox27.Name = "quarofenTextBox27";
			this.quarofenTextBox27.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox27.TabIndex = 4;
			this.quarofenTextBox27.WordWrap = false;
			// 
			// quarofenTextBox52
			// 
			this.quarofenTextBox52.AllowEdit = false;
			this.quarofenTextBox52.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox52.GridCellBehaviour = false;
			this.quarofenTextBox52.Location = new System.Drawing.Point(660, 46);
			this.quarofenTextBox52.MemoEditBehaviour = false;
			this.quarofenTextBox52.Multiline = true;
			this.quarofenTextBox52.Name = "quarofenTextBox52";
			this.quarofenTextBox52.ReadOnly = true;
			this.quarofenTextBox52.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox52.TabIndex = 4;
			this.quarofenTextBox52.TabStop = false;
			this.quarofenTextBox52.Text = "12/12/14";
			this.quarofenTextBox52.WordWrap = false;
			// 
			// quarofenTextBox51
			// 
			this.quarofenTextBox51.AllowEdit = false;
			this.quarofenTextBox51.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox51.GridCellBehaviour = false;
			this.quarofenTextBox51.Location = new System.Drawing.Point(660, 23);
			this.quarofenTextBox51.MemoEditBehaviour = false;
			this.quarofenTextBox51.Multiline = true;
			this.quarofenTextBox51.Name = "quarofenTextBox51";
			this.quarofenTextBox51.ReadOnly = true;
			this.quarofenTextBox51.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox51.TabIndex = 4;
			this.quarofenTextBox51.TabStop = false;
			this.quarofenTextBox51.WordWrap = false;
			// 
			// quarofenTextBox36
			// 
			this.quarofenTextBox36.AllowEdit = true;
			this.quarofenTextBox36.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox36.GridCellBehaviour = false;
			this.quarofenTextBox36.Location = new System.Drawing.Point(660, 0);
			this.quarofenTextBox36.MemoEditBehaviour = false;
			this.quarofenTextBox36.Multiline = true;
			this.quarofenTextBox36.Name = "quarofenTextBox36";
			this.quarofenTextBox36.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox36.TabIndex = 4;
			this.quarofenTextBox36.WordWrap = false;
			// 
			// quarofenTextBox26
			// 
			this.quarofenTextBox26.AllowEdit = true;
			this.quarofenTextBox26.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox26.GridCellBehaviour = false;
			this.quarofenTextBox26.Location = new System.Drawing.Point(384, 0);
			this.quarofenTextBox26.MemoEditBehaviour = false;
			this.quarofenTextBox26.Multiline = true;
			this.quarofenTextBox26.Name = "quarofenTextBox26";
			this.quarofenTextBox26.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox26.TabIndex = 4;
			this.quarofenTextBox26.WordWrap = false;
			// 
			// quarofenTextBox23
			// 
			this.quarofenTextBox23.AllowEdit = true;
			this.quarofenTextBox23.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox23.GridCellBehaviour = false;
			this.quarofenTextBox23.Location = new System.Drawing.Point(384, 46);
			this.quarofenTextBox23.MemoEditBehaviour = false;
			this.quarofenTextBox23.Multiline = true;
			this.quarofenTextBox23.Name = "quarofenTextBox23";
			this.quarofenTextBox23.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox23.TabIndex = 4;
			this.quarofenTextBox23.WordWrap = false;
			// 
			// quarofenTextBox9
			// 
			this.quarofenTextBox9.AllowEdit = true;
			this.quarofenTextBox9.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox9.GridCellBehaviour = false;
			this.quarofenTextBox9.Location = new System.Drawing.Point(24, 23);
			this.quarofenTextBox9.MemoEditBehaviour = false;
			this.quarofenTextBox9.Multiline = true;
			this.quarofenTextBox9.Name = "quarofenTextBox9";
			this.quarofenTextBox9.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox9.TabIndex = 4;
			this.quarofenTextBox9.WordWrap = false;
			// 
			// tabPage9
			// 
			this.tabPage9.Controls.Add(this.rowColLayout7);
			this.tabPage9.Location = new System.Drawing.Point(4, 22);
			this.tabPage9.Name = "tabPage9";
			this.tabPage9.Padding = new System.Windows.Forms.Padding(8);
			this.tabPage9.Size = new System.Drawing.Size(761, 385);
			this.tabPage9.TabIndex = 8;
			this.tabPage9.Text = "Αγορές";
			this.tabPage9.UseVisualStyleBackColor = true;
			// 
			// rowColLayout7
			// 
			this.rowColLayout7.Controls.Add(this.quarofenLabel64);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox73);
			this.rowColLayout7.Controls.Add(this.quarofenLabel24);
			this.rowColLayout7.Controls.Add(this.quarofenLabel44);
			this.rowColLayout7.Controls.Add(this.quarofenLabel45);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox53);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox54);
			this.rowColLayout7.Controls.Add(this.quarofenLabel22);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox31);
			this.rowColLayout7.Controls.Add(this.quarofenLabel35);
			this.rowColLayout7.Controls.Add(this.quarofenLabel38);
			this.rowColLayout7.Controls.Add(this.quarofenLabel40);
			this.rowColLayout7.Controls.Add(this.quarofenLabel37);
			this.rowColLayout7.Controls.Add(this.quarofenLabel36);
			this.rowColLayout7.Controls.Add(this.quarofenLabel23);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox29);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox46);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox45);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox50);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox49);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox48);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox47);
			this.rowColLayout7.Controls.Add(this.quarofenTextBox30);
			this.rowColLayout7.Controls.Add(this.quarofenGrid2);
			this.rowColLayout7.Controls.Add(this.quarofenLabel20);
			this.rowColLayout7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rowColLayout7.Location = new System.Drawing.Point(8, 8);
			this.rowColLayout7.Name = "rowColLayout7";
			this.rowColLayout7.Size = new System.Drawing.Size(745, 369);
			this.rowColLayout7.StretchHorizontally = true;
			this.rowColLayout7.StretchVertically = false;
			this.rowColLayout7.TabIndex = 1;
			// 
			// quarofenLabel64
			// 
			this.quarofenLabel64.AutoEllipsis = true;
			this.quarofenLabel64.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel64.Bold = false;
			this.quarofenLabel64.DebugLayout = false;
			this.quarofenLabel64.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel64.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel64.Location = new System.Drawing.Point(0, 46);
			this.quarofenLabel64.Name = "quarofenLabel64";
			this.quarofenLabel64.Reverse = false;
			this.quarofenLabel64.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel64.TabIndex = 21;
			this.quarofenLabel64.Text = "Προτειν. τιμή";
			this.quarofenLabel64.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox73
			// 
			this.quarofenTextBox73.AllowEdit = true;
			this.quarofenTextBox73.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox73.GridCellBehaviour = false;
			this.quarofenTextBox73.Location = new System.Drawing.Point(108, 46);
			this.quarofenTextBox73.MemoEditBehaviour = false;
			this.quarofenTextBox73.Multiline = true;
			this.quarofenTextBox73.Name = "quarofenTextBox73";
			this.quarofenTextBox73.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox73.TabIndex = 20;
			this.quarofenTextBox73.WordWrap = false;
			// 
			// quarofenLabel24
			// 
			this.quarofenLabel24.AutoEllipsis = true;
			this.quarofenLabel24.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel24.Bold = false;
			this.quarofenLabel24.DebugLayout = false;
			this.quarofenLabel24.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel24.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel24.Location = new System.Drawing.Point(0, 23);
			this.quarofenLabel24.Name = "quarofenLabel24";
			this.quarofenLabel24.Reverse = false;
			this.quarofenLabel24.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel24.TabIndex = 19;
			this.quarofenLabel24.Text = "Προτειν. ποσότητα";
			this.quarofenLabel24.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel44
			// 
			this.quarofenLabel44.AutoEllipsis = true;
			this.quarofenLabel44.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel44.Bold = false;
			this.quarofenLabel44.DebugLayout = false;
			this.quarofenLabel44.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel44.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel44.Location = new System.Drawing.Point(504, 115);
			this.quarofenLabel44.Name = "quarofenLabel44";
			this.quarofenLabel44.Reverse = false;
			this.quarofenLabel44.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel44.TabIndex = 17;
			this.quarofenLabel44.Text = "Τελευταία αγορά";
			this.quarofenLabel44.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel45
			// 
			this.quarofenLabel45.AutoEllipsis = true;
			this.quarofenLabel45.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel45.Bold = false;
			this.quarofenLabel45.DebugLayout = false;
			this.quarofenLabel45.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel45.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel45.Location = new System.Drawing.Point(504, 92);
			this.quarofenLabel45.Name = "quarofenLabel45";
			this.quarofenLabel45.Reverse = false;
			this.quarofenLabel45.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel45.TabIndex = 18;
			this.quarofenLabel45.Text = "Πρώτη αγορά";
			this.quarofenLabel45.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox53
			// 
			this.quarofenTextBox53.AllowEdit = false;
			this.quarofenTextBox53.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox53.GridCellBehaviour = false;
			this.quarofenTextBox53.Location = new System.Drawing.Point(624, 115);
			this.quarofenTextBox53.MemoEditBehaviour = false;
			this.quarofenTextBox53.Multiline = true;
			this.quarofenTextBox53.Name = "quarofenTextBox53";
			this.quarofenTextBox53.ReadOnly = true;
			this.quarofenTextBox53.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox53.TabIndex = 15;
			this.quarofenTextBox53.TabStop = false;
			this.quarofenTextBox53.Text = "12/12/14";
			this.quarofenTextBox53.WordWrap = false;
			// 
			// quarofenTextBox54
			// 
			this.quarofenTextBox54.AllowEdit = false;
			this.quarofenTextBox54.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox54.GridCellBehaviour = false;
			this.quarofenTextBox54.Location = new System.Drawing.Point(624, 92);
			this.quarofenTextBox54.MemoEditBehaviour = false;
			this.quarofenTextBox54.Multiline = true;
			this.quarofenTextBox54.Name = "quarofenTextBox54";
			this.quarofenTextBox54.ReadOnly = true;
			this.quarofenTextBox54.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox54.TabIndex = 16;
			this.quarofenTextBox54.TabStop = false;
			this.quarofenTextBox54.WordWrap = false;
			// 
			// quarofenLabel22
			// 
			this.quarofenLabel22.AutoEllipsis = true;
			this.quarofenLabel22.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel22.Bold = false;
			this.quarofenLabel22.DebugLayout = false;
			this.quarofenLabel22.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel22.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel22.Location = new System.Drawing.Point(0, 92);
			this.quarofenLabel22.Name = "quarofenLabel22";
			this.quarofenLabel22.Reverse = false;
			this.quarofenLabel22.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel22.TabIndex = 13;
			this.quarofenLabel22.Text = "Ποσ. παραγγελίας";
			this.quarofenLabel22.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox31
			// 
			this.quarofenTextBox31.AllowEdit = true;
			this.quarofenTextBox31.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox31.GridCellBehaviour = false;
			this.quarofenTextBox31.Location = new System.Drawing.Point(108, 23);
			this.quarofenTextBox31.MemoEditBehaviour = false;
			this.quarofenTextBox31.Multiline = true;
			this.quarofenTextBox31.Name = "quarofenTextBox31";
			this.quarofenTextBox31.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox31.TabIndex = 10;
			this.quarofenTextBox31.WordWrap = false;
			// 
			// quarofenLabel35
			// 
			this.quarofenLabel35.AutoEllipsis = true;
			this.quarofenLabel35.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel35.Bold = false;
			this.quarofenLabel35.DebugLayout = false;
			this.quarofenLabel35.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel35.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel35.Location = new System.Drawing.Point(0, 0);
			this.quarofenLabel35.Name = "quarofenLabel35";
			this.quarofenLabel35.Reverse = false;
			this.quarofenLabel35.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel35.TabIndex = 14;
			this.quarofenLabel35.Text = "Προμηθευτής";
			this.quarofenLabel35.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel38
			// 
			this.quarofenLabel38.AutoEllipsis = true;
			this.quarofenLabel38.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel38.Bold = false;
			this.quarofenLabel38.DebugLayout = false;
			this.quarofenLabel38.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel38.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel38.Location = new System.Drawing.Point(504, 46);
			this.quarofenLabel38.Name = "quarofenLabel38";
			this.quarofenLabel38.Reverse = false;
			this.quarofenLabel38.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel38.TabIndex = 14;
			this.quarofenLabel38.Text = "FIFO κόστος";
			this.quarofenLabel38.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel40
			// 
			this.quarofenLabel40.AutoEllipsis = true;
			this.quarofenLabel40.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel40.Bold = false;
			this.quarofenLabel40.DebugLayout = false;
			this.quarofenLabel40.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel40.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel40.Location = new System.Drawing.Point(504, 69);
			this.quarofenLabel40.Name = "quarofenLabel40";
			this.quarofenLabel40.Reverse = false;
			this.quarofenLabel40.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel40.TabIndex = 14;
			this.quarofenLabel40.Text = "Πρότυπο κόστος";
			this.quarofenLabel40.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel37
			// 
			this.quarofenLabel37.AutoEllipsis = true;
			this.quarofenLabel37.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel37.Bold = false;
			this.quarofenLabel37.DebugLayout = false;
			this.quarofenLabel37.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel37.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel37.Location = new System.Drawing.Point(504, 23);
			this.quarofenLabel37.Name = "quarofenLabel37";
			this.quarofenLabel37.Reverse = false;
			this.quarofenLabel37.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel37.TabIndex = 14;
			this.quarofenLabel37.Text = "Μέσο κόστος";
			this.quarofenLabel37.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel36
			// 
			this.quarofenLabel36.AutoEllipsis = true;
			this.quarofenLabel36.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel36.Bold = false;
			this.quarofenLabel36.DebugLayout = false;
			this.quarofenLabel36.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel36.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel36.Location = new System.Drawing.Point(504, 0);
			this.quarofenLabel36.Name = "quarofenLabel36";
			this.quarofenLabel36.Reverse = false;
			this.quarofenLabel36.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel36.TabIndex = 14;
			this.quarofenLabel36.Text = "Τελευταίο κόστος";
			this.quarofenLabel36.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenLabel23
			// 
			this.quarofenLabel23.AutoEllipsis = true;
			this.quarofenLabel23.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel23.Bold = false;
			this.quarofenLabel23.DebugLayout = false;
			this.quarofenLabel23.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.quarofenLabel23.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel23.Location = new System.Drawing.Point(0, 69);
			this.quarofenLabel23.Name = "quarofenLabel23";
			this.quarofenLabel23.Reverse = false;
			this.quarofenLabel23.Size = new System.Drawing.Size(107, 20);
			this.quarofenLabel23.TabIndex = 14;
			this.quarofenLabel23.Text = "Οριο παραγγελίας";
			this.quarofenLabel23.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quarofenTextBox29
			// 
			this.quarofenTextBox29.AllowEdit = true;
			this.quarofenTextBox29.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox29.GridCellBehaviour = false;
			this.quarofenTextBox29.Location = new System.Drawing.Point(108, 92);
			this.quarofenTextBox29.MemoEditBehaviour = false;
			this.quarofenTextBox29.Multiline = true;
			this.quarofenTextBox29.Name = "quarofenTextBox29";
			this.quarofenTextBox29.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox29.TabIndex = 9;
			this.quarofenTextBox29.WordWrap = false;
			// 
			// quarofenTextBox46
			// 
			this.quarofenTextBox46.AllowEdit = false;
			this.quarofenTextBox46.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox46.GridCellBehaviour = false;
			this.quarofenTextBox46.Location = new System.Drawing.Point(216, 0);
			this.quarofenTextBox46.MemoEditBehaviour = false;
			this.quarofenTextBox46.Multiline = true;
			this.quarofenTextBox46.Name = "quarofenTextBox46";
			this.quarofenTextBox46.ReadOnly = true;
			this.quarofenTextBox46.Size = new System.Drawing.Size(215, 20);
			this.quarofenTextBox46.TabIndex = 11;
			this.quarofenTextBox46.TabStop = false;
			this.quarofenTextBox46.WordWrap = false;
			// 
			// quarofenTextBox45
			// 
			this.quarofenTextBox45.AllowEdit = true;
			this.quarofenTextBox45.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox45.GridCellBehaviour = false;
			this.quarofenTextBox45.Location = new System.Drawing.Point(108, 0);
			this.quarofenTextBox45.MemoEditBehaviour = false;
			this.quarofenTextBox45.Multiline = true;
			this.quarofenTextBox45.Name = "quarofenTextBox45";
			this.quarofenTextBox45.Size = new System.Drawing.Size(107, 20);
			this.quarofenTextBox45.TabIndex = 11;
			this.quarofenTextBox45.WordWrap = false;
			// 
			// quarofenTextBox50
			// 
			this.quarofenTextBox50.AllowEdit = true;
			this.quarofenTextBox50.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox50.GridCellBehaviour = false;
			this.quarofenTextBox50.Location = new System.Drawing.Point(624, 69);
			this.quarofenTextBox50.MemoEditBehaviour = false;
			this.quarofenTextBox50.Multiline = true;
			this.quarofenTextBox50.Name = "quarofenTextBox50";
			this.quarofenTextBox50.Size = new System.Drawing.Size(83, 20);
			this.quarofenTextBox50.TabIndex = 11;
			this.quarofenTextBox50.WordWrap = false;
			// 
			// quarofenTextBox49
			// 
			this.quarofenTextBox49.AllowEdit = false;
			this.quarofenTextBox49.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox49.GridCellBehaviour = false;
			this.quarofenTextBox49.Location = new System.Drawing.Point(624, 46);
			this.quarofenTextBox49.MemoEditBehaviour = false;
			this.quarofenTextBox49.Multiline = true;
			this.quarofenTextBox49.Name = "quarofenTextBox49";
			this.quarofenTextBox49.ReadOnly = true;
			this.quarofenTextBox49.Size = new System.Drawing.Size(83, 20);
			this.quarofenTextBox49.TabIndex = 11;
			this.quarofenTextBox49.TabStop = false;
			this.quarofenTextBox49.WordWrap = false;
			// 
			// quarofenTextBox48
			// 
			this.quarofenTextBox48.AllowEdit = false;
			this.quarofenTextBox48.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox48.GridCellBehaviour = false;
			this.quarofenTextBox48.Location = new System.Drawing.Point(624, 23);
			this.quarofenTextBox48.MemoEditBehaviour = false;
			this.quarofenTextBox48.Multiline = true;
			this.quarofenTextBox48.Name = "quarofenTextBox48";
			this.quarofenTextBox48.ReadOnly = true;
			this.quarofenTextBox48.Size = new System.Drawing.Size(83, 20);
			this.quarofenTextBox48.TabIndex = 11;
			this.quarofenTextBox48.TabStop = false;
			this.quarofenTextBox48.WordWrap = false;
			// 
			// quarofenTextBox47
			// 
			this.quarofenTextBox47.AllowEdit = false;
			this.quarofenTextBox47.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(221)))), ((int)(((byte)(205)))));
			this.quarofenTextBox47.GridCellBehaviour = false;
			this.quarofenTextBox47.Location = new System.Drawing.Point(624, 0);
			this.quarofenTextBox47.MemoEditBehaviour = false;
			this.quarofenTextBox47.Multiline = true;
			this.quarofenTextBox47.Name = "quarofenTextBox47";
			this.quarofenTextBox47.ReadOnly = true;
			this.quarofenTextBox47.Size = new System.Drawing.Size(83, 20);
			this.quarofenTextBox47.TabIndex = 11;
			this.quarofenTextBox47.TabStop = false;
			this.quarofenTextBox47.WordWrap = false;
			// 
			// quarofenTextBox30
			// 
			this.quarofenTextBox30.AllowEdit = true;
			this.quarofenTextBox30.BackColor = System.Drawing.SystemColors.Window;
			this.quarofenTextBox30.GridCellBehaviour = false;
			this.quarofenTextBox30.Location = new System.Drawing.Point(108, 69);
			this.quarofenTextBox30.MemoEditBehaviour = false;
			this.quarofenTextBox30.Multiline = true;
			this.quarofenTextBox30.Name = "quarofenTextBox30";
			this.quarofenTextBox30.Size = new System.Drawing.Size(71, 20);
			this.quarofenTextBox30.TabIndex = 11;
			this.quarofenTextBox30.WordWrap = false;
			// 
			// quarofenGrid2
			// 
			this.quarofenGrid2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.quarofenGrid2.CurrentColNo = 0;
			this.quarofenGrid2.CurrentRowNo = 0;
			this.quarofenGrid2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.quarofenGrid2.FrozenColumns = 0;
			this.quarofenGrid2.Location = new System.Drawing.Point(0, 184);
			this.quarofenGrid2.Name = "quarofenGrid2";
			this.quarofenGrid2.QuickFindMode = false;
			this.quarofenGrid2.ReadOnly = false;
			this.quarofenGrid2.ReadWrite = true;
			this.quarofenGrid2.ShowRowNumbers = false;
			this.quarofenGrid2.Size = new System.Drawing.Size(743, 181);
			this.quarofenGrid2.TabIndex = 8;
			this.quarofenGrid2.Text = "quarofenGrid2";
			this.quarofenGrid2.TopVisibleRow = 0;
			this.quarofenGrid2.ViewportLeftOffset = 0;
			// 
			// quarofenLabel20
			// 
			this.quarofenLabel20.AutoEllipsis = true;
			this.quarofenLabel20.BackColor = System.Drawing.Color.Transparent;
			this.quarofenLabel20.Bold = true;
			this.quarofenLabel20.DebugLayout = false;
			this.quarofenLabel20.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
			this.quarofenLabel20.ForeColor = System.Drawing.SystemColors.ControlText;
			this.quarofenLabel20.Location = new System.Drawing.Point(0, 161);
			this.quarofenLabel20.Name = "quarofenLabel20";
			this.quarofenLabel20.Reverse = false;
			this.quarofenLabel20.Size = new System.Drawing.Size(191, 20);
			this.quarofenLabel20.TabIndex = 7;
			this.quarofenLabel20.Text = "Τιμές ανά προμηθευτή";
			this.quarofenLabel20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.customFieldsLayout);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(8);
			this.tabPage2.Size = new System.Drawing.Size(766, 385);
			this.tabPage2.TabIndex = 9;
			this.tabPage2.Text = "Ελεύθερα πεδία";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// customFieldsLayout
			// 
			this.customFieldsLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.customFieldsLayout.Location = new System.Drawing.Point(8, 8);
			this.customFieldsLayout.Name = "customFieldsLayout";
			this.customFieldsLayout.Size = new System.Drawing.Size(750, 369);
			this.customFieldsLayout.StretchHorizontally = true;
			this.customFieldsLayout.StretchVertically = false;
			this.customFieldsLayout.TabIndex = 0;
			// 
			// ItemsForm2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(787, 459);
			this.Name = "ItemsForm2";
			this.ShowFooter = false;
			this.Text = "Είδη Αποθήκης";
			this.tabs.ResumeLayout(false);
			this.header.ResumeLayout(false);
			this.header.PerformLayout();
			this.tabPage1.ResumeLayout(false);
			this.rowColLayout1.ResumeLayout(false);
			this.rowColLayout1.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.rowColLayout2.ResumeLayout(false);
			this.rowColLayout2.PerformLayout();
			this.tabPage4.ResumeLayout(false);
			this.rowColLayout6.ResumeLayout(false);
			this.rowColLayout6.PerformLayout();
			this.tabPage8.ResumeLayout(false);
			this.rowColLayout8.ResumeLayout(false);
			this.rowColLayout8.PerformLayout();
			this.tabPage9.ResumeLayout(false);
			this.rowColLayout7.ResumeLayout(false);
			this.rowColLayout7.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
