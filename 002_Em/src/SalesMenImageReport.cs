/*
 * Prints a monthly commission sheet for each salesperson record chosen by code and name range and
 * sorted by code or name. For each person it reads twelve monthly turnover values, computes sales
 * commission from the person's percentage, adds the matching monthly item commission from a second
 * table and prints each month plus column totals. Prepare only stores the criteria that onRun uses
 * to load keys and records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using Em.Artabl.Records;

namespace Em
{
	class SalesMenImageReport : EmReportBase
	{
		public class Criteria : BaseCriteria
		{
			LookupRangeCriterio codeCrit;
			LookupRangeCriterio descrCrit;

			public Criteria(EmDatabase database, string caption) : base(database, caption, "salesMenImage")
			{
				Orders.Add(new Order("Κωδικό", "PA_CODE"));
				Orders.Add(new Order("Όνομα", "PA_DESCR, PA_CODE"));

				codeCrit = new LookupRangeCriterio("Κωδικός", "Code", database.Artabl,
					"PA_CODE", 4, "PA_DESCR", 20, database.Artabl.Salesmen.GetSqlFilter(), true);
				descrCrit = new LookupRangeCriterio("Όνομα", "Name", database.Artabl,
					"PA_DESCR", 20, null, 0, database.Artabl.Salesmen.GetSqlFilter(), true);

				criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
				criteria.Add(new GapCriterio());
				criteria.Add(codeCrit);
				criteria.Add(descrCrit);
			}

			protected override string onGetSqlOrder()
			{
				if (SelectedOrder != null)
				{
					return SelectedOrder.OrderBy;
				}

				return string.Empty;
			}
			protected override string onGetSqlFilter()
			{
				// The salesmen filter is ANDed with both ranges, so records outside the salesmen
				// group never print even with empty ranges.
				return SqlSyntax.And(new List<string>() {
					((EmDatabase)Database).Artabl.Salesmen.GetSqlFilter(),
					codeCrit.GetSqlFilter(Database.Driver, this, "PA_CODE"),
					descrCrit.GetSqlFilter(Database.Driver, this, "PA_DESCR")});
			}
		}

		Criteria criteria;

		public SalesMenImageReport(EmDatabase database) : base(database)
		{
			Caption = "Εικόνα Πωλητών";
		}
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, System.Windows.Forms.Form ownerForm)
		{
			if (!(criteria is Criteria))
			{
				throw new ArgumentException("Criteria is wrong type");
			}

			this.criteria = (Criteria)criteria;

			return true;
		}
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			standardPageHeader(paginator);

			paginator.AddString("Περίοδος", 15, System.Windows.Forms.HorizontalAlignment.Left);
			paginator.AddString("Τζίρος", 14, System.Windows.Forms.HorizontalAlignment.Right);
			paginator.AddString("Προμ. Πωλήσεων", 14, System.Windows.Forms.HorizontalAlignment.Right);
			paginator.AddString("Προμ. Ειδών", 14, System.Windows.Forms.HorizontalAlignment.Right);
			paginator.AddString("Σύνολο", 14, System.Windows.Forms.HorizontalAlignment.Right);

			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}
		protected override void onRun(IReportPaginator paginator)
		{
			List<PrimaryKey> pks = database.Artabl.LoadIdentities(
				criteria.GetSqlFilter(), criteria.GetSqlOrder());

			for (int i = 0; i < pks.Count; i++)
			{
				if (paginator.Canceled)
				{
					return;
				}

				// Integer percentage of records done; with 4 records the second pass (i = 1)
				// reports 25.
				paginator.NotifyProgress(i * 100 / pks.Count);

				SalesManArtablRec rec = (SalesManArtablRec)database.Artabl.LoadRec(pks[i]);

				if (rec != null)
				{
					printMainRec(paginator, rec);
				}
			}

			paginator.ReportFinished();
		}

		void printMainRec(IReportPaginator paginator, SalesManArtablRec rec)
		{
			// Item commissions are looked up by the salesperson's code; if none is found a record
			// from Create() is used so the month loop still has a record to read.
			SalesManAltTotalsArtablRec altTotal = (SalesManAltTotalsArtablRec)database.Artabl.SalesmenAltTotals.LoadRec(rec.PaCode);

			if (altTotal == null)
			{
				altTotal = (SalesManAltTotalsArtablRec)database.Artabl.SalesmenAltTotals.Create();
			}

			decimal[] tziros = new decimal[12];
			decimal[] promEidon = new decimal[12];

			for (int i = 0; i < 12; i++)
			{
				// Month i is read from parameter number i + 3, so January is parameter 3 and
				// December is parameter 14, in both records.
				tziros[i] = Cv.ToDecimal(rec.PaParGet(i + 3));
				promEidon[i] = Cv.ToDecimal(altTotal.PaParGet(i + 3));
			}

			paginator.AddString("Πωλητής: " + rec.PaCode + " " + rec.PaDescr + " (" + Cv.ToString(rec.CommissionPercentage, 2) + "%)",
				100, System.Windows.Forms.HorizontalAlignment.Left);
			paginator.LineFinished(rec);
			paginator.SeparatorLine(false);

			decimal tziroTotal = 0, promositikaTotal = 0, promEidonTotal = 0, total = 0;

			for (int i = 0; i < 12; i++)
			{
				decimal currentTziros = tziros[i];
				// Percentage is divided by 100 first; turnover 1000.00 at 5% gives 50.00.
				decimal currentPromositikaAmt = currentTziros * (rec.CommissionPercentage / 100);
				decimal currentPromEidon = promEidon[i];
				// A month's total is sales commission plus item commission; turnover is shown but
				// not added in.
				decimal currentTotal = currentPromositikaAmt + currentPromEidon;

				// Month names are taken by the same index i, so their order must match the
				// parameter order 3 to 14.
				paginator.AddString(EvriRio.QuarofenUi.Months[i], 15, System.Windows.Forms.HorizontalAlignment.Left);
				paginator.AddDecimal(currentTziros, 14, 2);
				paginator.AddDecimal(currentPromositikaAmt, 14, 2);
				paginator.AddDecimal(currentPromEidon, 14, 2);
				paginator.AddDecimal(currentTotal, 14, 2);
				paginator.LineFinished(null);

				tziroTotal += currentTziros;
				promositikaTotal += currentPromositikaAmt;
				promEidonTotal += currentPromEidon;
				total += currentTotal;
			}

			// Each total is the sum of the twelve printed monthly values in its column.
			paginator.AddString("Σύνολα", 15, System.Windows.Forms.HorizontalAlignment.Left);
			paginator.AddDecimal(tziroTotal, 14, 2);
			paginator.AddDecimal(promositikaTotal, 14, 2);
			paginator.AddDecimal(promEidonTotal, 14, 2);
			paginator.AddDecimal(total, 14, 2);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
			paginator.LineFinished(null);
		}
	}
}
