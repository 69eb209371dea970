/*
 * Prints the entries of one journal over a date range, each entry as a header row followed by its
 * account lines, with subtotals per day and an optional certified print. Prepare checks the
 * journal and the output type, sets the caption and builds a TheorimeniHelper with five columns.
 * The helper then drives page headers, footers and the before/after steps, and calls back into
 * theorHelper_PrintColumnsHeaders for the column titles. onRun walks entries in date order and
 * loads all lines of each one, and checkGroupChange closes a day's totals whenever the date moves
 * on.
 */
using EvriRio;
using EvriRio.Reports.Criteria;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using Gl.Gltabl.Records;

namespace Gl
{
	/// <summary> Ημερολόγια </summary>
	internal class JournalsReport : GlReportBase
	{
		/// <summary>
		/// Created in Prepare; onHeaderNeeded and onFooterNeeded call into it, so Prepare must
		/// succeed before the report runs.
		/// </summary>
		private TheorimeniHelper theorHelper;
		/// <summary>
		/// These two are also added to the helper's column collection, so the totals printEntry
		/// feeds into them are the ones the helper sees.
		/// </summary>
		TheorimeniColumn creditColumn;
		TheorimeniColumn debitColumn;

		private Criteria criteria;
		/// <summary>
		/// Running sums for the current day, zeroed each time checkGroupChange prints them.
		/// </summary>
		private decimal dayCredit;
		private decimal dayDebit;
		private StringBuilder sb = new StringBuilder();
		/// <summary>
		/// Date of the last entry seen. DateTime.MinValue marks that no entry has been seen yet.
		/// </summary>
		private DateTime lastGroupValue = DateTime.MinValue;

		public JournalsReport(GlDatabase database)
			: base(database)
		{
			Caption = "Ημερολόγια";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}

		/// <summary>
		/// Returns false, after a message to the user, when the journal code does not load or a
		/// certified print is asked for on screen. In either case the report does not run.
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
			{
				throw new ArgumentException("Criteria is wrong type");
			}

			this.criteria = (Criteria)criteria;
			GltablRec journalRec = (GltablRec)database.Gltabl.Journals.LoadRec(this.criteria.JournalCode);
			if (journalRec == null)
			{
				Quest.Inform("Το ημερολόγιο δεν βρέθηκε", ownerForm);
				return false;
			}
			// The caption shows the journal description and the date range. It is set before the
			// helper is built, because the helper receives it.
			Caption = journalRec.PaDescr + " Από " + Cv.ToString(this.criteria.FromDate) + " έως " + Cv.ToString(this.criteria.ToDate);

			if (this.criteria.Theorimeni && output.Type == ReportOutputType.Screen)
			{
				Quest.Inform("Δεν μπορεί να παραχθεί θεωρημένη εκτύπωση στην οθόνη", ownerForm);
				return false;
			}

			// Batch scroll headers are repeated only for certified printing to a dot-matrix
			// printer, a text file or an Excel file.
			bool bottomLess = output.Type == ReportOutputType.DotMatrix
				|| output.Type == ReportOutputType.TextFile
				|| output.Type == ReportOutputType.ExcelFile;

			bool withTheor = this.criteria.Theorimeni;
			// True only when a certified print is asked for and the output is one of the
			// bottomless types above.
			bool repeatBatchScrollHeaders = this.criteria.Theorimeni & bottomLess;

			creditColumn = new TheorimeniColumn(true, 0, "Χρέωση", 15, 2, true);
			debitColumn = new TheorimeniColumn(true, 0, "Πίστωση", 15, 2, true);

			TheorimeniColumnCollection columns = new TheorimeniColumnCollection();
			// Three fixed-width, non-totalling columns (15, 19, 35) come before the two value
			// columns, matching the cell widths used in each printed line.
			columns.Add(new TheorimeniColumn(false, 0, string.Empty, 15, 0, false));
			columns.Add(new TheorimeniColumn(false, 0, string.Empty, 19, 0, false));
			columns.Add(new TheorimeniColumn(false, 0, string.Empty, 35, 0, false));
			columns.Add(creditColumn);
			columns.Add(debitColumn);

			theorHelper = new TheorimeniHelper(database, 9, "09", Caption, -1,
				this.criteria.ToDate, withTheor, repeatBatchScrollHeaders, columns);
			theorHelper.PrintColumnsHeaders += new TheorimeniPrintColumnHeadersEventHandler(theorHelper_PrintColumnsHeaders);

			// The helper can still stop the run at this point, in which case Prepare returns
			// false.
			if (!theorHelper.BeforeReport(ownerForm))
			{
				return false;
			}

			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			theorHelper.OnHeaderNeeded(paginator);
		}

