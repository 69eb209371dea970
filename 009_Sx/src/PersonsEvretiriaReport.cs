/*
 * Prints a directory of either customers or vendors, with two lines per person. The constructor's
 * flag picks the table and the caption. CreateCriteria builds the matching criteria object, and
 * Prepare stores it. onRun then loads the filtered, ordered record identities and prints each
 * record with printMainRec, under the two header lines from onHeaderNeeded. Prepare must run
 * before onRun, since onRun reads the stored criteria.
 */
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Sx
{
	class PersonsEvretiriaReport : SxReportBase
	{
		private Criteria criteria;
		private bool isCustomers;
		private Table personTable;
		private string codeFieldName;
		public PersonsEvretiriaReport(SxDatabase database, bool isCustomers)
			: base(database)
		{
			this.isCustomers = isCustomers;
			this.Caption = "Ευρετήρια " + (isCustomers ? "Πελατών" : "Προμηθευτών");
			this.personTable = isCustomers ? database.Customers : database.Vendors;
			this.codeFieldName = isCustomers ? "CUSTNO" : "VENDNO";
		}
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption, isCustomers);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			// Rejects any other criteria type, so the cast below cannot yield null.
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = criteria as Criteria;

			return true;
		}
		/// <summary>
		/// Each column width here matches the width printMainRec uses for the same field, so header
		/// and data stay aligned; change both together.
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);
			paginator.AddString("Κωδικός", 10);
			paginator.AddString("Επωνυμία", 35);
			paginator.AddString("Διεύθυνση", 30);
			paginator.AddString("Επάγγελμα", 30);
			paginator.AddString("Πόλη", 20);
			paginator.AddString("Τ.Κ.", 5);
			paginator.LineFinished();

			paginator.AddString("Όνομα υπευθύνου", 20);
			paginator.AddString("Επώνυμο", 20);
			paginator.AddString("Δ.Ο.Υ.", 12);
			paginator.AddString("Α.Φ.Μ.", 12);
			paginator.AddString("Τηλέφωνο 1", 15);
			paginator.AddString("Τηλέφωνο 2", 15);
			paginator.AddString("Fax",15);
			paginator.AddString("ΦΠΑ", 3);
			paginator.LineFinished();




			paginator.SeparatorLine(false);
		}



		protected override void onRun(IReportPaginator paginator)
		{

			var identities = personTable.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < identities.Count; i++)
			{
				// Cancelling stops the loop without calling ReportFinished.
				if (paginator.Canceled)
					return;
				// Progress is an integer percent: at i = 5 of 20 records it reports 25, and it
				// never reaches 100 inside the loop. An empty result skips the loop, so no
				// division by zero occurs.
				paginator.NotifyProgress(i * 100 / identities.Count);
				var rec = (SxPersonRec)personTable.LoadRec(identities[i]);
				// Identities whose record does not load give null and are skipped without printing
				// a line.
				if (rec != null)
					printMainRec(paginator, rec);
			}

			paginator.ReportFinished();
		}

		private void printMainRec(IReportPaginator paginator, SxPersonRec rec)
		{
			// The job column shows the description looked up for rec.Job, not the raw value.
			string job=database.Sxtabl.Jobs.GetDescription(rec.Job);

			paginator.AddString(rec.PersonCode, 10);
			paginator.AddString(rec.Company, 35);
			paginator.AddString(rec.Address1, 30);
			paginator.AddString(job, 30);
			paginator.AddString(rec.City, 20);
			paginator.AddString(rec.Zip, 5);
			paginator.LineFinished(rec);

            paginator.AddString(rec.Contact1, 20);
			paginator.AddString(rec.Contact2, 20);
			paginator.AddString(rec.Doy, 12);
			paginator.AddString(rec.Afm, 12);
			paginator.AddString(rec.Phone1,15);
			paginator.AddString(rec.Phone2, 15);
			paginator.AddString(rec.Fax, 15);
			paginator.AddString(rec.Tax, 3);
			paginator.LineFinished(rec);
		}





		public class Criteria : BaseCriteriaPersons
		{
			/// <summary>
			/// The flag is passed to the base class both as the kind and to choose a per-kind name.
			/// </summary>
			public Criteria(SxDatabase database, String caption,bool isCustomers)
				:
				base(database, isCustomers,caption, isCustomers ? "customersEvretiria" : "vendorsEvretiria")
			{
			}
		}
	}
}
