/*
 * Lists the warranty records that match the chosen ranges, one line per warranty, giving item,
 * description, serial number, customer, customer name, and start and end dates. Prepare stores the
 * criteria that onRun reads for the filter and sort order, so Prepare must be called first. Each
 * record is loaded by its key and printed with column widths that match the header.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
	class WarrantiesReport: EmReportBase
	{
		private Criteria criteria;

		public WarrantiesReport(EmDatabase database): base(database)
		{
			Caption = "Εγγυήσεις";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if ((criteria is Criteria) == false)
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria) criteria;
			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			standardPageHeader(paginator);

            paginator.AddString("Κωδικός", 18, HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
            paginator.AddString("Σειριακός", 18, HorizontalAlignment.Left);
            paginator.AddString("Πελάτης", 10, HorizontalAlignment.Left);
			paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
			paginator.AddString("Εναρξη", 10, HorizontalAlignment.Left);
            paginator.AddString("Λήξη", 10, HorizontalAlignment.Left);
			paginator.LineFinished(null);

			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// Keys are loaded first and each record is fetched inside the loop, so a key whose
			// record no longer loads is skipped.
			List<PrimaryKey> warrantyIdentityList = database.Warranties.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			
			for (int i = 0; i < warrantyIdentityList.Count; ++i)
			{
				// Cancelling returns before ReportFinished is called.
				if (paginator.Canceled)
					return;

				// Whole-number percent; e.g. record 3 of 12 gives 25.
				paginator.NotifyProgress(i * 100 / warrantyIdentityList.Count);
                WarrantyRec rec = (WarrantyRec)database.Warranties.LoadRec(warrantyIdentityList[i]);
				if (rec != null)
					printMainRec(paginator, rec);
			}

			paginator.ReportFinished();
		}

		/// <summary>
		/// The widths 18, 35, 18, 10, 30, 10 and 10 repeat those of the header captions, so each
		/// value sits under its caption.
		/// </summary>
		private void printMainRec(IReportPaginator paginator, WarrantyRec rec)
		{
            paginator.AddString(rec.Item, 18, HorizontalAlignment.Left);
			paginator.AddString(rec.Descrip, 35, HorizontalAlignment.Left);
			paginator.AddString(rec.SerialNum, 18, HorizontalAlignment.Left);
            paginator.AddString(rec.CustNo, 10, HorizontalAlignment.Left);
			paginator.AddString(rec.CustCompany, 30, HorizontalAlignment.Left);
			paginator.AddDate(rec.Start, 10);
			paginator.AddDate(rec.End, 10);

			paginator.LineFinished(rec);
		}

		public class Criteria: BaseCriteria
		{
            private LookupRangeCriterio codeCrit;
            private LookupRangeCriterio descrCrit;
            private LookupRangeCriterio serialCrit;
            private LookupRangeCriterio custCrit;
			private DateRangeCriterio startCrit;
			private DateRangeCriterio endCrit;

			/// <summary>
			/// The criteria set is built under the key passed to the base constructor. It holds the
			/// sort choice, then the item, description, serial and customer ranges, then the two
			/// date ranges, separated by gaps.
			/// </summary>
			public Criteria(EmDatabase database, string caption)
				: base(database, caption, "installations")
			{
                // Each order pairs a caption with a comma-separated column list used as the SQL
                // sort, and END appears in every one of the five.
                Orders.Add(new Order("Είδος & πελάτη", "ITEM, CUSTNO, END"));
                Orders.Add(new Order("Είδος & σειριακό αριθμό", "ITEM, SN, END"));
                Orders.Add(new Order("Είδος & ημ/νία λήξης", "ITEM, END, CUSTNO"));
                Orders.Add(new Order("Πελάτη & είδος", "CUSTNO, ITEM, END"));
                Orders.Add(new Order("Πελάτη & ημ/νία λήξης", "CUSTNO, END, ITEM"));

                codeCrit = new LookupRangeCriterio("Κωδικός", "Code", database.Items, "ITEM", 18, "DESCRIP", 30);
                descrCrit = new LookupRangeCriterio("Περιγραφή", "Descr", database.Items, "DESCRIP", 30);
                // The serial number range takes its lookup from the item serial numbers table but
                // filters on the warranty's own SN column.
                serialCrit = new LookupRangeCriterio("Σειριακός", "SN", database.ItemSerialNums, "SN", 18);
                custCrit = new LookupRangeCriterio("Πελάτης", "Cust", database.Customers, "CUSTNO", 10, "COMPANY", 30);
				startCrit = new DateRangeCriterio("Εναρξη", "Start", DateTime.MinValue, DateTime.MinValue);
				endCrit = new DateRangeCriterio("Λήξη", "End", DateTime.MinValue, DateTime.MinValue);

				criteria.Add(new OrderCriterio("Ταξινόμηση με", Orders));
				criteria.Add(new GapCriterio());

				criteria.Add(codeCrit);
                criteria.Add(descrCrit);
                criteria.Add(serialCrit);
                criteria.Add(custCrit);
				criteria.Add(new GapCriterio());
				criteria.Add(startCrit);
				criteria.Add(endCrit);
			}
			/// <summary>
			/// Each range builds a condition on its own column, and SqlSyntax.And joins these into
			/// one filter.
			/// </summary>
			protected override string onGetSqlFilter()
			{
				return SqlSyntax.And(new List<string>
				{
                    codeCrit.GetSqlFilter(base.Database.Driver, this, "ITEM"),
                    descrCrit.GetSqlFilter(base.Database.Driver, this, "DESCRIP"),
                    serialCrit.GetSqlFilter(base.Database.Driver, this, "SN"),
                    custCrit.GetSqlFilter(base.Database.Driver, this, "CUSTNO"),
					startCrit.GetSqlFilter(base.Database.Driver, this, "START"),
					endCrit.GetSqlFilter(base.Database.Driver, this, "END")
				});
			}

		}

	}
}
