/*
 * Shows a list of rows supplied by the caller in a read-only grid sized to fill the form above the
 * status bar. SetData sets the title, builds the grid with the given columns, binds the rows under
 * "rows" and shows the row count.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EvriRio;

namespace DBU.Forms
{
	public class ReadOnlyGridForm : QuarofenForm
	{
		private StatusBar statusBar1;
		private StatusBarPanel sbRecords;

	#region konstruktor InitializeComponent
		public ReadOnlyGridForm()
		{
			InitializeComponent();
		}
	
		void InitializeComponent()
		{
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.sbRecords = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.sbRecords)).BeginInit();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 440);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
									this.sbRecords});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(912, 22);
			this.statusBar1.TabIndex = 0;
			this.statusBar1.Text = "statusBar1";
			
			// 
			// sbRecords
			// 
			this.sbRecords.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbRecords.Name = "sbRecords";
			this.sbRecords.Text = "Records:";
			this.sbRecords.Width = 895;
			// 
			// ReadOnlyGridForm
			// 
			this.ClientSize = new System.Drawing.Size(912, 462);
			this.Controls.Add(this.statusBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MaximizeBox = true;
			this.MinimizeBox = true;
			this.Name = "ReadOnlyGridForm";
			((System.ComponentModel.ISupportInitialize)(this.sbRecords)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		public void SetData(string title, ModelList rows, QuarofenGridColumnCollection columns)
		{
			this.Text = title;
			
			postInit(rows, columns);
			sbRecords.Text = rows.Count.ToString() + " εγγραφές";
		}
		
		void postInit(ModelList rows, QuarofenGridColumnCollection columns)
		{
			var g = new QuarofenGrid();
			g.AttributeName = "rows";
			g.ModelFactory = ModelBase.DefaultFactory;
			g.Location = new Point(8, 8);
			// With the designer size of 912×462 and a 22-pixel status bar, the grid is 896×424
			// with an 8-pixel margin, and the anchors keep it resizing with the form.
			g.Size = new Size(this.ClientRectangle.Width - 16, this.ClientRectangle.Height - 16 - statusBar1.Height);
			g.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			g.ReadOnly = true;
			g.Columns.AddRange(columns);
			this.Controls.Add(g);
			
			var model = new ModelBase();
			model["rows"] = rows;
			g.Bind(model);
		}
	}
}
