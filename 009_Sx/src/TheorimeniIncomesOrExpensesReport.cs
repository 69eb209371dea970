using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;
using EvriRio.Reports.Criteria;

namespace Sx {
	/// <summary>
	/// Σύνολο εσόδων ή εξόδων περιόδου για θεώρηση
	/// </summary>
	class TheorimeniIncomesOrExpensesReport : SxReportBase {
		/// <summary>
		/// Chosen once in the constructor. It picks the caption, the type sub-table, the book table
		/// and the entries table, so all four always belong to the same side.
		/// </summary>
		private bool revenues; // false = έξοδα

		private SubTable invCodeSubTable;
		private Table bookTable;
		private Table entriesTable;
		private List<BookColumn> bookColumns;
		private Dictionary<string, SxtablRec> invCodeRecs;
		private TheorimeniHelper theorHelper;
		private Criteria criteria;

		/// <summary>
		/// Keys of the entries dated inside the chosen month, in INVDTE order. They are loaded in
		/// Prepare and read one by one in onRun.
		/// </summary>
		private List<PrimaryKey> periodEntriesPKeys;
		/// <summary>
		/// Keys of every entry dated before the chosen month. They feed only the carried-forward
		/// totals, never the printed movement.
		/// </summary>
		private List<PrimaryKey> previousEntriesPKeys;

		/// <summary>
		/// Constructor
		/// </summary>
		public TheorimeniIncomesOrExpensesReport(SxDatabase database, bool revenues)
			: base(database) {
			this.revenues = revenues;
			Caption = (revenues ? "Εσοδα" : "Εξοδα");
			invCodeSubTable = (revenues ? database.Sxtabl.RevenueTypes : database.Sxtabl.ExpenseTypes);
			bookTable = (revenues ? (Table)database.IncomesBook : database.ExpensesBook);
			entriesTable = (revenues ? (Table)database.IncomesEntries : database.ExpensesEntries);
		}

		/// <summary>
		/// Δημιουργεί τα κριτήρια
		/// </summary>
		/// <returns></returns>
		public override BaseCriteria CreateCriteria() {
			// The criteria carry the same revenues flag, so the criteria caption matches the
			// report side.
			return new Criteria(database, revenues);
		}

		/// <summary>
		/// Προετοιμασία της εκτύπωσης
		/// </summary>
		/// <param name="criteria"></param>
		/// <param name="output"></param>
		/// <param name="ownerForm"></param>
		/// <returns></returns>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm) {
			// Prepare only accepts the nested Criteria type, because it reads FromDate and ToDate
			// from it.
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;
			Caption = (revenues ? "Έσοδα" : "Έξοδα");
			if (this.criteria.FromDate != DateTime.MinValue)
				Caption += " από " + Cv.ToString(this.criteria.FromDate);
			if (this.criteria.ToDate != DateTime.MinValue)
				Caption += " εως " + Cv.ToString(this.criteria.ToDate);

			// Φόρτωση των κλειδιών των εγγραφών (τρέχουσα περίοδος, προηγούμενες από αυτή)
			var periodFilter = this.criteria.GetSqlFilter();
			var previousFilter = this.criteria.GetPreviousPeriodFilter(database.Driver);
			// Both key lists are loaded before the screen check, so a screen request still runs
			// both queries before it is refused.
			periodEntriesPKeys = entriesTable.LoadIdentities(periodFilter, criteria.GetSqlOrder());
			previousEntriesPKeys = entriesTable.LoadIdentities(previousFilter, criteria.GetSqlOrder());

			// Δεν υποστηρίζονται screen reports στα θεωρημένα
			if (output.Type == ReportOutputType.Screen) {
				// A certified print goes through TheorimeniHelper. Screen output is refused here,
				// before any column or total is built.
				Quest.Inform("Δεν μπορεί να παραχθεί θεωρημένη εκτύπωση στην οθόνη", ownerForm);
				return false;
			}

			// Δημιουργία στηλών
			bookColumns = new List<BookColumn>();
			// Columns follow the book rows in COUNT order. The position i + 1 passed to
			// GetBookColumnValue depends on this order.
			foreach (BookBaseRec bookRec in bookTable.LoadMany(string.Empty, "`COUNT`"))
				bookColumns.Add(new BookColumn(bookRec));

