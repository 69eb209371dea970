/*
 * Prints a balance listing for customers or vendors, either for the whole year or for one chosen
 * month. Prepare stores the Criteria and rebuilds the caption from the person type, the month or
 * year word, and the database year. onRun resets the running Totals, loads keys through the
 * criteria's SQL filter and order, prints each loaded record through printMainRec, and ends with
 * the grand totals. printMainRec works out the previous balance, the period's debit and credit and
 * the new balance, drops rows excluded by the two boolean criteria, and adds only printed rows to
 * the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Em
{
	class PersonsIsozygioReport : EmReportBase
	{
		Criteria criteria;
		bool isCustomers;
		/// <summary>
		/// When true, amounts come from monthly sums up to the selected month, and the date columns
		/// are left out.
		/// </summary>
		bool isPeriodic;
		/// <summary>
		/// Running sums of the printed rows; onRun resets them so a second run does not add onto
		/// the first.
		/// </summary>
		Totals totals = new Totals();

		public PersonsIsozygioReport(bool isCustomers, bool isPeriodic, EmDatabase database)
			: base(database)
		{
			this.isCustomers = isCustomers;
			this.isPeriodic = isPeriodic;

			Caption = isPeriodic ? "Ισοζύγιο Περιόδου" : "Ισοζύγιο Χρήσης";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, isCustomers, Caption, isPeriodic);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is PersonsIsozygioReport.Criteria))
			{
				throw new ArgumentException("Criteria is wrong type");
			}
			this.criteria = (Criteria)criteria;

			// Replaces the short caption set in the constructor. MonthIndex is read here only in
			// periodic mode, as a zero-based index into the genitive month names.
			Caption = "Ισοζύγιο ";
			Caption += isCustomers ? "Πελατών " : "Προμηθευτών ";
			Caption += isPeriodic ? QuarofenUi.MonthsGenitive[this.criteria.MonthIndex] + " " : "Χρήσης ";
			Caption += database.Year.ToString(true);

			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			paginator.AddString("Κωδικός", 10, HorizontalAlignment.Left);
			paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
			paginator.AddString("Τηλέφωνο 1", 15, HorizontalAlignment.Left);
			paginator.AddString("Προηγούμενο", 14, HorizontalAlignment.Right);
			paginator.AddString("Χρέωση", 14, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση", 14, HorizontalAlignment.Right);
			paginator.AddString("Νέο", 14, HorizontalAlignment.Right);
			// The date column exists only in the yearly version; printMainRec checks the same
			// condition so its rows line up with these titles.
			if (!isPeriodic)
			{
				paginator.AddString("H/M Χρ.", 8, HorizontalAlignment.Left);
			}
			paginator.LineFinished(null);

			paginator.AddString("Όνομα υπευθύνου", 20, HorizontalAlignment.Left);
			paginator.AddString("Επώνυμο υπευθύνου", 20, HorizontalAlignment.Left);
			paginator.AddString("Τηλέφωνο 2", 15, HorizontalAlignment.Left);
			paginator.AddString("Υπόλοιπο", 14, HorizontalAlignment.Right);
			paginator.AddString(isPeriodic ? "Περιόδου" : "Χρήσης", 14, HorizontalAlignment.Right);
			paginator.AddString(isPeriodic ? "Περιόδου" : "Χρήσης", 14, HorizontalAlignment.Right);
			paginator.AddString("Υπόλοιπο", 14, HorizontalAlignment.Right);
			if (!isPeriodic)
			{
				paginator.AddString("H/M Πισ.", 8, HorizontalAlignment.Left);
			}
			paginator.LineFinished(null);

			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// Resetting here keeps the totals of one run separate from the next.
			totals.Reset();

			Table personsTable = isCustomers ? (Table)database.Customers : (Table)database.Vendors;

			List<PrimaryKey> keyList = personsTable.LoadIdentities(
				criteria.GetSqlFilter(),
				criteria.GetSqlOrder());

			for (int itemIdx = 0; itemIdx < keyList.Count; ++itemIdx)
			{
				if (paginator.Canceled)
				{
					// Cancelling skips both the totals and ReportFinished.
					return;
				}

				paginator.NotifyProgress(itemIdx * 100 / keyList.Count);

				PersonRec rec = (PersonRec)personsTable.LoadRec(keyList[itemIdx]);
				if (rec != null)
				{
					printMainRec(paginator, rec);
				}
			}

			printTotals(paginator);

			paginator.ReportFinished();
		}

		void printMainRec(IReportPaginator paginator, PersonRec personRec)
		{
			decimal pi = 0;
			decimal xr = 0;
			decimal credit = 0;
			decimal debit = 0;

			// pi and xr start from the credit and debit sides of the opening balance, since the
			// previous balance is computed as xr - pi.
			pi = personRec.ApPistvsh;
			xr = personRec.ApXrevsh;

			if (isPeriodic)
			{
				// Ypoloipa holds monthly sums addressed by index. For customers, credit is read at
				// month + 12 and debit at month; for vendors it is the other way round. Example: a
				// customer with MonthIndex 2 adds indices 12 and 13 to pi and indices 0 and 1 to
				// xr, then reads credit at 14 and debit at 2.
				int idxCredit = isCustomers ? 12 : 0;
				int idxDebit = isCustomers ? 0 : 12;
				string ypoloipa = personRec.Ypoloipa;

				for (int monthIdx = 0; monthIdx < criteria.MonthIndex; ++monthIdx)
				{
					pi += QuarofenStr.GetMonthlySum(ypoloipa, monthIdx + idxCredit);
					xr += QuarofenStr.GetMonthlySum(ypoloipa, monthIdx + idxDebit);
				}

				credit = QuarofenStr.GetMonthlySum(ypoloipa, criteria.MonthIndex + idxCredit);
				debit = QuarofenStr.GetMonthlySum(ypoloipa, criteria.MonthIndex + idxDebit);
			}
			else
			{
				// Yearly mode takes the year-to-date credit and debit directly.
				credit = personRec.YtdPi;
				debit = personRec.YtdXr;
			}

			// Example: xr 500 and pi 200 give a previous balance of 300; debit 100 and credit 50
			// then give a new balance of 350.
			decimal prevBalance = xr - pi;
			decimal newBalance = prevBalance + debit - credit;
			// Rows with no movement in the period are dropped unless PersonsWithoutTxns is set.
			// Dropped rows never reach the totals.
			if (!criteria.PersonsWithoutTxns && credit == 0 && debit == 0)
			{
				return;
			}

			// Rows whose new balance is zero are dropped unless PersonsWithZeroBalance is set.
			if (!criteria.PersonsWithZeroBalance && newBalance == 0)
			{
				return;
			}

			// Customers show LastDate under the debit-date title and LastPay under the credit-date
			// title; vendors have the two swapped.
			DateTime lastDate = isCustomers ? personRec.LastDate : personRec.LastPay;
			DateTime lastPay = isCustomers ? personRec.LastPay : personRec.LastDate;

			paginator.AddString(personRec.PersonCode, 10, HorizontalAlignment.Left);
			paginator.AddString(personRec.Company, 30, HorizontalAlignment.Left);
			paginator.AddString(personRec.Phone1, 15, HorizontalAlignment.Left);
			// Empty cells hold the four amount columns open on the first line, so the date lands
			// under its title; the amounts themselves go on the second line.
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			if (!isPeriodic)
			{
				paginator.AddDate(lastDate, 8);
			}
			paginator.LineFinished(personRec);

			paginator.AddString(personRec.Contact1, 20, HorizontalAlignment.Left);
			paginator.AddString(personRec.Contact2, 20, HorizontalAlignment.Left);
			paginator.AddString(personRec.Phone2, 15, HorizontalAlignment.Left);
			paginator.AddDecimal(xr - pi, 14, 2);
			paginator.AddDecimal(debit, 14, 2);
			paginator.AddDecimal(credit, 14, 2);
			paginator.AddDecimal(newBalance, 14, 2);
			if (!isPeriodic)
			{
				paginator.AddDate(lastPay, 8);
			}
			paginator.LineFinished(personRec);

			// Only printed rows are totalled, so the totals follow the same filters as the
			// listing.
			totals.Update(prevBalance, credit, debit);
		}

		void printTotals(IReportPaginator paginator)
		{
			paginator.SeparatorLine(false);

			paginator.AddString("Γενικά σύνολα", 20, HorizontalAlignment.Left);
			// 20 + 20 + 15 spans the same 55 characters as the code, name and phone columns, so
			// each sum falls under its amount title.
			paginator.AddEmptyCell(20);
			paginator.AddEmptyCell(15);
			paginator.AddDecimal(totals.PreviousBalance, 14, 2);
			paginator.AddDecimal(totals.Debit, 14, 2);
			paginator.AddDecimal(totals.Credit, 14, 2);
			// The new total is derived from the sums, and it equals the sum of the printed new
			// balances.
			paginator.AddDecimal(totals.PreviousBalance + totals.Debit - totals.Credit, 14, 2);
			paginator.LineFinished(null);

			paginator.SeparatorLine(false);
		}

		public class Criteria : BaseCriteriaPersons
		{
			private bool isPeriodic;

			/// <summary>
			/// The last base argument picks one of four keys, by person type and by mode.
			/// </summary>
			public Criteria(EmDatabase database, bool isCustomers, string caption, bool isPeriodic)
				: base(database, isCustomers, caption, isCustomers ?
				   (isPeriodic ? "customersIsozygioPeriod" : "customersIsozygioYear") :
					(isPeriodic ? "vendorsIsozygioPeriod" : "vendorsIsozygioYear"))
			{
				this.isCustomers = isCustomers;
				this.isPeriodic = isPeriodic;

				if (isPeriodic)
				{
					criteria.Add(new GapCriterio());
					// By default the period is today's month; the option values are zero-based.
					criteria.Add(new SelectCriterio("Περίοδος", "MonthIndex", QuarofenUi.GetMonthsOptions(), (DateTime.Today.Month - 1).ToString()));
				}
				// Both switches default to true, so by default every person is listed.
				criteria.Add(new GapCriterio());
				criteria.Add(new BooleanCriterio(personsOnom + " χωρίς κίνηση", "PersonsWithoutTxns", true));
				criteria.Add(new BooleanCriterio(personsOnom + " με μηδενικό υπόλοιπο", "PersonsWithZeroBalance", true));
			}

			public bool PersonsWithoutTxns { get { return (Cv.ToBool(base["PersonsWithoutTxns"])); } }
			public bool PersonsWithZeroBalance { get { return (Cv.ToBool(base["PersonsWithZeroBalance"])); } }
			/// <summary>
			/// Zero-based month. The select control exists only in periodic mode, and Prepare and
			/// printMainRec read this value only then.
			/// </summary>
			public int MonthIndex { get { return (EvriRio.Cv.ToInteger(base["MonthIndex"])); } }
		}

		/// <summary>
		/// Accumulator that printTotals uses for the grand total line.
		/// </summary>
		class Totals
		{
			public decimal PreviousBalance = 0;
			public decimal Credit = 0;
			public decimal Debit = 0;

			public void Reset()
			{
				PreviousBalance = 0;
				Credit = 0;
				Debit = 0;
			}

			public void Update(decimal prevBalance, decimal credit, decimal debit)
			{
				PreviousBalance += prevBalance;
				Credit += credit;
				Debit += debit;
			}
		}
	}
}
