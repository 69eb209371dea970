/*
 * Lists financial instruments (axiografa) selected by expiry, type, status, bank, customer, vendor
 * and pending flag, one line each, with their transaction lines optionally printed beneath, then
 * prints totals per status, customer and vendor as chosen, followed by grand totals. Prepare must
 * run before onRun: it stores the criteria and builds the list of payable type codes. printMainRec
 * and updateTotals both use that list to negate the amounts of payable instruments. Each GroupBase
 * keeps one running Totals per distinct value of its field, and printTotals prints them after the
 * last record.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Em
{
	class AxiogrListReport : EmReportBase
	{
		#region Inner classes

		/// <summary>
		/// Holds the report's user-selectable criteria and turns them into the SQL filter and the
		/// sort orders used to load instrument identities.
		/// </summary>
		public class Criteria : EvriRio.Reports.Criteria.BaseCriteria
		{
			/// <summary>
			/// The range criteria are kept as fields because onGetSqlFilter maps each one to its
			/// table column.
			/// </summary>
			protected EvriRio.Reports.Criteria.DateRangeCriterio expCrit;
			protected EvriRio.Reports.Criteria.LookupRangeCriterio typeCrit;
			protected EvriRio.Reports.Criteria.LookupRangeCriterio statusCrit;
			protected EvriRio.Reports.Criteria.LookupRangeCriterio bankCrit;
			protected EvriRio.Reports.Criteria.LookupRangeCriterio custCrit;
			protected EvriRio.Reports.Criteria.LookupRangeCriterio vendCrit;

			public Criteria(EmDatabase database)
				: base(database, "Αξιόγραφα", "axiografaList")
			{
				init();
			}

			private void init()
			{
				// Each order pairs a caption with an ORDER BY column list; all but the customer
				// and vendor orders end in EXPIRATION, TYPE_CODE, so rows that share the first key
				// come out by expiry and then by type.
				Orders.Add(new EvriRio.Reports.Criteria.Order("Ημ/νία λήξης", "EXPIRATION, TYPE_CODE"));
				Orders.Add(new EvriRio.Reports.Criteria.Order("Κατάσταση", "STATUS, EXPIRATION, TYPE_CODE"));
				Orders.Add(new EvriRio.Reports.Criteria.Order("Τράπεζα", "BANK_CODE, EXPIRATION, TYPE_CODE"));
				Orders.Add(new EvriRio.Reports.Criteria.Order("Πελάτη", "CUSTNO, EXPIRATION"));
				Orders.Add(new EvriRio.Reports.Criteria.Order("Προμηθευτή", "VENDNO, EXPIRATION"));

				EmDatabase emdb = (EmDatabase)Database;
				expCrit = new EvriRio.Reports.Criteria.DateRangeCriterio("Ημ/νία λήξης", "ExpirationDate", DateTime.MinValue, DateTime.MinValue);
				// Type, status and bank all look up the same Artabl table, each narrowed to its
				// own subset of codes by that subset's filter; codes are 4 wide and descriptions
				// 20.
				typeCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio("Τύπος", "Type", emdb.Artabl, "PA_CODE", 4, "PA_DESCR", 20, emdb.Artabl.AxiogrTypes.GetSqlFilter(), false);
				statusCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio("Κατάσταση", "Status", emdb.Artabl, "PA_CODE", 4, "PA_DESCR", 20, emdb.Artabl.AxiogrStatuses.GetSqlFilter(), false);
				bankCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio("Τράπεζα", "Bank", emdb.Artabl, "PA_CODE", 4, "PA_DESCR", 20, emdb.Artabl.Banks.GetSqlFilter(), false);
				// Customers and vendors are looked up in their own tables with 10-wide codes and
				// no extra filter.
				custCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio("Πελάτης", "Customer", emdb.Customers, "CUSTNO", 10, "COMPANY", 20, null, false);
				vendCrit = new EvriRio.Reports.Criteria.LookupRangeCriterio("Προμηθευτής", "Vendor", emdb.Vendors, "VENDNO", 10, "COMPANY", 20, null, false);

				// The order of the Add calls is the order in which the criteria are laid out, with
				// GapCriterio entries separating the groups.
				Criteria.Add(new EvriRio.Reports.Criteria.OrderCriterio("Ταξινόμηση με", Orders));
				Criteria.Add(new EvriRio.Reports.Criteria.GapCriterio());
				Criteria.Add(expCrit);
				Criteria.Add(new EvriRio.Reports.Criteria.GapCriterio());
				Criteria.Add(typeCrit);
				Criteria.Add(statusCrit);
				Criteria.Add(bankCrit);
				Criteria.Add(custCrit);
				Criteria.Add(vendCrit);
				Criteria.Add(new EvriRio.Reports.Criteria.GapCriterio());
				// The key strings given here ("PendingAxiogrOnly", "ShowTxns", the Totals keys)
				// must match those read by the properties below.
				Criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Μόνο τα εκκρεμή", "PendingAxiogrOnly", true));
				Criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Εμφάνιση κινήσεων", "ShowTxns", false));
				Criteria.Add(new EvriRio.Reports.Criteria.GapCriterio());
				Criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Σύνολα ανά κατάσταση", "TotalsPerStatus", true));
				Criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Σύνολα ανά πελάτη", "TotalsPerCustomer", false));
				Criteria.Add(new EvriRio.Reports.Criteria.BooleanCriterio("Σύνολα ανά προμηθευτή", "TotalsPerVendor", false));
			}

			#region Properties

			/// <summary>
			/// PendingAxiogrOnly and ShowTxns go through boolField/setField, while the Totals
			/// properties use the indexer and Cv.ToBool; both read the same named values.
			/// </summary>
			public bool PendingAxiogrOnly { get { return boolField("PendingAxiogrOnly"); } set { setField("PendingAxiogrOnly", value); } }
			public bool ShowTxns { get { return boolField("ShowTxns"); } set { setField("ShowTxns", value); } }
			public bool TotalsPerStatus { get { return EvriRio.Cv.ToBool(this["TotalsPerStatus"]); } set { this["TotalsPerStatus"] = value; } }
			public bool TotalsPerCustomer { get { return EvriRio.Cv.ToBool(this["TotalsPerCustomer"]); } set { this["TotalsPerCustomer"] = value; } }
			public bool TotalsPerVendor { get { return EvriRio.Cv.ToBool(this["TotalsPerVendor"]); } set { this["TotalsPerVendor"] = value; } }

			#endregion

			#region EvriRio.Reports.Criteria.BaseCriteria implementation

			/// <summary>
			/// Builds one condition per range criterio against its column (EXPIRATION, TYPE_CODE,
			/// STATUS, BANK_CODE, CUSTNO, VENDNO), adds PENDING = 1 only when pending-only is set,
			/// and joins them with SqlSyntax.And.
			/// </summary>
			protected override string onGetSqlFilter()
			{
				List<string> filters = new List<string>();
				filters.Add(expCrit.GetSqlFilter(Database.Driver, this, "EXPIRATION"));
				filters.Add(typeCrit.GetSqlFilter(Database.Driver, this, "TYPE_CODE"));
				filters.Add(statusCrit.GetSqlFilter(Database.Driver, this, "STATUS"));
				filters.Add(bankCrit.GetSqlFilter(Database.Driver, this, "BANK_CODE"));
				filters.Add(custCrit.GetSqlFilter(Database.Driver, this, "CUSTNO"));
				filters.Add(vendCrit.GetSqlFilter(Database.Driver, this, "VENDNO"));
				if (PendingAxiogrOnly) filters.Add("PENDING = 1");
				return EvriRio.SqlSyntax.And(filters);
			}

			#endregion
		}

		#region Totals computing classes

		/// <summary>
		/// Groups by the STATUS column; the caption shows the status code followed by its
		/// description from the statuses table.
		/// </summary>
		class StatusGroup : GroupBase
		{
			public StatusGroup(EmDatabase database)
				: base(database, "STATUS")
			{
			}

			protected override string getTotalsCaption(object groupValue)
			{
				return "Σύνολα κατάστασης " + EvriRio.Cv.ToString(groupValue) + " " + database.Artabl.AxiogrStatuses.GetDescription(EvriRio.Cv.ToString(groupValue));
			}
		}

		/// <summary>
		/// Groups by CUSTNO; the caption gets the company name only when the customer record loads,
		/// otherwise just the number.
		/// </summary>
		class CustomerGroup : GroupBase
		{
			public CustomerGroup(EmDatabase database)
				: base(database, "CUSTNO")
			{
			}

			protected override string getTotalsCaption(object groupValue)
			{
				string ret = "Σύνολα πελάτη " + EvriRio.Cv.ToString(groupValue);
				Em.CustomerRec rec = database.Customers.LoadRec(EvriRio.Cv.ToString(groupValue));
				if (rec != null) ret += " " + rec.Company;
				return ret;
			}
		}

		/// <summary>
		/// Groups by VENDNO, with the same fallback to the bare number when no vendor record is
		/// found.
		/// </summary>
		class VendorGroup : GroupBase
		{
			public VendorGroup(EmDatabase database)
				: base(database, "VENDNO")
			{
			}

			protected override string getTotalsCaption(object groupValue)
			{
				string ret = "Σύνολα προμηθευτή " + EvriRio.Cv.ToString(groupValue);
				Em.VendorRec rec = database.Vendors.LoadRec(EvriRio.Cv.ToString(groupValue));
				if (rec != null) ret += " " + rec.Company;
				return ret;
			}
		}

		/// <summary>
		/// Passing a null field name makes GroupBase put every record into one bucket, giving a
		/// single grand total.
		/// </summary>
		class GrandTotalsGroup : GroupBase
		{
			public GrandTotalsGroup(EmDatabase database)
				: base(database, null)
			{
			}

			protected override string getTotalsCaption(object groupValue)
			{
				return "Γενικά Σύνολα";
			}
		}

		#region Helper classes

		/// <summary>
		/// Keeps one Totals per distinct value of the group field, in the order records arrive, and
		/// prints them sorted by value.
		/// </summary>
		class GroupBase
		{
			protected EmDatabase database;
			protected string groupFieldName;
			protected Dictionary<object, Totals> groupTotals;

			public GroupBase(EmDatabase database, string groupFieldName)
			{
				this.database = database;
				this.groupFieldName = groupFieldName;
				this.groupTotals = new Dictionary<object, Totals>();
			}

			public void UpdateTotals(Em.AxiogrRec record, int sign)
			{
				// With no group field the constant key "GrandTotals" is used, so all records share
				// one entry; otherwise the record's own column value is the key.
				object groupValue = groupFieldName == null ? "GrandTotals" : record[groupFieldName];
				// A bucket is created the first time its value is seen, so only values that
				// actually occur are printed.
				if (!groupTotals.ContainsKey(groupValue)) groupTotals[groupValue] = new Totals();
				groupTotals[groupValue].Update(record, sign);
			}

			public void PrintTotals(EvriRio.IReportPaginator paginator)
			{
				foreach (object groupValue in getSortedGroupValues())
				{
					string totalsCaption = getTotalsCaption(groupValue);
					groupTotals[groupValue].Print(paginator, totalsCaption);
				}
			}

			protected virtual string getTotalsCaption(object groupValue)
			{
				return string.Empty;
			}

			/// <summary>
			/// List.Sort uses the default comparer, so all group values of one group must be of a
			/// single mutually comparable type.
			/// </summary>
			protected virtual List<object> getSortedGroupValues()
			{
				List<object> ret = new List<object>(groupTotals.Keys);
				ret.Sort();
				return ret;
			}
		}

		/// <summary>
		/// Running signed sum of instrument amounts for one group value.
		/// </summary>
		class Totals
		{
			decimal total;

			public Totals()
			{
			}

			public void Reset()
			{
				total = 0;
			}

			public void Update(Em.AxiogrRec rec, int sign)
			{
				// sign is -1 for payable types, so a payable of 100 and a receivable of 250 in the
				// same group give 150.
				total += rec.Amount * sign;
			}

			public bool IsZero()
			{
				return total == 0M;
			}

			public void Print(EvriRio.IReportPaginator paginator, string totalsCaption)
			{
				// The caption spans 20+20+8+20+20+20 = 108 characters, the combined width of the
				// six text columns; the five zero-width cells after it keep the cell count equal
				// to the header's seven columns, so the amount lines up under Ποσό.
				paginator.AddString(totalsCaption, 20 + 20 + 8 + 20 + 20 + 20, HorizontalAlignment.Left);
				paginator.AddEmptyCell(0);
				paginator.AddEmptyCell(0);
				paginator.AddEmptyCell(0);
				paginator.AddEmptyCell(0);
				paginator.AddEmptyCell(0);
				paginator.AddDecimal(total, 15, 2);
				paginator.LineFinished();
			}
		}
		#endregion

		#endregion

		#endregion

		#region Reporting

		AxiogrListReport.Criteria criteria;
		AxiogrListReport.StatusGroup statusGroup;
		AxiogrListReport.CustomerGroup customerGroup;
		AxiogrListReport.VendorGroup vendorGroup;
		AxiogrListReport.GrandTotalsGroup grandTotalsGroup;

		/// <summary>
		/// Type codes whose type is marked payable; filled in Prepare and checked for every record.
		/// </summary>
		List<string> payables = new List<string>();

		public AxiogrListReport(EmDatabase database) : base(database)
		{
			Caption = "Αξιόγραφα";
		}

		public override EvriRio.Reports.Criteria.BaseCriteria CreateCriteria()
		{
			return new AxiogrListReport.Criteria(database);
		}

		public override bool Prepare(EvriRio.Reports.Criteria.BaseCriteria criteria, EvriRio.ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is AxiogrListReport.Criteria)) throw new ArgumentException("Criteria is wrong type");
			this.criteria = (AxiogrListReport.Criteria)criteria;

			// Loaded once per run so the per-record sign check is a list lookup and needs no
			// database access.
			var axiogrTypes = database.Artabl.AxiogrTypes.LoadRecords();
			payables = new List<string>();
			foreach (Artabl.Records.AxiogrTypeArtablRec type in axiogrTypes)
			{
				if (type.IsPayable) payables.Add(type.PaCode);
			}

			return true;
		}

		protected override void onHeaderNeeded(EvriRio.IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			paginator.AddString("Τράπεζα", 20, HorizontalAlignment.Left);
			paginator.AddString("Αριθμός", 20, HorizontalAlignment.Left);
			paginator.AddString("Λήξη", 8, HorizontalAlignment.Left);
			paginator.AddString("Πελάτης", 20, HorizontalAlignment.Left);
			paginator.AddString("Προμηθευτής", 20, HorizontalAlignment.Left);
			paginator.AddString("Κατάσταση", 20, HorizontalAlignment.Left);
			paginator.AddString("Ποσό", 15, HorizontalAlignment.Right);
			paginator.LineFinished();

			// The second header line matches the transaction lines printed under each instrument
			// when ShowTxns is on.
			if (criteria.ShowTxns)
			{
				paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
				paginator.AddString("Παραστατικό", 30, HorizontalAlignment.Left);
				paginator.AddString("Λογαριασμός", 30, HorizontalAlignment.Left);
				paginator.AddString("Αιτιολογία", 30, HorizontalAlignment.Left);
				paginator.LineFinished();
			}

			paginator.SeparatorLine();
		}

		protected override void onRun(EvriRio.IReportPaginator paginator)
		{
			// Group objects must exist before updateTotals is called; only those whose totals flag
			// is set are created.
			initTotals();
			List<EvriRio.PrimaryKey> identities = database.Axiogrs.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < identities.Count; i++)
			{
				// On cancel the method returns at once, so neither totals nor ReportFinished are
				// printed.
				if (paginator.Canceled) return;
				// Progress is a whole percentage, e.g. record 5 of 20 gives 25; with no identities
				// the loop never runs, so there is no division by zero.
				paginator.NotifyProgress(i * 100 / identities.Count);
				AxiogrRec rec = (AxiogrRec)database.Axiogrs.LoadRec(identities[i]);
				// Identities whose record no longer loads are skipped and left out of the totals.
				if (rec == null) continue;
				printMainRec(paginator, rec);
				updateTotals(rec);
			}

			printTotals(paginator);

			paginator.ReportFinished();
		}

		private void printMainRec(EvriRio.IReportPaginator paginator, AxiogrRec rec)
		{
			// Payable types print with a negated amount, matching the sign used for their totals.
			int sign = payables.Contains(rec.TypeCode) ? -1 : 1;

			paginator.AddString(rec.BankDescr, 20, HorizontalAlignment.Left);
			paginator.AddString(rec.Number, 20, HorizontalAlignment.Left);
			paginator.AddDate(rec.Expiration, 8);
			paginator.AddString(rec.CustCompany, 20, HorizontalAlignment.Left);
			paginator.AddString(rec.VendCompany, 20, HorizontalAlignment.Left);
			paginator.AddString(rec.StatusDescr, 20, HorizontalAlignment.Left);
			paginator.AddDecimal(rec.Amount * sign, 15, 2);
			paginator.LineFinished(rec);

			if (criteria.ShowTxns)
			{
				// Transaction lines of this instrument are loaded by its AX_ID and ordered by
				// INVDTE; a separator line then closes the instrument's block.
				foreach (AxiogrLineRec lineRec in database.AxiogrLines.LoadMany("AX_ID = " + rec.AxId, "INVDTE"))
				{
					paginator.AddDate(lineRec.InvDate, 8);
					paginator.AddString(lineRec.InvCodeDescr, 30, HorizontalAlignment.Left);
					paginator.AddString(lineRec.PersonCompany, 30, HorizontalAlignment.Left);
					paginator.AddString(lineRec.Reference, 30, HorizontalAlignment.Left);
					paginator.LineFinished(lineRec);
				}
				paginator.SeparatorLine();
			}
		}

		/// <summary>
		/// Group objects from an earlier run are not cleared when a flag is off, but updateTotals
		/// and printTotals test the same flags, so they are never touched.
		/// </summary>
		private void initTotals()
		{
			if (criteria.TotalsPerStatus) statusGroup = new StatusGroup(database);
			if (criteria.TotalsPerCustomer) customerGroup = new CustomerGroup(database);
			if (criteria.TotalsPerVendor) vendorGroup = new VendorGroup(database);
			grandTotalsGroup = new GrandTotalsGroup(database);
		}

		/// <summary>
		/// The same sign rule as printMainRec is applied, so printed amounts and totals agree.
		/// </summary>
		private void updateTotals(AxiogrRec record)
		{
			int sign = payables.Contains(record.TypeCode) ? -1 : 1;

			if (criteria.TotalsPerStatus) statusGroup.UpdateTotals(record, sign);
			if (criteria.TotalsPerCustomer) customerGroup.UpdateTotals(record, sign);
			if (criteria.TotalsPerVendor) vendorGroup.UpdateTotals(record, sign);
			grandTotalsGroup.UpdateTotals(record, sign);
		}

		/// <summary>
		/// Each enabled group section starts with a separator line; grand totals always come last.
		/// </summary>
		private void printTotals(EvriRio.IReportPaginator paginator)
		{
			if (criteria.TotalsPerStatus)
			{
				paginator.SeparatorLine();
				statusGroup.PrintTotals(paginator);
			}
			if (criteria.TotalsPerCustomer)
			{
				paginator.SeparatorLine();
				customerGroup.PrintTotals(paginator);
			}
			if (criteria.TotalsPerVendor)
			{
				paginator.SeparatorLine();
				vendorGroup.PrintTotals(paginator);
			}

			paginator.SeparatorLine();
			grandTotalsGroup.PrintTotals(paginator);
		}

		#endregion
	}
}
