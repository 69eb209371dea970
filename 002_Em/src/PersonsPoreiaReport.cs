/*
 * Compares each customer's or vendor's monthly sums for this year against last year. printMainRec
 * reads indices 0 to 11 and 12 to 23 of the record's Istoriko as the two years. It prints twelve
 * month rows and a total for each person, and adds into twelve per-month totals and one grand
 * total shared across persons. onRun creates these totals fresh on each run. After all persons, it
 * prints the per-month totals and then the grand total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio;
using EvriRio.Reports.Criteria;
using System.Windows.Forms;

namespace Em
{
	internal class PersonsPoreiaReport : EmReportBase
	{
		#region Inner types
		/// <summary>
		/// Adds one yes/no option that keeps persons whose sums are zero for both years.
		/// </summary>
		public class Criteria : BaseCriteriaPersons
		{
			public Criteria (EmDatabase database, Boolean isCustomers, String caption) : base (database, isCustomers, caption, (isCustomers ? "customers" : "vendors") + "Poreia")
			{
				criteria.Add (new GapCriterio ());
				criteria.Add (new BooleanCriterio (personsOnom + " χωρίς κίνηση", "PersonsWithoutTxns", false));
			}

			public Boolean PersonsWithoutTxns
			{
				get { return Cv.ToBool (this ["PersonsWithoutTxns"]); }
			}
		}

		private class Totals
		{
			public Decimal ThisYear;
			public Decimal LastYear;

			public Decimal Difference
			{
				get { return this.ThisYear - this.LastYear; }
			}
			
			public Decimal DifferencePercent
			{
				// Returns 0 when last year is 0, instead of dividing by zero. For example, 150
				// this year against 100 last year gives a difference of 50 and 50 percent.
				get { return (this.LastYear == 0 ? 0 : this.Difference / this.LastYear) * 100; }
			}

			public void Reset()
			{
				this.ThisYear = 0;
				this.LastYear = 0;
			}

			public void Update (Decimal thisYear, Decimal lastYear)
			{
				this.ThisYear += thisYear;
				this.LastYear += lastYear;
			}

			public void Print (IReportPaginator paginator, String caption)
			{
				paginator.AddString (caption, 15, HorizontalAlignment.Left);
				paginator.AddDecimal (this.ThisYear, 14, 2);
				paginator.AddDecimal (this.LastYear, 14, 2);
				paginator.AddDecimal (this.Difference, 14, 2);
				paginator.AddDecimal (this.DifferencePercent, 14, 2);
				paginator.LineFinished ();
			}
		}
		#endregion

		#region Data members
		private Boolean isCustomers;
		private Table personsTable;
		private	Totals grandTotals;
		private	Totals[] monthTotals;
		private	Criteria criteria;
		#endregion

		public PersonsPoreiaReport (Boolean isCustomers, EmDatabase database) : base (database)
		{
			this.isCustomers = isCustomers;
			this.Caption = "Πορεία " + (isCustomers ? "Πωλήσεων" : "Αγορών");
			this.personsTable = isCustomers ? database.Customers : (Table)database.Vendors;
		}

		public override BaseCriteria CreateCriteria ()
		{
			return new Criteria (database, this.isCustomers, this.Caption);
		}

		public override Boolean Prepare (BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
			{
				throw new ArgumentException ("Criteria is wrong type");
			}

			this.criteria = (Criteria)criteria;
			return true;
		}

		protected override void onHeaderNeeded (IReportPaginator paginator)
		{
			base.standardPageHeader (paginator);
			paginator.AddString ("Περίοδος", 15, HorizontalAlignment.Left);
			paginator.AddString ("Φετ. τζίρος", 14, HorizontalAlignment.Right);
			paginator.AddString ("Περσ. τζίρος", 14, HorizontalAlignment.Right);
			paginator.AddString ("Διαφορά", 14, HorizontalAlignment.Right);
			paginator.AddString ("Ποσοστό", 14, HorizontalAlignment.Right);
			paginator.LineFinished();
			paginator.SeparatorLine (false);
		}

		protected override void onRun (IReportPaginator paginator)
		{
			// Created here rather than in the constructor, so each run starts from zero.
			this.grandTotals = new Totals ();
			this.monthTotals = new Totals [12];

			for (Int32 i = 0; i < 12; i++)
			{
				this.monthTotals [i] = new Totals ();
			}

			List<PrimaryKey> keys = this.personsTable.LoadIdentities (this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());

			for (Int32 i = 0; i < keys.Count; i++)
			{
				if (paginator.Canceled)
				{
					return;
				}

				paginator.NotifyProgress (i * 100 / keys.Count);
				PersonRec personRec = (PersonRec)this.personsTable.LoadRec (keys [i]);

				if (personRec != null)
				{
					this.printMainRec (paginator, personRec);
				}
			}

			// Runs after the person loop finishes. A cancel returns earlier, so no totals are
			// printed and ReportFinished is not called.
			for (Int32 i = 0; i < 12; i++)
			{
				this.monthTotals [i].Print (paginator, "Συνολα " + QuarofenUi.MonthAbbreviations [i]);
			}

			paginator.SeparatorLine (false);
			this.grandTotals.Print (paginator, "Γενικά σύνολα");
			paginator.ReportFinished();
		}

		private void printMainRec (IReportPaginator paginator, PersonRec rec)
		{
			Totals totals = new Totals();
			// The first pass only decides whether to skip the person; the totals are reset below
			// and rebuilt while the rows are printed.
			for (Int32 month = 0; month < 12; month++)
			{
				totals.Update (rec.Istoriko.GetMonthlySum (month), rec.Istoriko.GetMonthlySum (month + 12));
			}

			// Unless the option is set, a person is skipped when both yearly sums are zero, even
			// if the individual months cancel each other out.
			if (!this.criteria.PersonsWithoutTxns && totals.ThisYear == 0 && totals.LastYear == 0)
			{
				return;
			}

			paginator.AddString (rec.PersonCode + " " + rec.Company, 100, HorizontalAlignment.Left);
			paginator.LineFinished (rec);
			paginator.SeparatorLine (false);
			totals.Reset();

			for (Int32 month = 0; month < 12; month++)
			{
				Decimal thisYear = rec.Istoriko.GetMonthlySum (month);
				Decimal lastYear = rec.Istoriko.GetMonthlySum (month + 12);
				Decimal diff = thisYear - lastYear;
				// Same rule as DifferencePercent: a zero last-year month gives 0 percent.
				Decimal diffPercent = lastYear == 0 ? 0 : diff / lastYear;

				paginator.AddString (QuarofenUi.Months [month], 15, HorizontalAlignment.Left);
				paginator.AddDecimal (thisYear, 14, 2);
				paginator.AddDecimal (lastYear, 14, 2);
				paginator.AddDecimal (diff, 14, 2);
				paginator.AddDecimal (diffPercent * 100, 14, 2);
				paginator.LineFinished();

				totals.Update (thisYear, lastYear);
				// Adds the same month into the report-wide month totals, which onRun prints after
				// all persons.
				this.monthTotals [month].Update (thisYear, lastYear);
			}

			totals.Print (paginator, "Σύνολο");
			paginator.SeparatorLine (false);
			// Each person's yearly sums are added once into the grand total, after that person's
			// rows are printed.
			this.grandTotals.Update (totals.ThisYear, totals.LastYear);
		}
	}
}