			// Δημιουργία λεξικού με τα είδη εσόδων/εξόδων
			var records = invCodeSubTable.LoadRecords();
			invCodeRecs = new Dictionary<string, SxtablRec>();
			foreach (SxtablRec invCodeRec in records)
				invCodeRecs[invCodeRec.PaCode] = invCodeRec;

			// Create columns
			var metaforaColumnHeaders = new List<BookColumn> {
				new BookColumn("Στήλη", new string('Σ', 60)),
				new BookColumn("Από μεταφορά", "999999999999.99"),
				new BookColumn("Κίνηση περιόδου", "999999999999.99"),
				new BookColumn("Σε μεταφορά", "999999999999.99")
			};

			// Περιορίζει πόσα records φορτώνονται
			bool wantLogging = output.Type == ReportOutputType.TextFile || output.Type == ReportOutputType.WindowsPrinter || output.Type == ReportOutputType.PdfFile;
			bool wantLimitLoadedEntries = true;
			bool wantPreview = wantLogging;
			// The caption is rebuilt here without the MinValue checks, and this is the text given
			// to the helper. FromDate and ToDate come from a month, so both are set.
			Caption = (revenues ? "Εσοδα" : "Εξοδα") + " από " + Cv.ToString(this.criteria.FromDate)
				+ " εως " + Cv.ToString(this.criteria.ToDate);
			MetaforaColumnCollection metaforaColumns = new MetaforaColumnCollection();

			// Create helpers
			theorHelper = new TheorimeniHelper(database, (this.revenues ? 1 : 2), string.Empty, Caption, metaforaColumnHeaders, this.criteria.ToDate, wantLimitLoadedEntries, wantPreview, metaforaColumns);
			// If the helper refuses, Prepare stops before the carry-forward pass, and no totals
			// are computed.
			if (!theorHelper.BeforeReport(ownerForm))
				return false;

			// Υπολογισμός μεταφοράς
			Quest.Progress("Υπολογισμός μεταφοράς", bg_calculateMetafora, null, ownerForm);

			// All good
			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator) {
			theorHelper.OnHeaderNeeded(paginator);
		}

		protected override void onFooterNeeded(IReportPaginator paginator, bool reportFinished) {
			theorHelper.OnFooterNeeded(paginator, reportFinished);
		}

		/// <summary>
		/// Εκτύπωση αναφοράς
		/// </summary>
		/// <param name="paginator"></param>
		protected override void onRun(IReportPaginator paginator) {
			// Entries are loaded one key at a time. A key whose record no longer loads is skipped
			// and adds nothing.
			for (int i = 0; i < periodEntriesPKeys.Count; i ++) {
				// Cancelling returns before printTotals, ReportFinished and AfterReport, so a
				// cancelled run never finishes the certified report.
				if (paginator.Canceled)
					return;
				// Integer percentage. For example, i = 3 of 8 entries gives 37.
				paginator.NotifyProgress((i * 100) / periodEntriesPKeys.Count);
				var entryRec = (EntryBaseRec)entriesTable.LoadRec(periodEntriesPKeys[i]);
				if (entryRec != null)
					printMainRec(paginator, entryRec);
			}

			printTotals(paginator);
			paginator.ReportFinished();

			// after all we can say we are ready
			theorHelper.AfterReport();
		}

