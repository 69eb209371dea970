/*
 * Builds two paginated reports from criteria that the user fills in. IncomesOrExpensesReport
 * prints the revenue or the expense book, depending on a flag. Its Prepare loads the entry keys
 * for the chosen period and for all matching entries dated before it. A progress task then sums
 * the earlier entries into carried-forward totals, and onRun adds the period amounts and prints
 * totals as columns or as rows. ParametersReport lists the records of one parameter sub-table
 * picked by the user, optionally with their parameter values. In both reports Prepare must run
 * before the header, footer and onRun callbacks, because it sets the criteria and the other state
 * they read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;
using EvriRio.Reports.Criteria;

namespace Sx
{
	/// <summary>
	/// Prints one book, revenues or expenses, chosen by the constructor flag, with carry-forward
	/// totals taken from entries dated before the period start.
	/// </summary>
	class IncomesOrExpensesReport : SxReportBase
	{
		/// <summary>
		/// Holds the report's user choices, with captions, lookup tables and the person code field
		/// switched between customers and vendors by isRevenues.
		/// </summary>
		public class Criteria : BaseCriteria
		{
			bool isRevenues;
			bool designedLandscape;
			string personCaption, personCaptionGen;
			Table personTable;
			string personFieldName;
			SubTable invCodeSubTable;

			LookupRangeCriterio invCodeCriterio;
			LookupRangeCriterio codeCriterio;
			LookupRangeCriterio nameCriterio;
			DateRangeCriterio dateCriterio;

			/// <summary>
			/// Every person-related field must be assigned before init runs, because init builds
			/// its order captions and lookups from them.
			/// </summary>
			public Criteria(SxDatabase database, bool isRevenues, bool designedLandscape)
				: base(database, isRevenues ? "Έσοδα" : "Έξοδα", isRevenues ? "revenuesReport" : "expensesReport")
			{
				this.isRevenues = isRevenues;
				this.designedLandscape = designedLandscape;
				this.personCaption = isRevenues ? "Πελάτης" : "Προμηθευτής";
				this.personCaptionGen = isRevenues ? "πελάτη" : "προμηθευτή";
				// The cast gives both branches of the conditional a common type; the same pattern
				// is used for the sub-table below.
				this.personTable = isRevenues ? (Table)database.Customers : database.Vendors;
				this.personFieldName = isRevenues ? "CUSTNO" : "VENDNO";
				this.invCodeSubTable = isRevenues ? (SubTable)database.Sxtabl.RevenueTypes : database.Sxtabl.ExpenseTypes;
				init();
			}

			void init()
			{
				// Each Order pairs a caption with an ORDER BY column list; for revenues the third
				// one becomes "INVCODE, CUSTNO".
				Orders.Add(new global::EvriRio.Reports.Criteria.Order("Ημερομηνία", "INVDTE"));
				Orders.Add(new global::EvriRio.Reports.Criteria.Order("Παραστατικό και ημ/νία", "INVCODE, INVDTE"));
				Orders.Add(new global::EvriRio.Reports.Criteria.Order("Παραστατικό και " + personCaptionGen, "INVCODE, " + personFieldName));
				Orders.Add(new global::EvriRio.Reports.Criteria.Order("Παραστατικό και Επωνυμία " + personCaptionGen, "INVCODE, COMPANY"));
				Orders.Add(new global::EvriRio.Reports.Criteria.Order("Κωδ. " + personCaptionGen + " και ημερομηνία", personFieldName + ", INVDTE"));
				Orders.Add(new global::EvriRio.Reports.Criteria.Order("Επωνυμία " + personCaptionGen + " και ημερομηνία", "COMPANY, INVDTE"));

				// The document-code lookup is limited by the revenue-type or expense-type
				// sub-table filter, so only codes of the matching kind can be picked.
				invCodeCriterio = new LookupRangeCriterio("Παραστατικό", "InvCode", ((SxDatabase)Database).Sxtabl, "PA_CODE", 4, "PA_DESCR", 20, invCodeSubTable.GetSqlFilter(), false);
				codeCriterio = new LookupRangeCriterio("Κωδ. " + personCaptionGen, "Code", personTable, personFieldName, 10, "COMPANY", 20);
				nameCriterio = new LookupRangeCriterio("Επωνυμία", "Name", personTable, "COMPANY", 30);
				// The default range runs from the first day of the current month to today.
				dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);

				this.criteria.Add(new OrderCriterio("Ταξινόμηση", Orders));
				this.criteria.Add(new GapCriterio());
				this.criteria.Add(invCodeCriterio);
				this.criteria.Add(codeCriterio);
				this.criteria.Add(nameCriterio);
				this.criteria.Add(dateCriterio);
				this.criteria.Add(new GapCriterio());
				this.criteria.Add(new BooleanCriterio("Σύνολα σελίδας", "TotalsPerPage", true));
				this.criteria.Add(new BooleanCriterio("Αναλυτικά οι κινήσεις", "ShowTxns", false));
				// The orientation default follows the book's stored landscape setting that the
				// report passes in.
				this.criteria.Add(new BooleanCriterio("Οριζόντια εκτύπωση", "HorizontalOrientation", designedLandscape));
				this.criteria.Add(new BooleanCriterio("Βοηθητικές στήλες", "ShowAuxiliaryColumns", false));
			}

			/// <summary>
			/// These properties read and write the values stored under the same names given to the
			/// BooleanCriterio entries in init, so a rename must change both places.
			/// </summary>
			public bool TotalsPerPage
			{
				get { return boolField("TotalsPerPage"); }
				set { setField("TotalsPerPage", value); }
			}

			public bool ShowTxns
			{
				get { return boolField("ShowTxns"); }
				set { setField("ShowTxns", value); }
			}

			public bool HorizontalOrientation
			{
				get { return boolField("HorizontalOrientation"); }
				set { setField("HorizontalOrientation", value); }
			}

			public bool ShowAuxiliaryColumns
			{
				get { return boolField("ShowAuxiliaryColumns"); }
				set { setField("ShowAuxiliaryColumns", value); }
			}

			/// <summary>
			/// The date range is stored under the date criterio's variable name with a "From" or
			/// "To" suffix added.
			/// </summary>
			public DateTime FromDate
			{
				get { return Cv.ToDateTime(this[dateCriterio.VariableName + "From"]); }
				set { setField(dateCriterio.VariableName + "From", value); }
			}

			public DateTime ToDate
			{
				get { return Cv.ToDateTime(this[dateCriterio.VariableName + "To"]); }
				set { setField(dateCriterio.VariableName + "To", value); }
			}

			/// <summary>
			/// Joins the document-code, person-code, name and date-range filters with AND into the
			/// filter for the period entries.
			/// </summary>
			override protected string onGetSqlFilter()
			{
				return SqlSyntax.And(new List<string> {
					invCodeCriterio.GetSqlFilter(Database.Driver, this, "INVCODE"),
					codeCriterio.GetSqlFilter(Database.Driver, this, personFieldName),
					nameCriterio.GetSqlFilter(Database.Driver, this, "COMPANY"),
					dateCriterio.GetSqlFilter(Database.Driver, this, "INVDTE")
				});
			}

			/// <summary>
			/// Keeps the same code and name filters but replaces the date range with a strict
			/// "before FromDate" test. For example, with FromDate on the first of a month it
			/// matches every earlier entry, however old. The date literal is formatted by the
			/// driver passed in.
			/// </summary>
			public string GetPreviousPeriodFilter(DatabaseDriver driver)
			{
				return SqlSyntax.And(new List<string> {
					invCodeCriterio.GetSqlFilter(Database.Driver, this, "INVCODE"),
					codeCriterio.GetSqlFilter(Database.Driver, this, personFieldName),
					nameCriterio.GetSqlFilter(Database.Driver, this, "COMPANY"),
					"INVDTE < " + driver.FormatDate(FromDate)});
			}
		}


		bool revenues;
		SubTable invCodeSubTable;
		Table bookTable;
		Table entriesTable;
		/// <summary>
		/// One column per book-table record, loaded in COUNT order; a column's index plus one is
		/// the column number passed to GetBookColumnValue, and each column accumulates its own
		/// totals.
		/// </summary>
		List<BookColumn> bookColumns;
		/// <summary>
		/// Keyed by PaCode; if two records share a code, the later one wins.
		/// </summary>
		Dictionary<string, SxtablRec> invCodeRecs;
		TheorimeniHelper theorHelper;
		bool designedLandscape;
		decimal designedFontSize;

		Criteria criteria;
		List<PrimaryKey> periodEntriesPKeys;
		List<PrimaryKey> previousEntriesPKeys;

		public IncomesOrExpensesReport(SxDatabase database, bool revenues)
			: base(database)
		{
			this.revenues = revenues;
			Caption = revenues ? "Εσοδα" : "Εξοδα";
			invCodeSubTable = revenues ? (SubTable)database.Sxtabl.RevenueTypes : database.Sxtabl.ExpenseTypes;
			bookTable = revenues ? (Table)database.IncomesBook : database.ExpensesBook;
			entriesTable = revenues ? (Table)database.IncomesEntries : database.ExpensesEntries;
			// Fills designedLandscape and designedFontSize by reference from the stored book
			// settings.
			SxLogic.LoadBookSettings(database, revenues, ref designedLandscape, ref designedFontSize);
		}

		public override BaseCriteria CreateCriteria()
		{
			// Passes the book's landscape setting on, so the orientation checkbox starts from it.
			return new Criteria(database, revenues, designedLandscape);
		}

		/// <summary>
		/// Checks the criteria type, loads both key lists, the book columns and the document codes,
		/// then builds the page helper. Returns false if the helper's BeforeReport declines.
		/// Otherwise it fills the carried-forward totals through a progress task before returning
		/// true.
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria)) throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;
			Caption = revenues ? "Έσοδα" : "Έξοδα";
			if (this.criteria.FromDate != DateTime.MinValue) Caption += " από " + Cv.ToString(this.criteria.FromDate);
			if (this.criteria.ToDate != DateTime.MinValue) Caption += " εως " + Cv.ToString(this.criteria.ToDate);
			string filter = this.criteria.GetSqlFilter();
			string previousPeriodFilter = this.criteria.GetPreviousPeriodFilter(database.Driver);
			periodEntriesPKeys = entriesTable.LoadIdentities(filter, criteria.GetSqlOrder());
			previousEntriesPKeys = entriesTable.LoadIdentities(previousPeriodFilter, criteria.GetSqlOrder());
			// The designed font size is applied only for horizontal output and only when one is
			// stored, that is, when it is nonzero.
			if (this.criteria.HorizontalOrientation && designedFontSize != 0) FontSize = (float)designedFontSize;
			bookColumns = new List<BookColumn>();
			// A new column list is built on each Prepare, so totals from an earlier run are not
			// carried over.
			foreach (BookBaseRec bookRec in bookTable.LoadMany(string.Empty, "`COUNT`")) bookColumns.Add(new BookColumn(bookRec));
			ModelList invCodes = invCodeSubTable.LoadRecords();
			invCodeRecs = new Dictionary<string, SxtablRec>();
			foreach (SxtablRec invCodeRec in invCodes) invCodeRecs[invCodeRec.PaCode] = invCodeRec;
			// Layout for the vertical totals: a 60-character title and three 15-character amounts,
			// matching the widths that printTotalsAsRows writes.
			List<BookColumn> metaforaBookColumns = new List<BookColumn>();
			metaforaBookColumns.Add(new BookColumn("Στήλη", new string('Σ', 60)));
			metaforaBookColumns.Add(new BookColumn("Από μεταφορά", "999999999999.99"));
			metaforaBookColumns.Add(new BookColumn("Κίνηση περιόδου", "999999999999.99"));
			metaforaBookColumns.Add(new BookColumn("Σε μεταφορά", "999999999999.99"));
			// This caption, with both dates, is the one handed to the helper for the page heading.
			Caption = (revenues ? "Εσοδα" : "Εξοδα") + " από " + Cv.ToString(this.criteria.FromDate) + " εως " + Cv.ToString(this.criteria.ToDate);
			// Type 1 is passed for revenues and 2 for expenses; the column set is the book layout
			// when horizontal and the totals layout otherwise.
			this.theorHelper = new TheorimeniHelper(database, revenues ? 1 : 2, string.Empty, Caption,
				this.criteria.HorizontalOrientation ? bookColumns : metaforaBookColumns, this.criteria.ToDate, false, false, new MetaforaColumnCollection());
			if (!this.theorHelper.BeforeReport(ownerForm)) return false;
			// The carried-forward totals must be in the columns before onRun prints the "from
			// carry-forward" line or the totals.
			Quest.Progress("Υπολογισμός μεταφοράς", bg_calculateMetafora, null, ownerForm);
			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			theorHelper.OnHeaderNeeded(paginator);
		}

		protected override void onFooterNeeded(IReportPaginator paginator, bool reportFinished)
		{
			theorHelper.OnFooterNeeded(paginator, reportFinished);
		}

		/// <summary>
		/// Horizontal output starts with a line of carried-forward totals. Every period entry then
		/// goes through printMainRec, which adds to the period totals whether or not it prints the
		/// entry.
		/// </summary>
		protected override void onRun(IReportPaginator paginator)
		{
			if (criteria.HorizontalOrientation)
			{
				//... εκτύπωσε σύνολα από μεταφορά ...
				printTotalsAsColumns(paginator, "Από Μεταφορά", true, false);
				paginator.SeparatorLine(false);
			}
			//... εκτύπωσε κινήσεις ...
			for (int i = 0; i < periodEntriesPKeys.Count; i++)
			{
				// A cancel returns at once, without ReportFinished or AfterReport.
				if (paginator.Canceled) return;
				// Percent done from the loop index; for example, entry 5 of 20 reports 25.
				paginator.NotifyProgress(i * 100 / periodEntriesPKeys.Count);
				EntryBaseRec entryRec = (EntryBaseRec)entriesTable.LoadRec(periodEntriesPKeys[i]);
				// A key whose record no longer loads is skipped and adds nothing to the totals.
				if (entryRec == null) continue;
				printMainRec(paginator, entryRec);
			}
			//... εκτύπωσε σύνολα από το βιβλίο της περιόδου ...
			printTotals(paginator);
			paginator.ReportFinished();
			theorHelper.AfterReport();
		}

		/// <summary>
		/// The sign comes from the document code's first parameter; an unknown code gives sign 0,
		/// which zeroes every numeric amount of that entry. Hidden auxiliary columns are neither
		/// printed nor totaled.
		/// </summary>
		private void printMainRec(IReportPaginator paginator, EntryBaseRec entryRec)
		{
			SxtablRec invCodeRec;
			invCodeRecs.TryGetValue(entryRec.InvCode, out invCodeRec);
			string invCodeDescr = invCodeRec == null ? string.Empty : invCodeRec.PaDescr;
			int invCodeSign = invCodeRec == null ? 0 : QuarofenStr.Sign(invCodeRec.PaPar01);
			for (int i = 0; i < bookColumns.Count; i++)
			{
				BookColumn bc = bookColumns[i];
				if (bc.IsAuxiliary && !criteria.ShowAuxiliaryColumns) continue;
				object value = SxLogic.GetBookColumnValue(revenues, i + 1, entryRec, invCodeDescr, bc);
				if (bc.IsNumeric)
				{
					// For example, 12.345 with sign -1 and 2 decimals becomes -12.35, because
					// midpoints round away from zero.
					value = (decimal)value * (decimal)invCodeSign;
					//... στρογγυλοποίησε τα λεπτά ...
					value = Math.Round((decimal)value, bc.Decimals, MidpointRounding.AwayFromZero);
					// False adds the value to the period total, while the carry-forward pass
					// passes true.
					bookColumns[i].UpdateTotal((decimal)value, false);
					if (criteria.ShowTxns && criteria.HorizontalOrientation) paginator.AddDecimal((decimal)value, bc.Width, bc.Decimals);
				}
				else
				{
					// Non-numeric values are formatted with the column picture, but only printed
					// when transactions are shown horizontally.
					string s = SxLogic.FormatBookColumnValue(value, bc.Pic);
					if (criteria.ShowTxns && criteria.HorizontalOrientation) paginator.AddString(s, bookColumns[i].Width, HorizontalAlignment.Left);
				}
			}
			if (criteria.ShowTxns && criteria.HorizontalOrientation) paginator.LineFinished(entryRec);
		}

		/// <summary>
		/// Runs on the progress worker and feeds each earlier entry to calculateMetaforaForRecord,
		/// reporting progress as a percentage of the key list.
		/// </summary>
		private void bg_calculateMetafora(object sender, System.ComponentModel.DoWorkEventArgs args)
		{
			System.ComponentModel.BackgroundWorker bw = sender as System.ComponentModel.BackgroundWorker;
			for (int i = 0; i < previousEntriesPKeys.Count; i++)
			{
				bw.ReportProgress(i * 100 / previousEntriesPKeys.Count);
				EntryBaseRec entryRec = (EntryBaseRec)entriesTable.LoadRec(previousEntriesPKeys[i]);
				if (entryRec == null) continue;
				calculateMetaforaForRecord(entryRec);
			}
		}

		/// <summary>
		/// Repeats printMainRec's sign and rounding rules for numeric columns only, adding to the
		/// previous total. Unlike printMainRec it does not skip auxiliary columns, and it passes an
		/// empty code description.
		/// </summary>
		private void calculateMetaforaForRecord(EntryBaseRec entryRec)
		{
			SxtablRec invCodeRec;
			invCodeRecs.TryGetValue(entryRec.InvCode, out invCodeRec);
			string invCodeDescr = invCodeRec == null ? string.Empty : invCodeRec.PaDescr;
			int invCodeSign = invCodeRec == null ? 0 : QuarofenStr.Sign(invCodeRec.PaPar01);
			for (int i = 0; i < bookColumns.Count; i++)
			{
				BookColumn bc = bookColumns[i];
				if (!bc.IsNumeric) continue;
				object value = SxLogic.GetBookColumnValue(revenues, i + 1, entryRec, string.Empty, bc);
				value = (decimal)value * (decimal)invCodeSign;
				value = Math.Round((decimal)value, bc.Decimals, MidpointRounding.AwayFromZero);
				bc.UpdateTotal((decimal)value, true);
			}
		}

		/// <summary>
		/// Vertical output prints one row per column between separators. Horizontal output prints a
		/// period-totals line and a grand-totals line. The separator before them is added only when
		/// transaction lines were printed.
		/// </summary>
		private void printTotals(IReportPaginator paginator)
		{
			if (!criteria.HorizontalOrientation)
			{
				paginator.SeparatorLine(false);
				printTotalsAsRows(paginator);
				paginator.SeparatorLine(true);
				return;
			}
			if (criteria.ShowTxns) paginator.SeparatorLine(false);
			printTotalsAsColumns(paginator, "Σύνολα Περιόδου", false, false);
			paginator.SeparatorLine(false);
			printTotalsAsColumns(paginator, "Γενικά Σύνολα", false, true);
			paginator.SeparatorLine(true);
		}

		/// <summary>
		/// Writes one row per visible numeric column: title, carried forward, period, and their
		/// sum, with widths 60, 15, 15, 15 and two decimals.
		/// </summary>
		private void printTotalsAsRows(IReportPaginator paginator)
		{
			for (int i = 0; i < bookColumns.Count; i++)
			{
				BookColumn bc = bookColumns[i];
				if (bc.IsAuxiliary && !criteria.ShowAuxiliaryColumns) continue;
				if (!bc.IsNumeric) continue;
				paginator.AddString(bc.Title, 60, HorizontalAlignment.Left);
				paginator.AddDecimal(bc.PreviousTotal, 15, 2);
				paginator.AddDecimal(bc.PeriodTotal, 15, 2);
				paginator.AddDecimal(bc.PreviousTotal + bc.PeriodTotal, 15, 2);
				paginator.LineFinished(null);
			}
		}

		/// <summary>
		/// The first loop adds up the widths of the leading visible non-numeric columns, plus one
		/// gap before each column after index 0, so the label spans them. For example, widths 10
		/// and 8 at indices 0 and 1 give 0+10+1+8 = 19. It stops at the first numeric column.
		/// </summary>
		private void printTotalsAsColumns(IReportPaginator paginator, string prefix, bool wantPreviousTotal, bool wantFinalTotal)
		{
			int charCount = 0;
			for (int i = 0; i < bookColumns.Count; i++)
			{
				BookColumn bc = bookColumns[i];
				if (bc.IsAuxiliary && !criteria.ShowAuxiliaryColumns) continue;
				if (bc.IsNumeric) break;
				charCount += (i == 0 ? 0 : 1) + bc.Width;
			}
			paginator.AddString(prefix, charCount, HorizontalAlignment.Left);
			// While this flag is true, non-numeric columns are skipped because the label already
			// covers them. After the first numeric column is printed it turns false, and later
			// non-numeric columns get blanks to keep alignment.
			bool numericStarted = true;
			for (int i = 0; i < bookColumns.Count; i++)
			{
				BookColumn bc = bookColumns[i];
				if (bc.IsAuxiliary && !criteria.ShowAuxiliaryColumns) continue;
				if (!bc.IsNumeric && numericStarted) continue;
				string s = string.Empty;
				if (bc.IsNumeric)
				{
					decimal total;
					// The grand total, carried forward plus period, takes precedence over
					// wantPreviousTotal; with neither flag set the period total is used.
					if (wantFinalTotal) total = bc.PreviousTotal + bc.PeriodTotal;
					else if (wantPreviousTotal) total = bc.PreviousTotal;
					else total = bc.PeriodTotal;
					paginator.AddDecimal(total, bc.Width, bc.Decimals);
					numericStarted = false;
				}
				else
				{
					paginator.AddString(s, bc.Width, HorizontalAlignment.Left);
				}
			}
			paginator.LineFinished(null);
		}
	}
}

namespace Sx
{
	/// <summary>
	/// Lists the records of one parameter sub-table chosen in the criteria, with code, title and
	/// optionally the parameter values.
	/// </summary>
	class ParametersReport : SxReportBase
	{
		public class Criteria : BaseCriteria
		{
			SelectCriterio pinCrit;
			LookupRangeCriterio codeCrit;
			LookupRangeCriterio descrCrit;

			public Criteria(SxDatabase database, string caption) :
				base(database, caption, "parametersReport")
			{
				Orders.Add(new global::EvriRio.Reports.Criteria.Order("Κωδικό", "PA_CODE"));
				Orders.Add(new global::EvriRio.Reports.Criteria.Order("Τίτλο", "PA_DESCR, PA_CODE"));
				// The table dropdown is filled with the sub-tables known to Sxtabl.
				QuarofenDropDownListOptions options = database.Sxtabl.GetSubTablesDropDownOptions();
				pinCrit = new SelectCriterio("Πίνακας", "PinCode", options, string.Empty);
				// Changing the table clears the code and description ranges, because values picked
				// earlier belong to another table.
				pinCrit.Validate += new QuarofenDropDownListValidateHandler(pinCrit_Validate);
				// Both range criteria use the nested subclass, so their lookups are limited to the
				// chosen table.
				codeCrit = new SxtablLookupRangeCriterio("Κωδικός", "Code", database.Sxtabl, "PA_CODE", 4, "PA_DESCR", 30, string.Empty, true);
				descrCrit = new SxtablLookupRangeCriterio("Περιγραφή", "Descr", database.Sxtabl, "PA_DESCR", 30, null, 0, string.Empty, true);
				criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
				criteria.Add(new GapCriterio());
				criteria.Add(pinCrit);
				criteria.Add(new GapCriterio());
				criteria.Add(codeCrit);
				criteria.Add(descrCrit);
				criteria.Add(new GapCriterio());
				criteria.Add(new BooleanCriterio("Εκτύπωση τιμών παραμέτρων κάθε εγγραφής", "PrintPaParsToo", true));
				criteria.Add(new BooleanCriterio("Εκτύπωση παραμέτρων σε στήλες", "PrintPaParsAsColumns", true));
			}

			/// <summary>
			/// Resets both ranges to All with empty values and descriptions whenever the bound
			/// object is a model, then always accepts the choice.
			/// </summary>
			bool pinCrit_Validate(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm)
			{
				if (boundObj is IModel)
				{
					((IModel)boundObj)["CodeOperator"] = LookupRangeOperator.All;
					((IModel)boundObj)["CodeValue1"] = string.Empty;
					((IModel)boundObj)["CodeValue2"] = string.Empty;
					((IModel)boundObj)["CodeValue1Descr"] = string.Empty;
					((IModel)boundObj)["CodeValue2Descr"] = string.Empty;
					((IModel)boundObj)["DescrOperator"] = LookupRangeOperator.All;
					((IModel)boundObj)["DescrValue1"] = string.Empty;
					((IModel)boundObj)["DescrValue2"] = string.Empty;
					((IModel)boundObj)["DescrValue1Descr"] = string.Empty;
					((IModel)boundObj)["DescrValue2Descr"] = string.Empty;
				}
				return true;
			}

			public string PinCode
			{
				get { return Cv.ToString(this["PinCode"]); }
			}

			public SubTable SubTable
			{
				// Looked up again on every access; it is null when no sub-table has the selected
				// code.
				get { return ((SxDatabase)Database).Sxtabl.FindSubTableByCode(PinCode); }
			}

			public bool PrintPaParsToo
			{
				get { return Cv.ToBool(this["PrintPaParsToo"]); }
			}

			public bool PrintPaParsAsColumns
			{
				get { return Cv.ToBool(this["PrintPaParsAsColumns"]); }
			}

			/// <summary>
			/// Refuses to run until a table is chosen, informing the user.
			/// </summary>
			protected override bool onValidate(Form ownerForm)
			{
				if (PinCode == null || PinCode.Length == 0)
				{
					Quest.Inform("Πρέπει να διαλέξετε πίνακα παραμέτρων", ownerForm);
					return false;
				}
				return true;
			}

			protected override string onGetSqlOrder()
			{
				// Uses the OrderBy of the selected order, or no ordering when none is selected.
				if (SelectedOrder != null) return SelectedOrder.OrderBy;
				else return string.Empty;
			}

			protected override string onGetSqlFilter()
			{
				List<string> filters = new List<string>();
				// The table's own filter is added only when the code resolves; the code and
				// description ranges are always added.
				SubTable subTable = ((SxDatabase)Database).Sxtabl.FindSubTableByCode(PinCode);
				if (subTable != null) filters.Add(subTable.GetSqlFilter());
				filters.Add(codeCrit.GetSqlFilter(Database.Driver, this, "PA_CODE"));
				filters.Add(descrCrit.GetSqlFilter(Database.Driver, this, "PA_DESCR"));
				return SqlSyntax.And(filters);
			}

			/// <summary>
			/// Before the base validation, narrows the lookup to the table chosen in the same
			/// criteria. Empty text is accepted at once, while text typed with no table chosen or
			/// an unknown table is rejected with a message.
			/// </summary>
			class SxtablLookupRangeCriterio : LookupRangeCriterio
			{
				public SxtablLookupRangeCriterio(string caption, string varName, Table table, string fieldName, int fieldLength, string descriptionFieldName = null, int descriptionLength = 0, string filter = null, bool twoLines = false) :
					base(caption, varName, table, fieldName, fieldLength, descriptionFieldName, descriptionLength, filter, twoLines) { }

				protected override bool onValidateAny(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm, string varSuffix)
				{
					if (text.Length == 0) return true;
					string pinCode = Cv.ToString(((IModel)boundObj)["PinCode"]);
					if (pinCode.Length == 0)
					{
						Quest.Inform("Πρέπει να διαλέξετε πίνακα παραμέτρων", ownerForm);
						return false;
					}
					SubTable subTable = ((SxDatabase)Table.Database).Sxtabl.FindSubTableByCode(pinCode);
					if (subTable == null)
					{
						Quest.Inform("Δεν βρέθηκε πίνακας παραμέτρων με κωδικό \"" + pinCode + "\"", ownerForm);
						return false;
					}
					// Set on each validation, so the lookup follows the table currently selected.
					LookupFilter = subTable.GetSqlFilter();
					return base.onValidateAny(sender, boundObj, ref text, ownerForm, varSuffix);
				}
			}
		} //... class Criteria ...

		Criteria criteria;

		public ParametersReport(SxDatabase database) : base(database)
		{
			Caption = "Παράμετροι";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}

		/// <summary>
		/// Throws when the chosen code matches no sub-table; otherwise the caption becomes that
		/// table's title.
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria)) throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;
			if (this.criteria.SubTable == null) throw new Exception("Ο πίνακας παραμέτρων δεν βρέθηκε");
			Caption = this.criteria.SubTable.Title;
			return true;
		}

		/// <summary>
		/// Heading columns: code (4) and title (30), then one caption per parameter that fits,
		/// using the same width rule as printMainRec so values line up.
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			standardPageHeader(paginator);
			paginator.AddString("Κωδ.", 4, HorizontalAlignment.Left);
			paginator.AddString("Τίτλος", 30, HorizontalAlignment.Left);
			if (criteria.PrintPaParsToo && criteria.PrintPaParsAsColumns) //... βάλε και τις παραμέτρους στους τίτλους ...
			{
				//... η τελευταία παράμετρος πρέπει να τελειώνει ως το 136, είτε έχει είτε όχι απόσταση από πίσω της ...
				int currentPosition = 36;
				foreach (EvriRio.SubTables.Pars.BasePar scriptSingleRec in criteria.SubTable.Pars)
				{
					if ((currentPosition + 1 + scriptSingleRec.DataLength) >= 136) break;
					paginator.AddString(scriptSingleRec.Caption, scriptSingleRec.DataLength, HorizontalAlignment.Left);
					currentPosition += 1 + scriptSingleRec.DataLength;
				}
			}
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// Loads the keys of the Sxtabl records that match the table, code and description
			// filters, in the chosen order.
			List<PrimaryKey> pkeys = database.Sxtabl.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < pkeys.Count; i++)
			{
				if (paginator.Canceled) return;
				paginator.NotifyProgress(i * 100 / pkeys.Count);
				SxtablRec rec = (SxtablRec)database.Sxtabl.LoadRec(pkeys[i]);
				if (rec == null) continue;
				printMainRec(paginator, rec);
			}
			paginator.ReportFinished();
		}

		/// <summary>
		/// Prints code and title, and the parameter values in columns under the heading captions.
		/// When values are not shown as columns, each parameter is listed below the record.
		/// </summary>
		private void printMainRec(IReportPaginator paginator, SxtablRec rec)
		{
			paginator.AddString(rec.PaCode, 4, HorizontalAlignment.Left);
			paginator.AddString(rec.PaDescr, 30, HorizontalAlignment.Left);
			//... βάζουμε και στη γραμμή τις τιμές των παραμέτρων ...
			if (criteria.PrintPaParsToo && criteria.PrintPaParsAsColumns)
			{
				//... η τελευταία παράμετρος πρέπει να τελειώνει ως το 136, είτε έχει είτε όχι απόσταση από πίσω της ...
				int currentPosition = 36;
				// This loop must keep the same width rule as onHeaderNeeded, or values stop
				// matching their captions.
				foreach (EvriRio.SubTables.Pars.BasePar scriptSingleRec in criteria.SubTable.Pars)
				{
					if ((currentPosition + 1 + scriptSingleRec.DataLength) >= 136) break;
					paginator.AddString(rec.PaParGet(scriptSingleRec.PaparNo), scriptSingleRec.DataLength, HorizontalAlignment.Left);
					currentPosition += 1 + scriptSingleRec.DataLength;
				}
			}
			paginator.LineFinished(rec);
			// Separator parameters are skipped; each remaining one prints a 30-character caption
			// and a 60-character value. The block ends with a separator and a LineFinished call
			// with no fields added.
			if (criteria.PrintPaParsToo && !criteria.PrintPaParsAsColumns && criteria.SubTable.Pars.Count > 0)
			{
				paginator.SeparatorLine(false);
				foreach (EvriRio.SubTables.Pars.BasePar scriptSingleRec in criteria.SubTable.Pars)
				{
					if (scriptSingleRec is EvriRio.SubTables.Pars.SeparatorPar) continue;
					paginator.AddString(scriptSingleRec.Caption, 30, HorizontalAlignment.Left);
					paginator.AddString(rec.PaParGet(scriptSingleRec.PaparNo), 60, HorizontalAlignment.Left);
					paginator.LineFinished(null);
				}
				paginator.SeparatorLine(false);
				paginator.LineFinished(null);
			}
		}
	}
}
