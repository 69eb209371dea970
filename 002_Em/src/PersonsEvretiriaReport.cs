/*
 * Prints an index of either customers or vendors, as two lines per record, with the choice made by
 * the constructor flag. The host gets a Criteria from CreateCriteria and passes it back to
 * Prepare, which stores it. onRun then loads the matching keys using the criteria's SQL filter and
 * order, loads each record and hands it to printMainRec. onHeaderNeeded draws column titles whose
 * widths must match the ones printMainRec uses. Prepare has to run before onRun, because onRun
 * reads the stored criteria.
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
	class PersonsEvretiriaReport : EmReportBase
	{
		/// <summary>
		/// Set by Prepare and read by onRun; it stays null until Prepare has run.
		/// </summary>
		Criteria criteria;
		/// <summary>
		/// Picks the Customers or Vendors table, and which subtype fields fill the price and
		/// salesman columns.
		/// </summary>
		bool isCustomers;

		public PersonsEvretiriaReport(bool isCustomers, EmDatabase database)
			: base(database)
		{
			this.isCustomers = isCustomers;

			Caption = "Ευρετήρια " + (isCustomers ? "Πελατών" : "Προμηθευτών");
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption, isCustomers);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			// A null argument also fails this test, so it throws as well.
			if (!(criteria is PersonsEvretiriaReport.Criteria))
			{
				throw new ArgumentException("Criteria is wrong type");
			}

			this.criteria = (Criteria)criteria;

			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			// These widths must match printMainRec column for column: 10, 35, 30, 30, 20 and 5 on
			// this row, and the twelve widths of the next row. Otherwise the titles drift away
			// from their values.
			paginator.AddString("Κωδικός", 10, HorizontalAlignment.Left);
			paginator.AddString("Επωνυμία", 35, HorizontalAlignment.Left);
			paginator.AddString("Διεύθυνση", 30, HorizontalAlignment.Left);
			paginator.AddString("Επάγγελμα", 30, HorizontalAlignment.Left);
			paginator.AddString("Πόλη", 20, HorizontalAlignment.Left);
			paginator.AddString("Τ.Κ.", 5, HorizontalAlignment.Left);
			paginator.LineFinished(null);

			paginator.AddString("Όνομα υπευθύνου", 20, HorizontalAlignment.Left);
			paginator.AddString("Επώνυμο", 20, HorizontalAlignment.Left);
			paginator.AddString("Δ.Ο.Υ.", 12, HorizontalAlignment.Left);
			paginator.AddString("Α.Φ.Μ.", 12, HorizontalAlignment.Left);
			paginator.AddString("Τηλέφωνο 1", 15, HorizontalAlignment.Left);
			paginator.AddString("Τηλέφωνο 2", 15, HorizontalAlignment.Left);
			paginator.AddString("Fax", 15, HorizontalAlignment.Left);
			paginator.AddString("ΖΤ", 2, HorizontalAlignment.Left);
			paginator.AddString("Περχ", 4, HorizontalAlignment.Left);
			paginator.AddString("Πωλτ", 4, HorizontalAlignment.Left);
			paginator.AddString("Δρομ", 4, HorizontalAlignment.Left);
			paginator.AddString("Φ.", 2, HorizontalAlignment.Left);
			paginator.LineFinished(null);
			
			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			Table personsTable = isCustomers ? (Table)database.Customers : (Table)database.Vendors;

			List<PrimaryKey> keyList = personsTable.LoadIdentities(
				criteria.GetSqlFilter(),
				criteria.GetSqlOrder());

			// An empty key list skips the loop, so the progress division never divides by a zero
			// count.
			for (int itemIdx=0; itemIdx<keyList.Count; ++itemIdx)
			{
				if (paginator.Canceled)
				{
					// Cancelling leaves at once, without calling ReportFinished.
					return;
				}

				// Progress stays below 100 inside the loop: with 50 keys, the last item reports
				// 49*100/50 = 98.
				paginator.NotifyProgress(itemIdx * 100 / keyList.Count);

				PrimaryKey itemKey = keyList[itemIdx];
				PersonRec rec = (PersonRec)personsTable.LoadRec(itemKey);
				// A null record is skipped and prints nothing.
				if (rec != null)
				{
					printMainRec(paginator, rec);
				}
			}

			paginator.ReportFinished();
		}

		void printMainRec(IReportPaginator paginator, PersonRec rec)
		{
			string jobName = database.Artabl.Jobs.GetDescription(rec.Job);
			
			// The casts rely on isCustomers matching the table onRun chose. Customers supply
			// PriceCode and SalesMan; vendors supply PrPlhr and Antiprosopos.
			string priceCategory = isCustomers ? ((CustomerRec)rec).PriceCode : ((VendorRec)rec).PrPlhr;
			string salesman = isCustomers ? ((CustomerRec)rec).SalesMan : ((VendorRec)rec).Antiprosopos;

			paginator.AddString(rec.PersonCode, 10, HorizontalAlignment.Left);
			paginator.AddString(rec.Company, 35, HorizontalAlignment.Left);
			paginator.AddString(rec.Address1, 30, HorizontalAlignment.Left);
			paginator.AddString(jobName, 30, HorizontalAlignment.Left);
			paginator.AddString(rec.City, 20, HorizontalAlignment.Left);
			paginator.AddString(rec.Zip, 5, HorizontalAlignment.Left);
			paginator.LineFinished(rec);

			paginator.AddString(rec.Contact1, 20, HorizontalAlignment.Left);
			paginator.AddString(rec.Contact2, 20, HorizontalAlignment.Left);
			paginator.AddString(rec.Doy, 12, HorizontalAlignment.Left);
			paginator.AddString(rec.Afm, 12, HorizontalAlignment.Left);
			paginator.AddString(rec.Phone1, 15, HorizontalAlignment.Left);
			paginator.AddString(rec.Phone2, 15, HorizontalAlignment.Left);
			paginator.AddString(rec.Fax, 15, HorizontalAlignment.Left);
			paginator.AddString(priceCategory, 2, HorizontalAlignment.Left);
			paginator.AddString(rec.Territory, 4, HorizontalAlignment.Left);
			paginator.AddString(salesman, 4, HorizontalAlignment.Left);
			paginator.AddString(rec.Dromologio, 4, HorizontalAlignment.Left);
			paginator.AddString(rec.Tax, 2, HorizontalAlignment.Left);
			paginator.LineFinished(rec);
			
			// An empty line separates each record's pair of lines from the next record.
			paginator.LineFinished(null);
		}
		
		/// <summary>
		/// Adds a correspondence checkbox to the shared person criteria, and passes the base a
		/// different final key for customers and for vendors.
		/// </summary>
		public class Criteria : BaseCriteriaPersons
		{
			public Criteria(EmDatabase database, string caption, bool isCustomers)
				:base(database, isCustomers, caption, isCustomers ? "customersEvretiria" : "vendorsEvretiria")
			{
				criteria.Add(new GapCriterio());
				criteria.Add(new BooleanCriterio("Μόνο αλληλογραφία", "CorrespondenceOnly", false));
			}

			public bool CorrespondenceOnly
			{
				get
				{
					return Cv.ToBool(this["CorrespondenceOnly"]);
				}
				set
				{
					this["CorrespondenceOnly"] = value;
				}
			}

			protected override string onGetSqlFilter()
			{
				List<string> sqlFilter = new List<string>();

				// The base filter comes first, and SqlSyntax.And joins it with the optional
				// correspondence clause.
				sqlFilter.Add(base.onGetSqlFilter());

				if (CorrespondenceOnly)
				{
					// Accepts both the Latin and the Greek letter N, in capital or small form, so
					// the stored flag matches however it was typed.
					sqlFilter.Add("(CORRESPONDENCE = 'N' OR CORRESPONDENCE = 'n' OR CORRESPONDENCE = 'Ν' OR CORRESPONDENCE = 'ν')");
				}

				return SqlSyntax.And(sqlFilter);
			}
		}

	}
}
