/*
 * Shows a report's output in a window while a BackgroundWorker produces it. The caller sets
 * Handler and ExecutionParams before showing the form. OnShown starts the worker, Handler runs on
 * the worker thread and reports StreamingPaginatorEvent objects through ReportProgress, and these
 * arrive on the UI thread in backgroundWorker_ProgressChanged. Header lines fill a fixed top list
 * until the first body line appears, after which repeated page headers are dropped; body lines
 * fill a scrolling list, and each related record is remembered by its list index. Zooming on a
 * body line raises Zoom with that record, and F10 or the print button raises Reprint.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvriRio.Reports.Paginator;

namespace EvriRio.Reports.Executor {
	/// <summary>
	/// Passed to the worker as its argument and handed back to Zoom and Reprint listeners.
	/// </summary>
	public class ExecutionParams {
		public ReportBase Report;
		public Criteria.BaseCriteria Criteria;
		public ReportOutputInfo Output;
	}

	public class ReportViewForm : Form {
		private BackgroundWorker backgroundWorker;
		private ListBox lstReportBody;
		private ListBox lstReportHeader;
		/// <summary>
		/// Report width in characters; rule lines, formatted cells and the closing banner are all
		/// this wide.
		/// </summary>
		private int lineWidth = 136;
		private Panel panel1;
		private Button btnPrint;
		private Button btnZoom;

		// flags gia tin catharisi ton grammon pou epanalamvanontai
		// se multi paging report
		private bool firstHeaderFinished;

		// index: arithmos tou record mesa stin lstReportBody.Items (keys)
		// data: to Record pou antistoixei sto record pou emfanizetai (values)
		private Hashtable recordsByIndex;



		public ReportViewForm() {
			InitializeComponent();

			BackColor = QuarofenControls.BgColor;
			ClientSize = QuarofenControls.GetSize(134, 25);	// αρχικό μέγεθος της φόρμας

			// Print stays off until the worker finishes without error.
			btnPrint.Enabled = false;
			lstReportBody.Items.Clear();
			lstReportHeader.Items.Clear();
			recordsByIndex = new Hashtable();
		}

		protected override void OnShown(EventArgs e) {
			// ExecutionParams must be assigned before the form is shown; it becomes
			// DoWorkEventArgs.Argument for Handler.
			backgroundWorker.RunWorkerAsync(ExecutionParams);
		}

		protected override void OnClosed(EventArgs e) {
			// This only requests cancellation; Handler has to check CancellationPending for the
			// work to stop.
			if (backgroundWorker.IsBusy)
				backgroundWorker.CancelAsync();

			base.OnClosed(e);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportViewForm));
			this.lstReportBody = new System.Windows.Forms.ListBox();
			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.lstReportHeader = new System.Windows.Forms.ListBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnPrint = new System.Windows.Forms.Button();
			this.btnZoom = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstReportBody
			// 
			this.lstReportBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lstReportBody.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstReportBody.Font = new System.Drawing.Font("Lucida Console", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
			this.lstReportBody.FormattingEnabled = true;
			this.lstReportBody.HorizontalScrollbar = true;
			this.lstReportBody.IntegralHeight = false;
			this.lstReportBody.ItemHeight = 11;
			this.lstReportBody.Location = new System.Drawing.Point(12, 127);
			this.lstReportBody.Name = "lstReportBody";
			this.lstReportBody.Size = new System.Drawing.Size(158, 83);
			this.lstReportBody.TabIndex = 0;
			this.lstReportBody.DoubleClick += new System.EventHandler(this.lstReportBody_DoubleClick);
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.WorkerSupportsCancellation = true;
			this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
			this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
			// 
			// lstReportHeader
			// 
			this.lstReportHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lstReportHeader.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstReportHeader.Font = new System.Drawing.Font("Lucida Console", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
			this.lstReportHeader.FormattingEnabled = true;
			this.lstReportHeader.HorizontalScrollbar = true;
			this.lstReportHeader.IntegralHeight = false;
			this.lstReportHeader.ItemHeight = 11;
			this.lstReportHeader.Location = new System.Drawing.Point(12, 46);
			this.lstReportHeader.Name = "lstReportHeader";
			this.lstReportHeader.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.lstReportHeader.Size = new System.Drawing.Size(158, 75);
			this.lstReportHeader.TabIndex = 0;
			this.lstReportHeader.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Location = new System.Drawing.Point(80, 5);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(200, 100);
			this.panel1.TabIndex = 1;
			// 
			// btnPrint
			// 
			this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrint.Location = new System.Drawing.Point(305, 224);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(100, 23);
			this.btnPrint.TabIndex = 2;
			this.btnPrint.Text = "Εκτύπωση";
			this.btnPrint.UseVisualStyleBackColor = true;
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnZoom
			// 
			this.btnZoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnZoom.Location = new System.Drawing.Point(199, 224);
			this.btnZoom.Name = "btnZoom";
			this.btnZoom.Size = new System.Drawing.Size(100, 23);
			this.btnZoom.TabIndex = 2;
			this.btnZoom.Text = "Zoom";
			this.btnZoom.UseVisualStyleBackColor = true;
			this.btnZoom.Click += new System.EventHandler(this.btnZoom_Click);
			// 
			// ReportViewForm
			// 
			this.ClientSize = new System.Drawing.Size(420, 259);
			this.Controls.Add(this.btnZoom);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.lstReportBody);
			this.Controls.Add(this.lstReportHeader);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ReportViewForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}



		public DoWorkEventHandler Handler;
		public ExecutionParams ExecutionParams;

		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
			// Runs on the worker thread, so Handler must not touch controls and reaches the form
			// only through progress reports; an exception here, including a null Handler, comes
			// back as e.Error in RunWorkerCompleted.
			Handler(sender, e);
		}

		private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
			// Progress reports carrying any other UserState are ignored.
			StreamingPaginatorEvent paginatorInfo = e.UserState as StreamingPaginatorEvent;
			if (paginatorInfo == null) {
				return;
			}

			if (paginatorInfo.Type == StreamingPaginatorEventType.BeforeReport) {
				background_beforeReport();
				return;
			}

			if (paginatorInfo.Type == StreamingPaginatorEventType.LineAvailable) {
				background_lineAvailable(paginatorInfo.Line);
				return;
			}

			if (paginatorInfo.Type == StreamingPaginatorEventType.AfterReport) {
				background_afterReport();
				return;
			}
		}

		private void background_beforeReport() {
		}

		private void background_lineAvailable(CellsLine lineData) {
			// Once the first body line has been shown, every later header line, rules included, is
			// skipped, so page headers repeated on later pages are not shown again.
			if (lineData.IsHeader && firstHeaderFinished)
				return;

			if (lineData.Type == CellsLineType.HorizontalLine) {
				string line = new string('-', lineWidth);
				background_addLine(line, lineData.IsHeader, lineData.RelatedRecord);
				return;
			}

			if (lineData.Type == CellsLineType.HorizontalLineDouble) {
				string line = new string('=', lineWidth);
				background_addLine(line, lineData.IsHeader, lineData.RelatedRecord);
				return;
			}

			// Page breaks and the finished marker produce no visible line.
			if (lineData.Type == CellsLineType.PageBreak)
				return;

			if (lineData.Type == CellsLineType.ReportFinished)
				return;

			if (lineData.Type == CellsLineType.Cells) {

				if (lineData.IsHeader) {	// header
					if (!firstHeaderFinished) {
						string strLine0 = lineData.FormatAsString(lineWidth, true);
						background_addLine(strLine0, lineData.IsHeader, lineData.RelatedRecord);
					}
					return;
				}

				// body
				string strLine = lineData.FormatAsString(lineWidth, true);
				background_addLine(strLine, lineData.IsHeader, lineData.RelatedRecord);

				// Only a body Cells line ends the header phase; a body rule line alone does not.
				firstHeaderFinished = true;
			}
		}

		private void background_addLine(string line, bool insideHeader, Record relatedRecord) {

			// header
			if (insideHeader) {
				lstReportHeader.Items.Add(line);
				// The header list grows to fit exactly its lines, and the layout pass then shrinks
				// the body list below it.
				lstReportHeader.Height = lstReportHeader.Items.Count * lstReportHeader.ItemHeight;

				// allazei to height tis lstReportBody anallogws tou lstReportHeader
				this.PerformLayout();
				return;
			}

			// body
			if (relatedRecord != null) {
				// The index is read before the line is added, so it equals the line's position;
				// lines without a record get no entry, which is how onZoom tells them apart.
				int index = lstReportBody.Items.Count;
				recordsByIndex[index] = relatedRecord;
			}

			lstReportBody.Items.Add(line);
		}

		private void background_afterReport() {
		}

		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			if (e.Error == null) {
				btnPrint.Enabled = true;		// enables the Print button

				string strDenota = " Τέλος εκτύπωσης ";
				// Centres the banner: the text is 17 characters, so PadLeft to (136 + 17) / 2 = 76
				// adds 59 dashes and PadRight to 136 adds 60.
				strDenota = strDenota.PadLeft((lineWidth + strDenota.Length) / 2, '-');
				strDenota = strDenota.PadRight(lineWidth, '-');
				lstReportBody.Items.Add(strDenota);

				return;
			}

			// On failure the print button stays disabled and only the error message is shown.
			Quest.Inform("Σφάλμα κατά την εκτέλεση:\r\n" + e.Error.Message, this);
		}

		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout(levent);
			int pad = 8;
			int headerHeight = 0;

			// bottom controls
			btnPrint.Top = ClientSize.Height - btnPrint.Height - pad;
			btnZoom.Top = ClientSize.Height - btnZoom.Height - pad;
			btnPrint.Left = ClientSize.Width - btnPrint.Width - pad;
			btnZoom.Left = btnPrint.Left - btnZoom.Width - pad;

			panel1.Top = pad;
			panel1.Left = pad;
			panel1.Width = ClientSize.Width - pad - pad;
			// The panel's height leaves room for the button row and three gaps.
			panel1.Height = ClientSize.Height - pad - pad - btnPrint.Height - pad;

			// panel layout
			lstReportHeader.Top = panel1.Top + 1;
			lstReportHeader.Left = panel1.Left + 1;
			lstReportHeader.Width = panel1.Width - 2;

			lstReportBody.Top = lstReportHeader.Bottom + headerHeight;
			lstReportBody.Left = panel1.Left + 1;
			lstReportBody.Width = panel1.Width - 2;
			lstReportBody.Height = panel1.Height - lstReportHeader.Height - 2 - headerHeight;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// F10 is ignored while the report is still running.
			if (keyData == Keys.F10 && !backgroundWorker.IsBusy) {
				onReprint();
				return true;
			}

			// Enter zooms only when the body list has focus; otherwise the key is not handled
			// here.
			if (keyData == Keys.Return) {
				if (lstReportBody.Focused) {
					onZoom();
					return true;
				}
			}

			if (keyData == Keys.Escape) {
				Close();
				return true;
			}

			return false;
		}

		public event ReportViewFormZoomEventHandler Zoom;
		public event ReportViewFormReprintEventHandler Reprint;

		private void onZoom() {
			int lineIndex = lstReportBody.SelectedIndex;
			// SelectedIndex is -1 with nothing selected, which is never a key, so no event is
			// raised.
			if (!recordsByIndex.ContainsKey(lineIndex))
				return;

			Record record = (Record)recordsByIndex[lineIndex];
			if (record == null)
				return;

			if (Zoom != null) {
				Zoom(this, ExecutionParams, record);
			}
		}

		private bool onReprint() {
			if (Reprint != null) Reprint(this, ExecutionParams);

			return true;
		}

		private void btnPrint_Click(object sender, EventArgs e) {
			onReprint();
		}

		private void btnZoom_Click(object sender, EventArgs e) {
			onZoom();
		}

		private void lstReportBody_DoubleClick(object sender, EventArgs e) {
			onZoom();
		}
	}

}
