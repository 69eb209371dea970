/*
 * Prints a maturity register of instruments grouped by bank, with a subtotal line for each bank
 * and grand totals at the end. Prepare keeps the criteria and loads the status codes flagged for
 * this register and the payable type codes. onRun walks the records sorted by bank code and then
 * expiration. Before each record, checkGroup closes the previous bank group and opens a new one
 * when the bank code changes. printMainRec then prints included records and adds them to both the
 * bank and the grand accumulators. A final checkGroup call with null closes the last group.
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
	// =========== RAPORT: Ληξιάριο Αξιόγραφων =============
	// ====================================================
	class AxiogrLixiarioReport : EmReportBase
	{
		public AxiogrLixiarioReport(EmDatabase database)
			: base(database)
		{
			this.Caption = "Ληξιάριο";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(this.Database);
		}

		Criteria criteria;
		List<string> payableTypes = new List<string>();
		List<string> includedStatuses = new List<string>();

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (criteria as Criteria == null)
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;
			
			ModelList statuses = database.Artabl.AxiogrStatuses.LoadRecords();
			includedStatuses = new List<string>();
			foreach (Em.Artabl.Records.AxiogrStatusArtablRec rec in statuses)
				if (rec.IncludeInLixiario)
					includedStatuses.Add(rec.PaCode);

			ModelList typesList = database.Artabl.AxiogrTypes.LoadRecords();
			payableTypes = new List<string>();
			foreach (Em.Artabl.Records.AxiogrTypeArtablRec rec in typesList)
				if (rec.IsPayable)
					payableTypes.Add(rec.PaCode);
			
			return true;
		}

		protected override void  onHeaderNeeded(IReportPaginator paginator)
		{
			standardPageHeader(paginator);

			// The header takes two lines: the bank caption on its own, then the per-record
			// columns. This matches the bank heading line and the detail lines printed under it.
			paginator.AddString("Τράπεζα", 30, HorizontalAlignment.Left);
			paginator.LineFinished(null);
			paginator.AddString("Αριθμός", 20, HorizontalAlignment.Left);
			paginator.AddString("Λήξη", 8, HorizontalAlignment.Left);
			paginator.AddString("Είσπραξη", 14, HorizontalAlignment.Right);
			paginator.AddString("Πληρωμή", 14, HorizontalAlignment.Right);
			paginator.AddString("Ισοζύγιο", 14, HorizontalAlignment.Right);
			paginator.AddString("Εκδότης", 25, HorizontalAlignment.Left);
			paginator.AddString("Πελάτης", 25, HorizontalAlignment.Left);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}

		/// <summary>
		/// These are the per-bank sums, cleared by resetGroupTotals when a new bank heading is
		/// printed. The balance always equals income minus payment.
		/// </summary>
		decimal groupIncome;
		decimal groupPayment;
		decimal groupBalance;
		
		decimal totalIncome;
		decimal totalPayment;
		decimal totalBalance;

		private void resetGroupTotals()
		{
			groupIncome = decimal.Zero;
			groupPayment = decimal.Zero;
			groupBalance = decimal.Zero;
		}

		/// <summary>
		/// Detects a bank change by comparing with lastBank, which starts as the sentinel "?". The
		/// first record therefore opens a heading with no totals line before it. Passing null
		/// forces only the totals line. Because this runs before the status check in printMainRec,
		/// a bank whose records are all excluded still gets a heading and a zero totals line.
		/// </summary>
		private void checkGroup(IReportPaginator paginator, AxiogrRec rec)
		{
			bool writeTotalsLine = false;
			bool writeHeader = false;
			if (rec == null)
			{
				writeTotalsLine = true;
			}
			else
			{
				if (this.lastBank != rec.BankCode)
				{
					if (this.lastBank != "?")
						writeTotalsLine = true;
					writeHeader = true;
				}
			}

			if (writeTotalsLine)
			{
				// The label width 20 and the empty 8-wide cell line up with Αριθμός and Λήξη, so
				// the three sums fall under the amount columns.
				paginator.AddString("Σύνολα τράπεζας", 20, HorizontalAlignment.Left);
				paginator.AddEmptyCell(8);
				paginator.AddDecimal(groupIncome, 14, 2);
				paginator.AddDecimal(groupPayment, 14, 2);
				paginator.AddDecimal(groupBalance, 14, 2);
				paginator.LineFinished(null);
				paginator.SeparatorLine(false);
			}

			if (writeHeader)
			{
				paginator.AddString(rec.BankCode + " " + rec.BankDescr, 100, HorizontalAlignment.Left);
				paginator.LineFinished(null);
				paginator.SeparatorLine(false);
				// The reset comes after the totals line above is written, so the old group's sums
				// are printed before they are cleared.
				resetGroupTotals();
				this.lastBank = rec.BankCode;
			}
		}

		private void resetGrandTotals()
		{
			totalIncome = decimal.Zero;
			totalPayment = decimal.Zero;
			totalBalance = decimal.Zero;
		}

		private void printGrandTotals(IReportPaginator paginator)
		{
			paginator.AddString("Γενικά Σύνολα", 20, HorizontalAlignment.Left);
			paginator.AddEmptyCell(8);
			paginator.AddDecimal(totalIncome, 14, 2);
			paginator.AddDecimal(totalPayment, 14, 2);
			paginator.AddDecimal(totalBalance, 14, 2);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}

		/// <summary>
		/// Holds the bank code of the current group; "?" means no group has been opened yet.
		/// </summary>
		private string lastBank = "?";
		private void printMainRec(IReportPaginator paginator, AxiogrRec rec)
		{
			// Records whose status is not flagged for this register are dropped from the lines and
			// from all totals.
			if (!this.includedStatuses.Contains(rec.Status))
				return;

			bool isPayable = payableTypes.Contains(rec.TypeCode);
			decimal inc = isPayable ? decimal.Zero : rec.Amount;
			decimal pay = isPayable ? rec.Amount : decimal.Zero;
			
			groupIncome += inc;
			groupPayment += pay;
			groupBalance += inc - pay;
			
			totalIncome += inc;
			totalPayment += pay;
			totalBalance += inc - pay;
			
			paginator.AddString(rec.Number, 20, HorizontalAlignment.Left);
			paginator.AddDate(rec.Expiration, 8);
			
			if (isPayable)
			{
				paginator.AddEmptyCell(14);
				paginator.AddDecimal(pay, 14, 2);
			}
			else
			{
				paginator.AddDecimal(inc, 14, 2);
				paginator.AddEmptyCell(14);
			}

			// This column is the running balance within the current bank. For example, income 200
			// and then payment 50 show 200 and then 150. It restarts at the next bank.
			paginator.AddDecimal(groupBalance, 14, 2);

			paginator.AddString(rec.IssuerName, 25, HorizontalAlignment.Left);
			paginator.AddString(rec.CustCompany, 25, HorizontalAlignment.Left);
			paginator.LineFinished(rec);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			resetGroupTotals();
			resetGrandTotals();

			// Grouping depends on the criteria ordering by BANK_CODE first. With any other order,
			// one bank could appear in several groups.
			List<PrimaryKey> recs = database.Axiogrs.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < recs.Count; i++)
			{
				if (paginator.Canceled)
					return;

				paginator.NotifyProgress(i * 100 / recs.Count);

				AxiogrRec rec = (AxiogrRec) database.Axiogrs.LoadRec(recs[i]);
				if (rec != null)
				{
					checkGroup(paginator, rec);
					printMainRec(paginator, rec);
				}
			}

			// Closes the last bank group. With no records at all, it still prints a totals line of
			// zeros.
			checkGroup(paginator, null);
			printGrandTotals(paginator);

			paginator.ReportFinished();
		}

		// ================
		// ==== CRITERIA
		// ================

		public class Criteria : BaseCriteria
		{
			protected DateRangeCriterio expCrit;
			protected LookupRangeCriterio bankCrit;

			public Criteria(EmDatabase database) :
				base(database, "Ληξιάριο", "axiografaLixiario")
			{
				init();
			}

			void init()
			{
				// The default expiration range runs from the start of the current month through
				// today. The bank range criterion shows codes 4 wide and descriptions 20 wide,
				// drawn through the bank table filter.
				expCrit = new DateRangeCriterio("Ημ/νία λήξης", "ExpirationDate", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
				bankCrit = new LookupRangeCriterio("Τράπεζα", "Bank", 
					((EmDatabase)this.Database).Artabl,
					"PA_CODE", 4, "PA_DESCR", 20,
					((EmDatabase)this.Database).Artabl.Banks.GetSqlFilter(),
					false);

				this.Criteria.Add(this.expCrit);
				this.Criteria.Add(this.bankCrit);
			}

			protected override string onGetSqlFilter()
			{
				// Unlike the cash-flow report, no PENDING condition is added here; status
				// filtering happens in printMainRec instead.
				return SqlSyntax.And(new List<string>() {
					expCrit.GetSqlFilter(this.Database.Driver, this,"EXPIRATION"),
					bankCrit.GetSqlFilter(this.Database.Driver, this, "BANK_CODE")
					});
			}

			protected override string onGetSqlOrder()
			{				
				return "BANK_CODE, EXPIRATION";
			}
		}
	}
}