		/// <summary>
		/// Τύπωση κύριας γραμμής (Αναλυτικά)
		/// </summary>
		/// <param name="paginator"></param>
		/// <param name="entryRec"></param>
		private void printMainRec(IReportPaginator paginator, EntryBaseRec entryRec) {
			// Βρίσκω την περιγραφή του είδους εσόδων/εξόδων
			SxtablRec invRec;
			// An entry whose type code is not in the table gets sign 0. Its amounts then add
			// nothing to any total.
			invCodeRecs.TryGetValue(entryRec.InvCode, out invRec);
			string invDescription = (invRec == null ? string.Empty : invRec.PaDescr);
			// The sign comes from the type's PaPar01 and scales every numeric column of the entry.
			int sign = (invRec == null ? 0 : QuarofenStr.Sign(invRec.PaPar01, 0, 1));

			// Update the totals
			for (int i = 0; i < bookColumns.Count; i++) {
				var column = bookColumns[i];
				// Auxiliary columns are skipped here, but the carry-forward pass does not skip
				// them.
				if (column.IsAuxiliary)
					continue;
				object value = SxLogic.GetBookColumnValue(revenues, i + 1, entryRec, invDescription, column);
				if (column.IsNumeric) {
					value = (decimal)value * sign;
					// Each entry is rounded before summing, so the totals match the sum of the
					// rounded values. For example, with 2 decimals, 1.005 becomes 1.01, not 1.00.
					value = Math.Round((decimal)value,column.Decimals, MidpointRounding.AwayFromZero);
					bookColumns[i].UpdateTotal((decimal)value);
				} else
					value = SxLogic.FormatBookColumnValue(value, column.Pic);
			}
		}

		/// <summary>
		/// Υπολογισμός της μεταφοράς για την αναφορά
		/// This is a background task and doesn't have access to any UI element
		/// </summary>
		void bg_calculateMetafora(object sender, DoWorkEventArgs args) {
			var bw = sender as BackgroundWorker;

			// Ανάγνωση εγγραφών προηγούμενων περιόδων
			for (int i = 0; i < previousEntriesPKeys.Count; i ++) {
				// Integer percentage of the earlier entries that have been read.
				bw.ReportProgress((i * 100) / previousEntriesPKeys.Count);
				var entryRec = (EntryBaseRec)entriesTable.LoadRec(previousEntriesPKeys[i]);
				if (entryRec == null)
					continue;
				calculateMetaforaForRecord(entryRec);
			}
		}

		/// <summary>
		/// Calculate totals
		/// </summary>
		/// <param name="entryRec"></param>
		private void calculateMetaforaForRecord(EntryBaseRec entryRec) {
			// Βρίσκω την περιγραφή του είδους εσόδων/εξόδων
			SxtablRec invRec;
			invCodeRecs.TryGetValue(entryRec.InvCode, out invRec);
			string invDescription = (invRec == null ? string.Empty : invRec.PaDescr);
			int sign = (invRec == null ? 0 : QuarofenStr.Sign(invRec.PaPar01, 0, 1));

			// Update the totals
			for (int i = 0; i < bookColumns.Count; i++) {
				var column = bookColumns[i];
				if (!column.IsNumeric) // Δε μας ενδιαφέρουν οι μη αριθμητικές
					continue;
				// An empty description is passed, since only the numeric values are used here.
				object value = SxLogic.GetBookColumnValue(revenues, i + 1, entryRec, string.Empty, column);
				value = (decimal)value * sign ;
				value = Math.Round((decimal)value, column.Decimals, MidpointRounding.AwayFromZero);
				column.UpdateTotal((decimal)value, true);;
			}
		}

		/// <summary>
		/// Εκτύπωση αθροισμάτων
		/// </summary>
		/// <param name="paginator"></param>
		private void printTotals(IReportPaginator paginator) {
			paginator.SeparatorLine(false);
			printTotalsAsRows(paginator);
			paginator.SeparatorLine();
		}

		/// <summary>
		/// Print one total row for each column
		/// </summary>
		/// <param name="paginator"></param>
		private void printTotalsAsRows(IReportPaginator paginator) {
			for (int i = 0; i < bookColumns.Count; i ++) {
				var column = bookColumns[i];
				if (column.IsAuxiliary || !column.IsNumeric) // Μόνο οι αριθμητικές
					continue;
				paginator.AddString(column.Title, 60, HorizontalAlignment.Left);
				// The widths 15 and 2 decimals are fixed here, instead of taken from the column
				// pic. They match the 15-character header pics.
				paginator.AddDecimal(column.PreviousTotal, 15, 2);
				paginator.AddDecimal(column.PeriodTotal, 15, 2);
				paginator.AddDecimal(column.PreviousTotal + column.PeriodTotal, 15, 2);
				paginator.LineFinished();
			}
		}