		/// <summary>
		/// Two title rows: the first matches the entry header line printEntry writes, the second
		/// the account lines under it.
		/// </summary>
		void theorHelper_PrintColumnsHeaders(IReportPaginator paginator)
		{
			paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
			paginator.AddString("Α/Α Ημερ", 8, HorizontalAlignment.Left);
			paginator.AddString("Κωδ.Εγγρ", 8, HorizontalAlignment.Left);
			paginator.AddString("Α/Α Εγγρ", 8, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
			paginator.AddString("Παραστατικό", 35, HorizontalAlignment.Left);
			paginator.LineFinished(null);

			paginator.AddString("Λογαριασμός", 15, HorizontalAlignment.Left);
			paginator.AddEmptyCell(19);
			paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
			paginator.AddString("Χρέωση", 15, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση", 15, HorizontalAlignment.Right);
			paginator.LineFinished(null);
		}

		protected override void onFooterNeeded(IReportPaginator paginator, bool reportFinished)
		{
			theorHelper.OnFooterNeeded(paginator, reportFinished);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// Only entries with WINFLAG set to '1' are taken as starting points, and each one
			// yields one printed entry.
			string filter = SqlSyntax.And(criteria.GetSqlFilter(), "WINFLAG = '1'");
			List<PrimaryKey> identities = database.Entries.LoadIdentities(filter, criteria.GetSqlOrder());

			for (int i = 0; i < identities.Count; ++i)
			{
				if (paginator.Canceled)
				{
					return;
				}

				paginator.NotifyProgress((i * 100) / identities.Count);

				PrimaryKey pk = identities[i];

				// Εγγραφή
				string filter2 = "RCODE = " + database.Driver.FormatString(Cv.ToString(pk["RCODE"]))
					+ " AND RCOUNT = " + database.Driver.FormatDecimal(Cv.ToInteger(pk["RCOUNT"]));

				// Loads every line of the same entry (same RCODE and RCOUNT) in LINENO order,
				// without the WINFLAG condition.
				List<EntryRec> entryRecCollection = new List<EntryRec>();
				database.Entries.LoadMany(filter2, "LINENO", null, entryRecCollection);

				if (entryRecCollection.Count != 0)
				{
					EntryRec entryRec = entryRecCollection[0];
					// Must come before printEntry: the previous day's totals are printed and
					// zeroed first, so this entry's amounts are counted in its own day.
					checkGroupChange(entryRec, paginator, false);

					printEntry(paginator, entryRec, entryRecCollection);
				}
			}
			// Closes the last day's totals. With no entries at all nothing was seen, so no totals
			// line is printed.
			checkGroupChange(null, paginator, true);
			paginator.ReportFinished();
			theorHelper.AfterReport();
		}

		/// <summary>
		/// Example with dates D1, D1, D2: the first call only records D1 and the second sees no
		/// change. The third prints D1's totals and records D2, and the final call prints D2's
		/// totals. When reportFinished is true entryRec may be null, and the short-circuit skips
		/// the date comparison.
		/// </summary>
		private void checkGroupChange(EntryRec entryRec, IReportPaginator paginator, bool reportFinished)
		{
			bool firstTime = lastGroupValue == DateTime.MinValue;
			bool dayChanged = !reportFinished && entryRec.Date != lastGroupValue;

			if (!firstTime && (reportFinished || dayChanged))
			{
				paginator.SeparatorLine(false);
				paginator.AddString("Σύνολα ημέρας", 15, HorizontalAlignment.Left);
				paginator.AddEmptyCell(19);
				paginator.AddEmptyCell(35);
				paginator.AddDecimal(dayCredit, 15, 2);
				paginator.AddDecimal(dayDebit, 15, 2);
				paginator.LineFinished(null);
				// The second LineFinished leaves a blank line after each day's totals.
				paginator.LineFinished(null);

				dayCredit = 0;
				dayDebit = 0;
			}

			if (entryRec != null)
			{
				lastGroupValue = entryRec.Date;
			}
		}

		/// <summary>
		/// The header row is built from the first line's fields. Every line, the first included,
		/// then gets its own row.
		/// </summary>
		private void printEntry(IReportPaginator paginator, EntryRec entryRec, List<EntryRec> lines)
		{
			paginator.AddDate(entryRec.Date, 8);
			paginator.AddInteger(entryRec.PermNum, 8);
			paginator.AddString(entryRec.Code, 8, HorizontalAlignment.Right);
			paginator.AddInteger(entryRec.Count, 8);
			paginator.AddString(entryRec.Remark, 35, HorizontalAlignment.Left);
			paginator.AddString(entryRec.Parastatiko, 35, HorizontalAlignment.Left);

			paginator.LineFinished(entryRec);

			foreach (EntryRec line in lines)
			{
				paginator.AddString(line.AcntCode, 15, HorizontalAlignment.Left);
				paginator.AddEmptyCell(19);
				paginator.AddString(line.AcntDescription, 35, HorizontalAlignment.Left);
				paginator.AddDecimal(line.Credit, 15, 2);
				paginator.AddDecimal(line.Debit, 15, 2);

				paginator.LineFinished(line);

				// Each line adds to both the day sums and the helper's column totals.
				dayCredit += line.Credit;
				dayDebit += line.Debit;

				creditColumn.UpdateTotals(line.Credit);
				debitColumn.UpdateTotals(line.Debit);
			}
		}

		/// <summary> Η περιγραφή της εντολής </summary>
		public class Criteria : BaseCriteria
		{
			private DateRangeCriterio dateCrit;
			private SingleLookupCriterio journalCrit;

			public Criteria(GlDatabase database, string caption)
				: base(database, caption, "JournalsReport")
			{
				dateCrit = new DateRangeCriterio("Ημερομηνία", "Date",
					database.Year.GetStartOfMonth(-1), database.Year.GetToday());

				journalCrit = new SingleLookupCriterio("Ημερολόγιο", "JournalCode",
					(Table)database.Gltabl, "PA_CODE", 4, "PA_DESCR", 30,
					database.Gltabl.Journals.GetSqlFilter());

				criteria.Add(dateCrit);
				criteria.Add(journalCrit);
				criteria.Add(new GapCriterio());

				criteria.Add(new BooleanCriterio("Προσωρινές εγγραφές", "TemporaryEntries", true));
				criteria.Add(new BooleanCriterio("Λογιστικοποιημένες εγγραφές", "PermanentEntries", true));
				criteria.Add(new BooleanCriterio("Θεωρημένη εκτύπωση", "Theorimeni", false));
			}

			public DateTime FromDate { get { return Cv.ToDateTime(this["DateFrom"]); } }
			public DateTime ToDate { get { return Cv.ToDateTime(this["DateTo"]); } }
			public bool TemporaryEntries { get { return Cv.ToBool(this["TemporaryEntries"]); } }
			public bool PermanentEntries { get { return Cv.ToBool(this["PermanentEntries"]); } }
			public bool Theorimeni { get { return Cv.ToBool(this["Theorimeni"]); } }
			public string JournalCode { get { return Cv.ToString(this["JournalCode"]); } }

			/// <summary>
			/// Refuses to run when both entry kinds are unticked or no journal is chosen.
			/// </summary>
			protected override bool onValidate(Form ownerForm)
			{
				if (!TemporaryEntries && !PermanentEntries)
				{
					Quest.Inform("Eπιλέξτε τουλάχιστον προσωρινές ή λογιστικοποιημένες εγγραφές", ownerForm);
					return false;
				}
				if (JournalCode.Length == 0)
				{
					Quest.Inform("Επιλέξτε ημερολόγιο", ownerForm);
					return false;
				}

				return true;
			}

			protected override string onGetSqlFilter()
			{
				List<string> conditions = new List<string>();

				// Ημερολόγιο
				JournalRec rec = (JournalRec)((GlDatabase)Database).Gltabl.Journals.LoadRec(JournalCode);
				// A missing journal throws here rather than leaving out the journal condition. The
				// RCODE condition below is built by the journal record itself.
				if (rec == null)
				{
					throw new Exception("Το ημερολόγιο δεν βρέθηκε");
				}
				conditions.Add(rec.GetSqlFilter("RCODE"));
				conditions.Add(dateCrit.GetSqlFilter(Database.Driver, this, "RDATE"));

				// Temporary only adds PERMNUM = 0 and permanent only adds PERMNUM <> 0. With both
				// ticked no PERMNUM condition is added, and onValidate rules out neither being
				// ticked.
				if (TemporaryEntries && !PermanentEntries)
				{
					conditions.Add("PERMNUM = 0");
				}
				else if (PermanentEntries && !TemporaryEntries)
				{
					conditions.Add("PERMNUM <> 0");
				}

				return SqlSyntax.And(conditions);
			}

			/// <summary>
			/// Ordering by date is what lets checkGroupChange group rows by day. Entries within one
			/// date have no set order.
			/// </summary>
			protected override string onGetSqlOrder()
			{
				return "RDATE";
			}
		}
	}
}
