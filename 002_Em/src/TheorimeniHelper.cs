using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	/// <summary>
	/// Manages the process of making theorimeni reports.
	/// </summary>
	internal class TheorimeniHelper
	{
		private EmDatabase database;

		// These are used to retrive required data to show in the 'confirm report options - paginator theorimomeni'
		// and to store the new totals at the end.
		private SubTable saveSubTable;
		private string savePaCode;
		private string reportCaption;
		private bool showTransferTotals;
		private bool saveTransferTotals;

		// Running totals for the theorimeniColumns.
		private int theorimeniPageNo;
		private TheorimeniColumnCollection columns = new TheorimeniColumnCollection();
		
		
		// Variables needed by the 'Confirm report options popup'
		private IModel notifyUserVariables;
		private List<QuarofenTextBox> notifyUserTextBoxes;

		public TheorimeniHelper(EmDatabase database, SubTable saveSubTable, string savePaCode, string reportCaption, bool showTransferTotals, bool saveTransferTotals)
		{
			this.database = database;
			this.saveSubTable = saveSubTable;
			this.savePaCode = savePaCode;
			this.reportCaption = reportCaption;
			this.showTransferTotals = showTransferTotals;
			this.saveTransferTotals = saveTransferTotals;
		}

		public TheorimeniColumnCollection Columns
		{
			get { return columns; }
		}

		/// <summary>
		/// Shows the user the confirm report settings and if ok it stores the changes.
		/// </summary>
		private bool notifyUser(Form ownerForm)
		{
			notifyUserVariables = new ModelBase();
			notifyUserTextBoxes = new List<QuarofenTextBox>();

			QuarofenTextBox ftb;
			QuarofenForm popup = new QuarofenForm();
			popup.Text = reportCaption;

			// Οθόνη ρυθμίσεων
			popup.Say(1, 1, "Θεωρημένη εκτύπωση");
			popup.Line(2, 1, 100);

			popup.Say(3, 1, "Τίτλος εκτύπωσης");
			popup.Show(3, 22, 60, "CAPTION");
			
			popup.Say(4, 1, "Αριθμός 1ης σελίδας");
			ftb = popup.Get(4, 22, 8, "PAGE", 0, HorizontalAlignment.Right);
			ftb.ReadOnly = true;
			notifyUserTextBoxes.Add(ftb);

			// Συμπεριλαμβάνω τον 'CAPTION'
			notifyUserVariables["CAPTION"] = reportCaption;

			// Το PAGE που θα εμφανιστει στο popup
			notifyUserVariables["PAGE"] = theorimeniPageNo + 1;

			// Τώρα για να εμφανιστούν ΜΟΝΟ αυτά που επιτρέπομαι να διαβάσω το popup σχεδιάζει
			// τοεικονίδια και τα τοποθετεί στατικά (κλειδώνει τα πεδία με ReadOnly)
			int nextRowPosition = 6;
			for (int i = 0; i < columns.Count; i++)
			{
				TheorimeniColumn column = columns[i];
				if (column.Transferable)
				{
					popup.Say(nextRowPosition, 1, column.Caption);

					ftb = popup.Get(nextRowPosition, 22, 15, "COL_" + i.ToString(), 2, HorizontalAlignment.Right);
					ftb.ReadOnly = true;
					notifyUserTextBoxes.Add(ftb);

					nextRowPosition++;

					// Only transferable columns get a COL_ field, so the index i stays tied to the
					// column position and is read back under the same key after the dialog.
					notifyUserVariables["COL_" + i.ToString()] = column.ReportTotal;
				}
			}

			popup.Line(24, 1, 100);

			popup.Say(25, 1, "Οταν είστε έτοιμος πατήστε ENTER για να αρχίσει η εκτύπωση");

			popup.CommandKey += new ModelFormProcessCommandKeyHandler(notifyUserPopup_CommandKey);
			popup.Bind(notifyUserVariables);
			if (popup.ShowDialog(ownerForm) == DialogResult.Cancel)
				return false;
	
			// The dialog shows the next page number to print, so one is taken off to get the last
			// printed page; OnHeaderNeeded adds one before printing each page.
			theorimeniPageNo = Cv.ToInteger(notifyUserVariables["PAGE"]) - 1;

			for (int i = 0; i < columns.Count; i++)
			{
				TheorimeniColumn column = columns[i];
				if (column.Transferable)
				{
					column.ReportTotal = Cv.ToDecimal(notifyUserVariables["COL_" + i.ToString()]);
				}
			}

			return true;
		}

		/// <summary>
		/// Enable CTRL + P key so the user can interect
		/// </summary>
		bool notifyUserPopup_CommandKey(QuarofenForm sender, Keys keyData)
		{
			// Ctrl+P unlocks every field, so the start page and carried totals can be corrected
			// before printing; without it they stay read-only.
			if (keyData == (Keys.P | Keys.Control))
			{
				foreach (QuarofenTextBox ftb in notifyUserTextBoxes)
				{
					ftb.ReadOnly = false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// This method should always be called before starting the preview/print report
		/// </summary>
		public bool BeforeReport(Form ownerForm)
		{
			// With transfer totals the page number and totals come from the saved record and the
			// user confirms them; otherwise every run starts at page 1 with zero totals.
			if (showTransferTotals)
			{
				loadFromArtabl();
				// Cancelling the dialog makes BeforeReport return false, and the caller is
				// expected not to start the report.
				if (!notifyUser(ownerForm))
					return false;
			}
			else
			{
				theorimeniPageNo = 0;
				columns.ClearAllTotals();
			}
			
			return true;
		}

		/// <summary>
		/// This method should always be called after the preview/print report is finished
		/// </summary>
		public void AfterReport()
		{
			// The page number and totals are saved only when both flags are set, so a preview with
			// saveTransferTotals off leaves the stored counters unchanged.
			if (showTransferTotals && saveTransferTotals)
				saveToArtabl();
		}

		/// <summary>
		/// Adds header lines to the paginator
		/// </summary>
		public void OnHeaderNeeded(IReportPaginator paginator)
		{
			// Blank lines needed for printing on theorimenes
			if (showTransferTotals)
			{
				// These blank lines are printed only on certified paper, ahead of the company
				// headers.
				for (int i = 0; i < database.CompanySettings.BlankLinesOnTheorimenes; i++)
					paginator.LineFinished(null);
			}

			// Company report headers
			for (int i = 0; i < database.CompanySettings.ReportsHeaders.Length; i++)
			{
				int pageHeaderLen = database.CompanySettings.ReportsHeaders[i].Length;
				// The first empty header line ends the header block, and later entries are skipped
				// even if they are filled.
				if (pageHeaderLen == 0)
					break;
				paginator.AddString(database.CompanySettings.ReportsHeaders[i], pageHeaderLen, HorizontalAlignment.Left);
				paginator.LineFinished(null);
			}

			// The page number is raised here, once per header, so after the report it holds the
			// last printed page, which saveToArtabl stores.
			theorimeniPageNo++;
			paginator.JustifiedLine(Cv.ToString(DateTime.Today), string.Empty, "Σελίδα: " + theorimeniPageNo.ToString());
			paginator.JustifiedLine(string.Empty, reportCaption, string.Empty);
			paginator.LineFinished(null);

			Columns.PrintColumnHeaders(paginator);

			paginator.SeparatorLine(false);

			if (showTransferTotals)
			{
				if (columns.Count > 0)
				{
					// The total carried over is printed under the column headers, and three footer
					// lines are kept for the page total, the separator and the carried or grand
					// total.
					Columns.PrintTotalsApoMetafora(paginator);
					paginator.FooterLines = 3;
				}
			}
			else
				paginator.FooterLines = 0;

		}

		/// <summary>
		/// Adds footer lines to the paginator
		/// </summary>
		public void OnFooterNeeded(IReportPaginator paginator, bool reportFinished)
		{
			if (columns.Count == 0)
				return;

			if (showTransferTotals)
			{
				paginator.SeparatorLine(false);
				Columns.PrintPageTotals(paginator);

				if (reportFinished)
					Columns.PrintGrandTotals(paginator);
				else
					Columns.PrintTotalsSeMetafora(paginator);

				// Page totals are cleared only after the footer prints, so each footer shows only
				// the amounts added on that page.
				columns.ClearPageTotals();
			}
			else
			{
				if (reportFinished)
				{
					paginator.SeparatorLine(false);
					Columns.PrintGrandTotals(paginator);
				}
			}
		}

		/// <summary>
		/// Reloads the page number and the totals from the saved data
		/// </summary>
		public void ResetTotals()
		{
			loadFromArtabl();
		}

		private void loadFromArtabl()
		{
			ArtablRec rec = (ArtablRec)saveSubTable.LoadRec(savePaCode);
			// A missing record is replaced by a new empty one that is never saved here, so a first
			// run reads page 0 and zero totals.
			if (rec == null)
				rec = (ArtablRec)saveSubTable.Create();

			// Parameter 1 holds the page number, so a transferable column should never use PaparNo
			// 1, or it would overwrite it.
			theorimeniPageNo = Cv.ToInteger(rec.PaParGet(1));

			foreach(TheorimeniColumn theorimeniColumn in columns)
			{
				// Columns with PaparNo 0 have no stored slot and keep their current totals.
				if (theorimeniColumn.Transferable && theorimeniColumn.PaparNo != 0)
				{
					theorimeniColumn.PageTotal = 0;
					theorimeniColumn.ReportTotal = Cv.ToDecimal(rec.PaParGet(theorimeniColumn.PaparNo));
				}
			}
		}
		
		private void saveToArtabl()
		{
			bool isNew = false;

            ArtablRec rec = (ArtablRec)saveSubTable.LoadRec(savePaCode);
			if (rec == null)
			{
				rec = (ArtablRec)saveSubTable.Create();
				rec.PinCode = saveSubTable.Code;
				rec.PaCode = savePaCode;
				rec.PaDescr = "Δεδομένα θεωρημένης εκτύπωσης";
				isNew = true;
			}

			rec.PaParSet(1, Cv.ToString(theorimeniPageNo));

			foreach (TheorimeniColumn theorimeniColumn in columns)
				if (theorimeniColumn.Transferable && theorimeniColumn.PaparNo != 0)
					rec.PaParSet(theorimeniColumn.PaparNo, Cv.ToString(theorimeniColumn.ReportTotal));

			// A new record is inserted only on the first save; later saves update the same PaCode
			// record.
			if (isNew)
				rec.Insert();
			else
				rec.Update();
		}
	}
}