		/// <summary>
		/// Print one total row for all columns
		/// </summary>
		/// <param name="paginator"></param>
		private void printTotalsAsColumns(IReportPaginator paginator, string prefix, bool wantPreviousTotal, bool wantFinalTotal) {
			// Calculate alphanumeric column indices
			int totalWidth = 0;
			for (int i = 0; i < bookColumns.Count; i ++) {
				var column = bookColumns[i];
				if (column.IsAuxiliary)
					continue;
				if (column.IsNumeric)
					break;
				// Sums the widths of the text columns before the first numeric one, plus one
				// separator space between them.
				totalWidth += (i == 0 ? 0 : 1) + column.Width;
			}

			paginator.AddString(prefix, totalWidth, HorizontalAlignment.Left);
			bool firstMatch = true;
			for (int i = 0; i < bookColumns.Count; i ++) {
				var column = bookColumns[i];
				if (column.IsAuxiliary)
					continue;
				// The leading text columns are already covered by prefix. Text columns after the
				// first numeric one print blank.
				if (!column.IsNumeric && firstMatch)
					continue;
				string value = string.Empty;
				if (column.IsNumeric) {
					decimal final =  (wantFinalTotal ? column.PreviousTotal + column.PeriodTotal : (wantPreviousTotal ? column.PreviousTotal : column.PeriodTotal));
					paginator.AddDecimal(final, column.Width, column.Decimals);
					firstMatch = false;
				} else
					paginator.AddString(value, column.Width, HorizontalAlignment.Left);
			}
			paginator.LineFinished();
		}

		#region Criteria
		/// <summary>
		/// Τα κριτήρια του review
		/// </summary>
		public class Criteria : BaseCriteria {
			private bool isRevenues;
			private SelectCriterio periodCriterio;

			public Criteria(SxDatabase database, bool isRevenues)
				: base(database, (isRevenues ? "Έσοδα" : "Έξοδα")) {
				this.isRevenues = isRevenues;
				init();
			}

			private void init() {
				// ReSharper disable PossibleNullReferenceException
				var months = QuarofenUi.GetMonthsOptions();
				// The default is the current month as a zero-based option index. FromDate and
				// ToDate add 1 to it.
				periodCriterio = new SelectCriterio("Περίοδος", "period", months, (DateTime.Today.Month - 1).ToString());
				// ReSharper restore PossibleNullReferenceException
				criteria.Add(periodCriterio);
			}

			public DateTime FromDate {
				get {
					// The stored option is zero-based, so option 0 is month 1 of the database
					// year.
					var m = Cv.ToInteger(this["period"]) + 1;
					return ((SxDatabase)Database).Year.GetStartOfMonth(m);
				}
			}
			public DateTime ToDate {
				get {
					var m = Cv.ToInteger(this["period"]) + 1;
					return ((SxDatabase)Database).Year.GetEndOfMonth(m);
				}
			}

			/// <summary>
			/// Το WHERE για την επιλογή της περιόδου
			/// </summary>
			/// <returns></returns>
			protected override string onGetSqlFilter() {
				// Both ends are inclusive, so entries on the first and the last day of the month
				// are in the period.
				return SqlSyntax.And(new List<string> {
					"INVDTE >= " + Database.Driver.FormatDate(this.FromDate),
					"INVDTE <= " + Database.Driver.FormatDate(this.ToDate)
				});
			}

			/// <summary>
			/// Το WHERE για την επιλογή της περιόδου πριν την καθορισμένη
			/// </summary>
			/// <returns></returns>
			public string GetPreviousPeriodFilter(DatabaseDriver driver) {
				// The bound is strict, so no entry can fall both in this filter and in the period
				// filter.
				return SqlSyntax.And(new List<string> {
					"INVDTE < " + driver.FormatDate(this.FromDate)
				});
			}

			/// <summary>
			/// The sort order for SQL
			/// </summary>
			/// <returns></returns>
			protected override string onGetSqlOrder() {
				// Date order keeps the printed entries in chronological order.
				return "INVDTE"; // Για να έχουμε τις εγγραφές κατά σειρά ημερομηνίας
			}
		}
		#endregion
	}
}
