/*
 * Shows a VAT summary for eight VAT categories, keyed "01" to "08" in the FpaCategories table.
 * Each category has a row of net and VAT amounts for sales and purchases, followed by a totals
 * row. On show, the form builds the grid and loads the stored amounts into the shared "Lines" list
 * of formModel. F9 clears the stored amounts. F10 asks for a date period, recomputes the amounts
 * from income and expense entries on a background worker, and writes them back. Both keys then
 * reload the grid. Ctrl+P prints the rows currently held in formModel through the nested report
 * class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using EvriRio.Reports.Executor;

namespace Sx
{
	public class VatImageForm : QuarofenForm
	{
		private SxDatabase database;

		private QuarofenGrid grid;
		/// <summary>
		/// Holds the "Lines" list that the grid binds to and that the report reads when printing.
		/// OnShown replaces this instance before binding.
		/// </summary>
		private IModel formModel = new ModelBase();

		/// <summary>
		/// The period defaults to the first day of the current month through today. Quest.GetDates
		/// updates these fields by ref, so the last period chosen is offered again on the next
		/// recalculation.
		/// </summary>
		private DateTime toDate = DateTime.Today;
		private DateTime fromDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);


		/// <summary>
		/// Constructor
		/// </summary>
		public VatImageForm(SxDatabase database)
		{
			Text = "Εικόνα Φ.Π.Α.";
			SetSize(13, 100);

			this.database = database;
		}
		/// <summary>
		/// Προετοιμασία της φόρμας.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			CloseOnEscape = true;

			doSays();

			// Simple grid.
			formModel = new ModelBase();
			// The grid was created in doSays against the "Lines" key, so this list must exist
			// before Bind and before loadData fills it.
			formModel["Lines"] = new ModelList();
			Bind(formModel);

			// Have data...
			loadData();
		}
		/// <summary>
		/// Συντόμευσεις.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.F9)
			{
				// Reloading after each action refreshes the grid from the stored records instead
				// of from in-memory values.
				zeroData();
				loadData();
				// Returning true marks the key as handled, so the base class does not process it
				// as well.
				return true;
			}
			else if (keyData == Keys.F10)
			{
				recalc();
				loadData();
				return true;
			}
			else if (keyData == (Keys.Control | Keys.P))
			{
				print();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}
		/// <summary>
		/// Φτιάχνουμε το γρίντ.
		/// </summary>
		private void doSays()
		{
			// Γρίντ, να φαίνονται οι γνωστές στήλες εγγραφών...
			QuarofenGridColumnCollection cols = new QuarofenGridColumnCollection();
			// Each column key must match a key that loadData sets on the row models, or that
			// column stays empty.
			cols.Add(new QuarofenGridColumn("CAPTION", "Κατηγορία", 10, -1, HorizontalAlignment.Left, null));
			cols.Add(new QuarofenGridColumn("KAP", "Καθαρή αξία\r\nΠωλήσεων", 15, 2, HorizontalAlignment.Right, null));
			cols.Add(new QuarofenGridColumn("AFP", "Αξία ΦΠΑ\r\nΠωλήσεων", 15, 2, HorizontalAlignment.Right, null));
			cols.Add(new QuarofenGridColumn("KAA", "Καθαρή αξία\r\nΑγορών", 15, 2, HorizontalAlignment.Right, null));
			cols.Add(new QuarofenGridColumn("AFA", "Αξία ΦΠΑ\r\nΑγορών", 15, 2, HorizontalAlignment.Right, null));
			cols.Add(new QuarofenGridColumn("GIVE", "Προς απόδοση", 13, 2, HorizontalAlignment.Right, null));
			// Ανάθεση γρίντ.
			grid = Grid(1, 1, 11, 100, "Lines", cols, ModelBase.DefaultFactory);
			grid.ReadOnly = true;

			// Labels...
			Say(13, 1, "F9: Μηδενισμός,  F10: Υπολογισμός,  Ctrl+P: Εκτύπωση");
		}
		/// <summary>
		/// Φορτώνουμε τα αποθηκευμένα δεδομένα από τη βάση.
		/// </summary>
		private void loadData()
		{
			decimal kap_total = 0;
			decimal afp_total = 0;
			decimal kaa_total = 0;
			decimal afa_total = 0;
			decimal give_total = 0;

			ModelList grid_list = formModel.RelatedModelList("Lines");
			grid_list.Clear();

			// Prefixing "0" turns n = 1..8 into the two-character codes "01" to "08".
			for (int n = 1; n <= 8; n++)
			{
				// Κλειδώνουμε σε δ/λεψήφια κωδικό
				string pacode = "0" + n.ToString();
				// When a category record is missing, a freshly created record is used instead, so
				// all eight rows still appear.
				SxtablRec rec = (SxtablRec)database.Sxtabl.FpaCategories.LoadRec(pacode) ?? (SxtablRec)database.Sxtabl.Create();

				// PaPar01: Ποσοστό ΦΠΑ
				// PaPar10: Καθαρή αξία πωλ.
				// PaPar11: Αξία ΦΠΑ πωλ.
				// PaPar12: Καθαρή αξία αγ.
				// PaPar13: Αξία ΦΠΑ αγ.
				decimal fpa_value = Cv.ToDecimal(rec.PaPar01);
				decimal kap = Cv.ToDecimal(rec.PaPar10);
				decimal afp = Cv.ToDecimal(rec.PaPar11);
				decimal kaa = Cv.ToDecimal(rec.PaPar12);
				decimal afa = Cv.ToDecimal(rec.PaPar13);
				// The amount to pay is sales VAT minus purchase VAT. For example, 240 - 130 gives
				// 110; the result goes negative when purchase VAT is higher.
				decimal give = afp - afa;

				IModel m = new ModelBase();
				m["CAPTION"] = n.ToString() + ": " + Cv.ToString(fpa_value) + "%";
				m["KAP"] = kap;
				m["AFP"] = afp;
				m["KAA"] = kaa;
				m["AFA"] = afa;
				m["GIVE"] = give;

				grid_list.Add(m);

				// Σύνολα...
				kap_total += kap;
				afp_total += afp;
				kaa_total += kaa;
				afa_total += afa;
				give_total += give;
			}

			// Σύνολα...
			IModel t = new ModelBase();
			t["CAPTION"] = "Σύνολα";
			t["KAP"] = kap_total;
			t["AFP"] = afp_total;
			t["KAA"] = kaa_total;
			t["AFA"] = afa_total;
			t["GIVE"] = give_total;

			grid_list.Add(t);
		}
		/// <summary>
		/// Μηδενισμός αρχείων FpaCategories, μονάχα τα 4 fields τιμών.
		/// </summary>
		private void zeroData()
		{
			// Only the four amount fields of existing records are blanked. The rate in PaPar01 is
			// kept, and missing categories are skipped.
			for (int n = 1; n <= 8; n++)
			{
				// Κλειδώνουμε σε δ/λεψήφια κωδικό
				string pacode = "0" + n.ToString();
				SxtablRec rec = (SxtablRec)database.Sxtabl.FpaCategories.LoadRec(pacode);

				if (rec != null)
				{
					rec.PaPar10 = string.Empty;
					rec.PaPar11 = string.Empty;
					rec.PaPar12 = string.Empty;
					rec.PaPar13 = string.Empty;

					rec.Update();
				}
			}
		}
		/// <summary>
		/// Επαναυπολογισμός Εικόνας ΦΠΑ - επεξεργασία ανά αρχείο.
		/// </summary>
		private void recalc()
		{
			// If the user cancels the date prompt, nothing runs and the stored amounts stay as
			// they are.
			if (false == Quest.GetDates("Περίοδος υπολογισμού ΦΠΑ", ref fromDate, ref toDate, this))
			{
				return;
			}

			Quest.Progress("Υπολογισμός...", recalc_bg, null, this);
		}
		private void recalc_bg(object sender, DoWorkEventArgs args)
		{
			// Progress reports go through this worker. Reports run from 0 to 100 across both
			// passes, and then 99 marks the save step.
			BackgroundWorker worker = (BackgroundWorker)sender;
			worker.ReportProgress(1, "Ευρεση παραστατικών");

			/*
			 * Παίρνουμε τις άμεσες γραμμές ΦΠΑ από τα παραστατικά εσόδων και εξόδων
			 * Από το sxtabl, έσοδα και έξοδα, παίρνουμε τους κωδικούς που έχουν PIN_CODE ESO, EXO
			 * και μέσα στις τιμές PaPar01 έχουν το πρόσημο, που σημαίνει + = απλή, - = πιστωτικό
			 */
			
			Hashtable incomesSigns = new Hashtable();
			Hashtable expensesSigns = new Hashtable();

			ModelList incomeTypes = database.Sxtabl.LoadMany("PIN_CODE = 'ESO'");
			ModelList expenseTypes = database.Sxtabl.LoadMany("PIN_CODE = 'EXO'");

			foreach (SxtablRec rec in incomeTypes)
			{
				// Signs are keyed by document type code, and recalc_bg_one looks up each entry's
				// INVCODE in this table. A type missing here causes its entries to be ignored.
				incomesSigns[rec.PaCode] = QuarofenStr.Sign(rec.PaPar01, 0, 1); // PaPar01 - πρόσημο...
			}
			foreach (SxtablRec rec in expenseTypes)
			{
				expensesSigns[rec.PaCode] = QuarofenStr.Sign(rec.PaPar01, 0, 1);
			}


			// Index 0..7 of these arrays holds categories 1..8, the same order used when saving
			// below.
			decimal[] incomes_vals = new decimal[8];
			decimal[] incomes_fpas = new decimal[8];

			decimal[] expenses_vals = new decimal[8];
			decimal[] expenses_fpas = new decimal[8];

			/* Φιλτραρισμένες κίνησεις εσόδων και εξόδων */
			List<string> clauses = new List<string>();
			// A date equal to DateTime.MinValue adds no bound on that side of INVDTE.
			if (fromDate != DateTime.MinValue)
				clauses.Add("INVDTE >= " + database.Driver.FormatDate(fromDate));
			if (toDate != DateTime.MinValue)
				clauses.Add("INVDTE <= " + database.Driver.FormatDate(toDate));
			string clause = SqlSyntax.And(clauses);

			List<PrimaryKey> worker_1_identities = database.IncomesEntries.LoadIdentities(clause, null);
			List<PrimaryKey> worker_2_identities = database.ExpensesEntries.LoadIdentities(clause, null);
			// One total and one shared counter are used for both passes, so the percentage keeps
			// rising across incomes and then expenses.
			int total_recs = worker_1_identities.Count + worker_2_identities.Count;
			int recs_so_far = 0;

			/* Method τρέχεται 2 φορές */
			recalc_bg_one(worker, incomesSigns, total_recs, ref recs_so_far, database.IncomesEntries, worker_1_identities, incomes_vals, incomes_fpas);
			recalc_bg_one(worker, expensesSigns, total_recs, ref recs_so_far, database.ExpensesEntries, worker_2_identities, expenses_vals, expenses_fpas);

			// Αποθήκευση...
			worker.ReportProgress(99, "Αποθήκεση...");
			// Only categories with an existing record receive their sums. The sums for any other
			// category are computed but not stored.
			for (int n = 1; n <= 8; n++)
			{
				// Κλειδώνουμε σε δ/λεψήφια κωδικό
				string pacode = "0" + n.ToString();
				SxtablRec rec = (SxtablRec)database.Sxtabl.FpaCategories.LoadRec(pacode);

				if (rec != null)
				{
					rec.PaPar10 = Cv.ToString(incomes_vals[n - 1]);
					rec.PaPar11 = Cv.ToString(incomes_fpas[n - 1]);
					rec.PaPar12 = Cv.ToString(expenses_vals[n - 1]);
					rec.PaPar13 = Cv.ToString(expenses_fpas[n - 1]);

					rec.Update();
				}
			}
		}
		/// <summary>
		/// Pairs an income/expense flag with a document code and its sign. getCaption builds a
		/// label from the flag and the code.
		/// </summary>
		private struct gatherInfo
		{
			public bool isIncome; // Είσοδος ή έξοδος
			public string invCode;
			public int sign;

			public gatherInfo(bool isIncome, string invCode, int sign)
			{
				this.isIncome = isIncome;
				this.invCode = invCode;
				this.sign = sign;
			}

			public string getCaption()
			{
				return (isIncome ? "Εσοδα" : "Εξοδα") + " " + invCode;
			}
		}

		/// <summary>
		///  Κοινό code για εσόδα και έξοδα.
		/// </summary>
		private void recalc_bg_one(
			BackgroundWorker worker, Hashtable signs, int total_recs, ref int recs_so_far, Table entriesTable, List<PrimaryKey> identities,
			decimal[] vals, decimal[] fpas)
		{
			// Because the loop body only runs when identities has entries, total_recs is at least
			// 1 whenever the division runs. Post-increment makes the first report 0%; for example,
			// entry 50 of 200 reports 25.
			foreach (PrimaryKey id in identities)
			{
				worker.ReportProgress((recs_so_far++) * 100 / total_recs, "Εγγραφές εσόδων...");
				int sign;
				Record rec = entriesTable.LoadRec(id);
				string invcode = Cv.ToString(rec["INVCODE"]);

				// Entries with an unknown INVCODE are still counted for progress but add nothing
				// to the sums.
				if (false == signs.ContainsKey(invcode))
					continue;

				sign = (int)signs[invcode];
				// Each entry has up to eight slots of TAXCODEn, SUBn and TAXn. An empty TAXCODEn
				// skips that slot.
				for (int n = 1; n <= 8; n++) // 1-8 όλες οι γραμμές υποσύνολα...
				{
					string xcode = Cv.ToString(rec["TAXCODE" + n.ToString()]); // Κωδικός 1-8
					if (xcode.Length > 0)
					{
						// The slot's code selects the category. For example, TAXCODE2 = "3", SUB2
						// = 100, TAX2 = 24 and sign -1 give vals[2] -= 100 and fpas[2] -= 24.
						int xc = Cv.ToInteger(xcode) - 1; // Το ζητούμενο node - είναι 1-8 στο παραστατικό 0-7 το array...
						vals[xc] += Cv.ToDecimal(rec["SUB" + n.ToString()]) * sign;
						fpas[xc] += Cv.ToDecimal(rec["TAX" + n.ToString()]) * sign;
					}
				}
			}
		}
		
		/// <summary>
		/// Μέθοδος εκτύπωσης.
		/// </summary>
		private void print()
		{
			// The report prints formModel as currently loaded, so it shows what the grid shows and
			// does not recompute anything.
			Executor e = new Executor(new VatImageReport(database, formModel), database.Environment, database.PresetCriteria, this);
			BaseCriteria criteria = e.LetUserSelectCriteria();
			// A null result from either prompt means the user cancelled, and printing stops.
			if (criteria == null)
				return;
			ReportOutputInfo oi = e.SelectOutput(true, null, null);
			if (oi == null)
				return;
			e.Execute(criteria, oi);
		}

		/// <summary>
		/// Μέθοδος εκτύπωσης, από την κλάση ReportBase.
		/// </summary>
		class VatImageReport : ReportBase
		{
			private IModel formModel;

			public VatImageReport(SxDatabase database, IModel formModel)
			{
				Caption = "Εικόνα Φ.Π.Α.";
				// The header text falls back to a fixed string when no company settings exist.
				CompanyHeaders = (database.CompanySettings == null) ? new string[] { "ΦΟΙΝΙΞ Windows" } : database.CompanySettings.ReportsHeaders;
				this.formModel = formModel;
			}

			protected override void onHeaderNeeded(IReportPaginator paginator)
			{
				base.onHeaderNeeded(paginator);
				standardPageHeader(paginator);

				// The two header lines use widths 20 + 5×15, the same widths as each data row in
				// onRun. The empty cells keep the first caption line above the right columns.
				paginator.AddEmptyCell(20);
				paginator.AddString("Καθαρή αξία", 15, HorizontalAlignment.Right);
				paginator.AddString("Αξία ΦΠΑ", 15, HorizontalAlignment.Right);
				paginator.AddString("Καθαρή αξία", 15, HorizontalAlignment.Right);
				paginator.AddString("Αξία ΦΠΑ", 15, HorizontalAlignment.Right);
				paginator.AddEmptyCell(15);
				paginator.LineFinished(null);

				paginator.AddString("Κατηγορία", 20, HorizontalAlignment.Left);
				paginator.AddString("Πωλήσεων", 15, HorizontalAlignment.Right);
				paginator.AddString("Πωλήσεων", 15, HorizontalAlignment.Right);
				paginator.AddString("Αγορών", 15, HorizontalAlignment.Right);
				paginator.AddString("Αγορών", 15, HorizontalAlignment.Right);
				paginator.AddString("Προς απόδοση", 15, HorizontalAlignment.Right);
				paginator.LineFinished(null);
				paginator.SeparatorLine(false);
			}

			protected override void onRun(IReportPaginator paginator)
			{
				base.onRun(paginator);

				ModelList grid_list = formModel.RelatedModelList("Lines");
				for (int n = 0; n < grid_list.Count; n++)
				{
					// The last row is the totals row from loadData, so a separator line is drawn
					// above it.
					if (n == grid_list.Count - 1)
						paginator.SeparatorLine(false);

					IModel m = grid_list[n];
					paginator.AddString(Cv.ToString(m["CAPTION"]), 20, HorizontalAlignment.Left);
					paginator.AddDecimal(Cv.ToDecimal(m["KAP"]), 15, 2);
					paginator.AddDecimal(Cv.ToDecimal(m["AFP"]), 15, 2);
					paginator.AddDecimal(Cv.ToDecimal(m["KAA"]), 15, 2);
					paginator.AddDecimal(Cv.ToDecimal(m["AFA"]), 15, 2);
					paginator.AddDecimal(Cv.ToDecimal(m["GIVE"]), 15, 2);
					paginator.LineFinished(null);
				}

				paginator.ReportFinished();
			}
		}
	}
}
