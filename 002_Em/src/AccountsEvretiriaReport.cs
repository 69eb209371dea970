/*
 * Prints a listing of account master records. CreateCriteria builds the account criteria and
 * Prepare stores them. onRun loads the matching primary keys using the criteria's SQL filter and
 * order, then loads and prints each record in turn. Each account takes two lines, laid out under
 * the two-line page header from onHeaderNeeded, and is followed by a blank line.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

#pragma warning disable 1591

namespace Em
{
	internal class AccountsEvretiriaReport : EmReportBase
	{
		#region Criteria

		public class Criteria : BaseCriteriaAccounts
		{
			public Criteria(EmDatabase database, string caption, string presetsDomain)
			 : base(database, caption, presetsDomain)
			{}
		}

		#endregion
		#region Report

		private Criteria criteria;


		public AccountsEvretiriaReport(EmDatabase database)
		 : base(database)
		{
			this.Caption = "Ευρετήρια Λογαριασμών";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(this.database, this.Caption, "accountsEvretiria");
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			// Prepare must receive the object made by CreateCriteria, since any other BaseCriteria
			// type throws; onRun relies on this.criteria having been set here.
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;

			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			paginator.AddString("Κωδικός", 10);
			paginator.AddString("Επωνυμία", 35);
			paginator.AddString("Τράπεζα", 30);
			paginator.AddString("IBAN", 40);
			paginator.LineFinished();

			paginator.AddString("Ονομα υπευθύνου", 20);
			paginator.AddString("Επώνυμο", 20);
			paginator.AddString("Δ.Ο.Υ.", 15);
			paginator.AddString("Α.Φ.Μ.", 12);
			paginator.AddString("Τηλέφωνο 1", 15);
			paginator.AddString("Τηλέφωνο 2", 15);
			paginator.AddString("Fax", 15);
			paginator.LineFinished();

			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// Query database
			List<PrimaryKey> ids = this.database.Accounts.LoadIdentities(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());

			// Process results
			for (int irec = 0; irec < ids.Count; irec++)
			{
				if (paginator.Canceled)
					return;

				// Progress is an integer percent of records started, e.g. record 3 of 8 gives 37.
				// On an empty list the loop body never runs, so Count is never zero here.
				paginator.NotifyProgress((irec * 100) / ids.Count);
				AccountRec rec = (AccountRec)this.database.Accounts.LoadRec(ids[irec]);
				// A key whose record loads as null is skipped rather than printed.
				if (rec != null)
					printMainRec(paginator, rec);
			}
			paginator.ReportFinished();
		}

		private void printMainRec(IReportPaginator paginator, AccountRec rec)
		{
			string bankName = this.database.Artabl.Banks.GetDescription(rec.BankCode);

			// These cell widths (10/35/30/40, then 20/20/15/12/15/15/15) must match onHeaderNeeded
			// so that values sit under their captions.
			paginator.AddString(rec.AccountNo, 10);
			paginator.AddString(rec.Company, 35);
			paginator.AddString(bankName, 30);
			paginator.AddString(rec.IBAN, 40);
			paginator.LineFinished(rec);

			paginator.AddString(rec.Contact1, 20);
			paginator.AddString(rec.Contact2, 20);
			paginator.AddString(rec.Doy, 15);
			paginator.AddString(rec.Afm, 12);
			paginator.AddString(rec.Phone1, 15);
			paginator.AddString(rec.Phone2, 15);
			paginator.AddString(rec.Fax, 15);
			paginator.LineFinished(rec);

			// The extra empty line separates one account from the next.
			paginator.LineFinished();
		}

		#endregion
	}
}
