/*
 * Prints a summary journal for first-degree accounts: a carried-forward line, each account's
 * credit and debit for the selected period, and grand totals. Prepare caches category descriptions
 * and sets a caption that depends on the selected period. onRun loads the account keys and lets
 * metaf add opening balances and all earlier periods into the shared total fields. It then prints
 * one row per account for the chosen period and ends with printTotals.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Gl
{
	/// <summary> Συγκεντρωτικό Ημερολόγιο Ισολογισμού  </summary>
	internal class SyggJournalReport : GlReportBase
	{
		/// <summary>
		/// Filled in Prepare from the account category table, so printMainRec looks codes up here
		/// instead of querying for each row.
		/// </summary>
		private Dictionary<string, string> categories_descriptions_per_code;
		private Criteria criteria;
		/// <summary>
		/// Shared by metaf, printMainRec and printTotals. The first two add to these fields and
		/// printTotals prints what they hold.
		/// </summary>
		private decimal total_credit;
		private decimal total_debit;
		StringBuilder sb = new StringBuilder();

		public SyggJournalReport(GlDatabase database)
			: base(database)
		{
			Caption = "Συγκεντρωτικό Ημερολόγιο";
		}
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
			{
				throw new ArgumentException("Criteria is wrong type");
			}

			this.criteria = (Criteria)criteria;

			// Φόρτωμα Περιγραφομένων Τύπων Κατηγοριών Λογαριασμών
			ModelList list = database.Gltabl.AccountCategories.LoadRecords();
			categories_descriptions_per_code = new Dictionary<string, string>();
			foreach (GltablRec rec in list)
			{
				// Assigning by index rather than calling Add means a repeated code keeps the last
				// description instead of throwing.
				categories_descriptions_per_code[rec.PaCode] = rec.PaDescr;
			}

			// Προσδιορισμός τύπου ημερολογίου
			if (this.criteria.PeriodNumOneBased == 13)
			{
				// Selection 13 is handled separately: the caption takes the end date of the
				// twelfth period (index 11) instead of a period caption.
				DateTime date = this.criteria.Periods[11].End;
				Caption = "Συγκεντρωτικό Ημερολόγιο Ισολογισμού " + Cv.ToString(date);
			}
			else
			{
				// Only the last two digits of the four-digit year of the period's end are
				// appended.
				Caption = "Συγκεντρωτικό Ημερολόγιο " + this.criteria.Period.Caption + " "
					+ this.criteria.Period.End.Year.ToString().Substring(2);
			}

			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			paginator.AddString("Κωδικός", 15, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
			paginator.AddString("Χρέωση", 15, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση", 15, HorizontalAlignment.Right);

			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			List<PrimaryKey> identities = database.Accounts.LoadIdentities(
				criteria.GetSqlFilter(),
				criteria.GetSqlOrder());

			// Runs before the main loop, so the carried-forward line is the first row and its
			// amounts are already in the totals.
			metaf(paginator, identities);

			for (int i = 0; i < identities.Count; ++i)
			{
				if (paginator.Canceled)
				{
					return;
				}

				paginator.NotifyProgress((i * 100) / identities.Count);

				AccountRec rec = (AccountRec)database.Accounts.LoadRec(identities[i]);
				if (rec != null)
				{
					printMainRec(paginator, rec);
				}
			}

			printTotals(paginator);

			paginator.ReportFinished();
		}

		/// <summary>
		/// Loads each account again and sums its opening balances plus every period before the
		/// selected one. Example: period 4 adds periods 1, 2 and 3, while period 1 adds opening
		/// balances only.
		/// </summary>
		private void metaf(IReportPaginator paginator, List<PrimaryKey> identities)
		{
			if (paginator.Canceled)
				return;

			// Set to a fixed 1, because this pass reports no progress of its own.
			paginator.NotifyProgress(1);

			decimal creditTotal = 0, debitTotal = 0;
			for (int i = 0; i < identities.Count; ++i)
			{
				AccountRec rec = (AccountRec)database.Accounts.LoadRec(identities[i]);
				creditTotal += rec.ApogXre;
				debitTotal += rec.ApogPis;

				for (int period = 1; period < criteria.PeriodNumOneBased; ++period)
				{
					creditTotal += rec.CreditGet(period);
					debitTotal += rec.DebitGet(period);
				}
			}

			// Προσθήκη στα γενικά
			total_credit += creditTotal;
			total_debit += debitTotal;

			// Prints the running total fields right after the carried-forward sums have been added
			// to them.
			paginator.AddString("Από μεταφορά", 15, HorizontalAlignment.Left);
			paginator.AddEmptyCell(35);
			paginator.AddDecimal(total_credit, 15, 2);
			paginator.AddDecimal(total_debit, 15, 2);
			paginator.LineFinished(null);
		}

		private void printMainRec(IReportPaginator paginator, AccountRec rec)
		{
			string cat_descr = string.Empty;
			if (rec.Category.Length > 0 &&
				categories_descriptions_per_code.ContainsKey(rec.Category))
			{
				cat_descr = categories_descriptions_per_code[rec.Category];
			}

			// When selection 13 is chosen, the record is read at period 25 instead of 13.
			int period = criteria.PeriodNumOneBased == 13 ? 25 : criteria.PeriodNumOneBased;
			decimal debitPeriod = rec.DebitGet(period);
			decimal creditPeriod = rec.CreditGet(period);

			paginator.AddString(rec.Account, 15, HorizontalAlignment.Left);
			paginator.AddString(rec.Description, 35, HorizontalAlignment.Left);
			paginator.AddDecimal(creditPeriod, 15, 2);
			paginator.AddDecimal(debitPeriod, 15, 2);

			paginator.LineFinished(rec);
			total_credit += creditPeriod;
			total_debit += debitPeriod;
		}
		/// <summary>
		/// Prints the total fields, which hold the carried-forward sums plus every account's period
		/// amounts.
		/// </summary>
		private void printTotals(IReportPaginator paginator)
		{
			paginator.SeparatorLine(false);
			paginator.AddString("Γενικά σύνολα", 15, HorizontalAlignment.Left);
			paginator.AddEmptyCell(35);
			paginator.AddDecimal(total_credit, 15, 2);
			paginator.AddDecimal(total_debit, 15, 2);
			paginator.LineFinished(null);
		}

		/// <summary> Η περιγραφή της εντολής </summary>
		public class Criteria : BaseCriteria
		{
			private GlPeriodCollection periods;
			private SelectCriterio periodCrit;
			private LookupRangeCriterio acntCrit;
			private LookupRangeCriterio descrCrit;
			private LookupRangeCriterio categoryCrit;

			/// <summary>
			/// The period list is loaded once here and shared through Periods. The default
			/// selection is today's month number as text, e.g. "3" in the third month.
			/// </summary>
			public Criteria(GlDatabase database, string caption)
				: base(database, caption, "syggJournalReport")
			{
				Orders.Add(new Order("Κωδικό", "GLACNT"));
				Orders.Add(new Order("Περιγραφή", "GLDESC, GLACNT"));
				Orders.Add(new Order("Κατηγορία", "GLCATAG, GLACNT"));

				acntCrit = new LookupRangeCriterio("Λογαριασμός", "Account",
					database.Accounts, "GLACNT", 15,
					"GLDESC", 30, null, true);

				descrCrit = new LookupRangeCriterio("Περιγραφή", "Description",
					database.Accounts, "GLDESC", 30, null,
					0, null, true);

				categoryCrit = new LookupRangeCriterio("Κατηγορία", "Category",
					database.Gltabl, "PA_CODE", 4,
					"PA_DESCR", 30, database.Gltabl.AccountCategories.GetSqlFilter(), true);

				periods = GlLogic.LoadPeriods(database);
				QuarofenDropDownListOptions options = periods.GetDropDownListOptions();
				string lastPeriod = DateTime.Today.Month.ToString();
				periodCrit = new SelectCriterio("Περίοδος", "Period", options, lastPeriod);

				criteria.Add(new OrderCriterio("Ταξινόμηση", Orders));
				criteria.Add(new GapCriterio());

				criteria.Add(acntCrit);
				criteria.Add(descrCrit);
				criteria.Add(categoryCrit);
				criteria.Add(new GapCriterio());

				criteria.Add(periodCrit);
			}

			public GlPeriodCollection Periods { get { return periods; } }
			/// <summary>
			/// The selected period as a one-based number, passed straight to the record's period
			/// getters in metaf and printMainRec.
			/// </summary>
			public int PeriodNumOneBased { get { return Cv.ToInteger(this["Period"]); } }

			/// <summary>
			/// Maps the one-based selection to the list and returns null when it falls outside 1 to
			/// Count.
			/// </summary>
			public GlPeriod Period
			{
				get
				{
					int periodNumZeroBased = PeriodNumOneBased - 1;

					if (periodNumZeroBased < 0 || periodNumZeroBased >= periods.Count)
					{
						return null;
					}

					return periods[periodNumZeroBased];
				}
			}

			/// <summary>
			/// Restricts the report to first-degree accounts (GLDEGR = '1') on top of the three
			/// range criteria.
			/// </summary>
			protected override string onGetSqlFilter()
			{
				return SqlSyntax.And(new List<string>()
				{
					acntCrit.GetSqlFilter(Database.Driver, this, "GLACNT"),
					descrCrit.GetSqlFilter(Database.Driver, this, "GLDESC"),
					categoryCrit.GetSqlFilter(Database.Driver, this, "GLCATAG"),
					"GLDEGR = '1'"
				});
			}
		}
	}
}
