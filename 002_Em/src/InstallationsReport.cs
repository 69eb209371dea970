/*
 * Prints a list of installations, optionally with each installation's item lines under it. The
 * nested Criteria builds the sort orders and the range entries and combines them into one SQL
 * filter. CreateCriteria makes that object, and Prepare must receive it before the header or body
 * is printed, because both read the stored criteria field. onRun loads the matching keys in the
 * chosen order, then loads each record and prints it through printMainRec. ShowItems is read by
 * both the header and printMainRec, so the item header line and the item rows appear together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using EvriRio;
using EvriRio.Reports.Criteria;

namespace Em
{
	/// <summary>Η αναφορά εγκαταστάσεων</summary>
	class InstallationsReport :	EmReportBase
    {
		/// <summary>Το κριτήριο της αναφοράς</summary>
		public class Criteria : BaseCriteria
		{
			/// <summary>
			/// Kept as fields so that onGetSqlFilter can ask each criterio, including the two date
			/// ranges, for its condition on the matching column.
			/// </summary>
			LookupRangeCriterio	codeCrit;
			LookupRangeCriterio	descrCrit;
			LookupRangeCriterio custCrit;
			LookupRangeCriterio categCrit;
			LookupRangeCriterio techCrit;
			LookupRangeCriterio dromCrit;
			DateRangeCriterio termCrit;
			DateRangeCriterio expCrit;

			public Criteria(EmDatabase database, string caption)
				: base(database, caption, "installations")
			{
				// Orders
				Orders.Add(new Order("Κωδικό", "INSTNO"));
				// Every order after the first adds INSTNO as a second key, so rows with the same
				// description, customer, category and so on still come out in a fixed order by
				// code.
				Orders.Add(new Order("Περιγραφή", "DESCRIP, INSTNO"));
				Orders.Add(new Order("Πελάτη", "CUSTNO, INSTNO"));
				Orders.Add(new Order("Κατηγορία", "CATEGORY, INSTNO"));
				Orders.Add(new Order("Τεχνικό", "TECHNICIAN, INSTNO"));
				Orders.Add(new Order("Δρομολόγιο", "DROM, INSTNO"));
				Orders.Add(new Order("Ημερομηνία διακοπής", "TERMINATION, INSTNO"));
				Orders.Add(new Order("Ημερομηνία λήξης", "WARRANTY_END, INSTNO"));
				
				// Criteria
				codeCrit = new LookupRangeCriterio("Κωδικός", "Code", database.Installations, "INSTNO", 10, "DESCRIP", 20, null, false);
				descrCrit = new LookupRangeCriterio("Περιγραφή", "Descr", database.Installations, "DESCRIP", 20, null, 0, null, false);
				custCrit = new LookupRangeCriterio("Πελάτης", "Cust", database.Customers, "CUSTNO", 10, "COMPANY", 20, null, false);
				// Category, technician and route all look up the same Artabl table on PA_CODE;
				// only the SQL filter of each Artabl subset passed here tells them apart.
				categCrit = new LookupRangeCriterio("Κατηγορία", "Category", database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, database.Artabl.InstallationCategories.GetSqlFilter(), false);
				techCrit = new LookupRangeCriterio("Τεχνικός", "Technician", database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, database.Artabl.Technicians.GetSqlFilter(), false);
				dromCrit = new LookupRangeCriterio("Δρομολόγιο", "Drom", database.Artabl, "PA_CODE", 4, "PA_DESCR", 20, database.Artabl.Dromologia.GetSqlFilter(), false);
				termCrit = new DateRangeCriterio("Ημ/νία διακοπής", "Termination", DateTime.MinValue, DateTime.MinValue);
				expCrit = new DateRangeCriterio("Λήξη εγγύησης", "Expiration", DateTime.MinValue, DateTime.MinValue);

				criteria.Add(new OrderCriterio("Ταξινόμηση με", Orders));
				criteria.Add(new GapCriterio());
				criteria.Add(codeCrit);
				criteria.Add(descrCrit);
				criteria.Add(custCrit);
				criteria.Add(categCrit);
				criteria.Add(techCrit);
				criteria.Add(dromCrit);
				criteria.Add(termCrit);
				criteria.Add(expCrit);
				criteria.Add(new GapCriterio());
				// The variable name ShowItems must stay equal to the key read by the ShowItems
				// property below.
				criteria.Add(new BooleanCriterio("Εμφάνιση ειδών της κάθε εγκατάστασης", "ShowItems", false));
			}

			#region --- Criteria entries ---

			public bool ShowItems { get { return Cv.ToBool(base["ShowItems"]); } }
			#endregion --- Criteria entries ---

			protected override string onGetSqlFilter()
			{
				// Joins the eight range conditions with SqlSyntax.And. Each criterio gets the
				// database driver, this criteria object and the column it applies to.
				return SqlSyntax.And(new List<string> {
				    codeCrit.GetSqlFilter(Database.Driver, this, "INSTNO"),
				    descrCrit.GetSqlFilter(Database.Driver, this, "DESCRIP"),
				    custCrit.GetSqlFilter(Database.Driver, this, "CUSTNO"),
				    categCrit.GetSqlFilter(Database.Driver, this, "CATEGORY"),
				    techCrit.GetSqlFilter(Database.Driver, this, "TECHNICIAN"),
				    dromCrit.GetSqlFilter(Database.Driver, this, "DROM"),
				    termCrit.GetSqlFilter(Database.Driver, this, "TERMINATION"),
				    expCrit.GetSqlFilter(Database.Driver, this, "WARRANTY_END")
				}); 
			}
		}

		/// <summary>
		/// Assigned in Prepare and read by onHeaderNeeded, onRun and printMainRec, so it is null
		/// until Prepare has run.
		/// </summary>
		Criteria criteria;

		/// <summary>Το constructor. Ορίζει το όνομα της αναφοράς</summary>
		public InstallationsReport(EmDatabase database)
			: base(database)
		{
			Caption = "Εγκαταστάσεις";
		}

		/// <summary>Δημιουργεί την οθόνη κριτηρίων της αναφοράς</summary>
		/// <returns>Την οθόνη κριτηρίων</returns>
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}

		/// <summary>Ορίζει κριτήρια, είδος εκτύπωσης κ.λπ.</summary>
		/// <param name="criteria">Το κριτήριο της αναφοράς</param>
		/// <param name="output">Είδος εκτύπωσης</param>
		/// <param name="ownerForm">Parent form</param>
		/// <returns><b>true</b> Αν υπάρχουν δεδομένα για εκτύπωση</returns>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			// Only the nested Criteria is accepted, because the body needs its ShowItems value;
			// any other BaseCriteria throws.
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");

			this.criteria = (Criteria) criteria;

			// Returns true without checking whether any installation matches.
			return true;
		}

		/// <summary>Δημιουργεί την κεφαλίδα της αναφοράς</summary>
		/// <param name="paginator">Ο εκτυπωτής</param>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			// The widths 10, 30, 10, 30, 15, 15, 10 and 10 equal the cell widths in printMainRec;
			// change them together or the titles drift off their values.
			standardPageHeader(paginator);
			paginator.AddString("Κωδικός", 10, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 30, HorizontalAlignment.Left);
			paginator.AddString("Πελάτης", 10, HorizontalAlignment.Left);
			paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
			paginator.AddString("Κατηγορία", 15, HorizontalAlignment.Left);
			paginator.AddString("Τεχνικός", 15, HorizontalAlignment.Left);
			paginator.AddString("Διακοπή", 10, HorizontalAlignment.Left);
			paginator.AddString("Λήξη", 10, HorizontalAlignment.Left);
			paginator.LineFinished();

			if(criteria.ShowItems)
			{
				// The item header's widths of 18, 35, 15, 12, 10 and 10 match the item cells
				// printed in printMainRec.
				paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
				paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
				paginator.AddString("Ποσότητα", 15, HorizontalAlignment.Right);
				paginator.AddString("Τιμή", 12, HorizontalAlignment.Right);
				paginator.AddString("Έναρξη", 10, HorizontalAlignment.Left);
				paginator.AddString("Λήξη", 10, HorizontalAlignment.Left);
				paginator.LineFinished();
			}

			paginator.SeparatorLine(false);
		}

		/// <summary>Εκτελεί την αναφορά</summary>
		/// <param name="paginator">Ο εκτυπωτής</param>
		protected override void onRun(IReportPaginator paginator)
		{
			// Only the keys are loaded here, in the chosen order; each full record is loaded one
			// at a time inside the loop.
			List<PrimaryKey> res = database.Installations.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < res.Count; i++)
			{
				// Checked before each record, so a cancel returns without ReportFinished. Progress
				// is the share of keys started: with 250 keys, i = 125 gives 50. The loop never
				// runs for an empty list, so Count is never zero in the division.
				if (paginator.Canceled)
					return;

				// Print progress indicator
				paginator.NotifyProgress(i * 100 / res.Count);
				InstallationRec instRec = (InstallationRec)database.Installations.LoadRec(res[i]);
				// A key whose record cannot be loaded is skipped and prints nothing.
				if (instRec == null)
					continue;

				printMainRec(paginator, instRec);

			}
			paginator.ReportFinished();
		}

		/// <summary>
		/// Prints one installation row, passing the record to LineFinished. With ShowItems it then
		/// prints the installation's item lines between two separator lines.
		/// </summary>
		void printMainRec(IReportPaginator paginator, InstallationRec instRec)
		{
			paginator.AddString(instRec.InstallationNo, 10, HorizontalAlignment.Left);
			paginator.AddString(instRec.Description, 30, HorizontalAlignment.Left);
			paginator.AddString(instRec.CustNo, 10, HorizontalAlignment.Left);
			paginator.AddString(instRec.CustCompany, 30, HorizontalAlignment.Left);
			// A missing category or technician record prints an empty cell instead of reading a
			// description from null.
			paginator.AddString(instRec.RelatedCategory == null ? string.Empty : instRec.RelatedCategory.PaDescr, 15, HorizontalAlignment.Left);
			paginator.AddString(instRec.RelatedTechnician == null ? string.Empty : instRec.RelatedTechnician.PaDescr, 15, HorizontalAlignment.Left);
			paginator.AddDate(instRec.Termination, 10);
			paginator.AddDate(instRec.WarrantyEnd, 10);
			paginator.LineFinished(instRec);

			if (criteria.ShowItems)
			{
				paginator.SeparatorLine(false);
				// LoadLines runs before the Lines relation is read, so the loop sees this
				// installation's item lines.
				instRec.LoadLines();
				foreach (InstallationItemRec line in instRec.RelatedModelList("Lines"))
				{
					paginator.AddString(line.Item, 18, HorizontalAlignment.Left);
					paginator.AddString(line.Descrip, 35, HorizontalAlignment.Left);
					paginator.AddDecimal(line.Qty, 15, -1);
					paginator.AddDecimal(line.Price, 12, 2);
					paginator.AddDate(line.Start, 10);
					paginator.AddDate(line.End, 10);
					paginator.LineFinished(line.RelatedItem);
				}
				paginator.SeparatorLine(false);
				// The empty LineFinished after the closing separator leaves a blank line before
				// the next installation.
				paginator.LineFinished();
			}
		}
	}
}
