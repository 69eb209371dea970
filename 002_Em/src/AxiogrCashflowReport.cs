/*
 * Builds a cash-flow report of pending instruments whose expiration falls in a chosen date range,
 * listed by expiration with a running balance. Prepare checks the criteria type and loads two code
 * lists: in-hand status codes and payable type codes. printMainRec uses these lists to keep only
 * receivables already in hand and payables not yet in hand. onRun loads the matching record keys,
 * prints each kept record while adding to the income and payment totals, and ends with a grand
 * totals line. onRun uses the criteria field set by Prepare.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using System.Windows.Forms;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Em
{
	// ====================================================
	// =========== RAPORT: Παρακολούθηση ταμειακής ροής ===========
	// ====================================================
	class AxiogrCashflowReport : EmReportBase
	{
		public AxiogrCashflowReport(EmDatabase database)
			: base(database)
		{
			this.Caption = "Cashflow";
		}

		/// <summary>
		/// Returns the nested Criteria type, which is the type Prepare requires.
		/// </summary>
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(this.Database);
		}

		Criteria criteria;
		List<string> payableTypes = new List<string>();
		List<string> inhandStatuses = new List<string>();

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (criteria as Criteria == null)
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;

			ModelList statuses = database.Artabl.AxiogrStatuses.LoadRecords();
			// The lists are rebuilt on every call, so preparing the report again does not add
			// duplicate codes.
			inhandStatuses = new List<string>();
			foreach (Em.Artabl.Records.AxiogrStatusArtablRec rec in statuses)
				if (rec.IsInHands)
					inhandStatuses.Add(rec.PaCode);

			ModelList typesList = database.Artabl.AxiogrTypes.LoadRecords();
			payableTypes = new List<string>();
			foreach (Em.Artabl.Records.AxiogrTypeArtablRec rec in typesList)
				if (rec.IsPayable)
					payableTypes.Add(rec.PaCode);

			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			standardPageHeader(paginator);

			paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
			paginator.AddString("Τράπεζα", 20, HorizontalAlignment.Left);
			paginator.AddString("Αριθμός", 20, HorizontalAlignment.Left);
			paginator.AddString("Είσπραξη", 15, HorizontalAlignment.Right);
			paginator.AddString("Πληρωμή", 15, HorizontalAlignment.Right);
			paginator.AddString("Ισοζύγιο", 15, HorizontalAlignment.Right);
			paginator.AddString("Εκδότης", 30, HorizontalAlignment.Left);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}

		decimal totalIncome;
		decimal totalPayment;

		private void resetGrandTotals()
		{
			totalIncome = decimal.Zero;
			totalPayment = decimal.Zero;
		}

		private void printGrandTotals(IReportPaginator paginator)
		{
			paginator.SeparatorLine(false);
			// The label width 48 equals the date, bank and number widths (8+20+20). The two
			// zero-width cells make the amounts the fourth to sixth cells, in line with the
			// header.
			paginator.AddString("Γενικά Σύνολα", 48, HorizontalAlignment.Left);
			paginator.AddEmptyCell(0);
			paginator.AddEmptyCell(0);
			paginator.AddDecimal(totalIncome, 15, 2);
			paginator.AddDecimal(totalPayment, 15, 2);
			paginator.AddDecimal(totalIncome - totalPayment, 15, 2);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}

		private void printMainRec(IReportPaginator paginator, AxiogrRec rec)
		{
			// A record is printed only when these two flags differ. A receivable counts once it is
			// in hand, and a payable counts while it is not. The other two combinations are left
			// out of both the lines and the totals.
			bool isPayable = payableTypes.Contains(rec.TypeCode);
			bool isInHand = inhandStatuses.Contains(rec.Status);

			if (isPayable && isInHand)
			{
				// Εκκρεμές έξοδο αλλά σε χέρια
				return;
			}
			if (!isPayable && !isInHand)
			{
				// Εκκρεμές έσοδο ενώ δεν είναι στα χέρια
				return;
			}
						
			// Each record feeds exactly one side. The Ισοζύγιο column shows the running balance
			// after it: income 100 and then payment 30 print 100 and then 70.
			decimal inc = isPayable ? decimal.Zero : rec.Amount;
			decimal pay = isPayable ? rec.Amount : decimal.Zero;
			
			totalIncome += inc;
			totalPayment += pay;

			paginator.AddDate(rec.Expiration, 8);
			paginator.AddString(rec.BankDescr, 20, HorizontalAlignment.Left);
			paginator.AddString(rec.Number, 20, HorizontalAlignment.Left);
			
			if (isPayable)
			{
				paginator.AddEmptyCell(15);
				paginator.AddDecimal(pay, 15, 2);
			}
			else
			{
				paginator.AddDecimal(inc, 15, 2);
				paginator.AddEmptyCell(15);
			}

			paginator.AddDecimal(totalIncome - totalPayment, 15, 2);

			paginator.AddString(rec.IssuerName, 30, HorizontalAlignment.Left);
			paginator.LineFinished(rec);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			resetGrandTotals();

			List<PrimaryKey> recs = database.Axiogrs.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < recs.Count; i++)
			{
				// On cancel the method returns before the grand totals and ReportFinished.
				if (paginator.Canceled)
					return;

				// This is an integer percentage: record 5 of 20 gives 25. The loop body runs only
				// when Count is positive, so the division never sees zero.
				paginator.NotifyProgress(i * 100 / recs.Count);

				AxiogrRec rec = (AxiogrRec)database.Axiogrs.LoadRec(recs[i]);
				// Keys whose record cannot be loaded are skipped.
				if (rec != null)
				{
					printMainRec(paginator, rec);
				}
			}

			printGrandTotals(paginator);
			paginator.ReportFinished();
		}

		// ================
		// ==== CRITERIA
		// ================

		public class Criteria : BaseCriteria
		{
			protected DateRangeCriterio expCrit;

			public Criteria(EmDatabase database) :
				base(database, "Cashflow", "axiografaCashflow")
			{
				init();
			}

			void init()
			{
				// The default range runs from the first day of the current month through today.
				expCrit = new DateRangeCriterio("Ημ/νία λήξης", "ExpirationDate", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
				this.Criteria.Add(this.expCrit);
			}

			protected override string onGetSqlFilter()
			{
				// Besides the date range, only rows with PENDING = 1 are loaded. Ordering by
				// EXPIRATION makes the running balance follow time.
				return SqlSyntax.And(new List<string>() {
					expCrit.GetSqlFilter(this.Database.Driver, this,"EXPIRATION"),
					"PENDING = 1"
					});
			}

			protected override string onGetSqlOrder()
			{
				return "EXPIRATION";
			}
		}
	}
}
