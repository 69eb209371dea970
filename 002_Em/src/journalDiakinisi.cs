/*
 * Prints a movement-document journal for one chosen journal, date range and warehouse range, with
 * a master line per document, optional item lines and optional subtotal blocks. The report
 * framework calls CreateCriteria, then Prepare, then onRun. Prepare stores the criteria and builds
 * a per-document-type sign table. onRun then loads the matching records and feeds each one both to
 * the printers and to every enabled total group. Each group sums signed amounts per key value, and
 * at the end all groups print in a fixed order, with the grand totals last.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using Em.Artabl.Records;
using Comparison = System.Comparison<object>;

namespace Em
{
	/// <summary>
	/// The JournalDiakinisi class
	/// </summary>
	internal class JournalDiakinisi : EmReportBase
	{
		/// <summary>
		/// Set only by Prepare. onHeaderNeeded, onRun and the totals helpers all read it, so
		/// Prepare must succeed before the report runs.
		/// </summary>
		private Criteria criteria;

		// Groups
		private InvCodeGroup invCodeGroup;
		/// <summary>
		/// Each group stays null unless its option was on when initTotals ran. updateTotals and
		/// printTotals re-read the same options, so the options must not change between initTotals
		/// and printTotals.
		/// </summary>
		private DateGroup dateGroup;
		private DromGroup dromGroup;
		private WarehouseGroup warehouseGroup;
		private ShippingGroup shipGroup;
		private GrandTotalsGroup grandTotalsGroup;

		// sign of each invoicetype's totals
		private Dictionary<string, int> invCodeSigns = new Dictionary<string, int>();

		/// <summary>
		/// The JournalDiakinisi constructor
		/// </summary>
		public JournalDiakinisi(EmDatabase database)
			: base(database)
		{
			Caption = "Ημερολόγια Διακίνησης";
		}

		/// <summary>
		/// Create criteria
		/// </summary>
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(this.database);
		}

		/// <summary>
		/// Prepare
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			// Only this report's own Criteria type carries the journal, date and totals options
			// read below.
			if (!(criteria is Criteria))
			{
				throw new ArgumentException("Criteria is wrong type");
			}
			this.criteria = (Criteria)criteria;

			// create a list to hold all the signs for our invcodes since dracor documents may have negative totals
			foreach (DiakinisiTypeArtablRec rec in database.Artabl.DiakinisiTypes.LoadRecords())
			{
				// The sign comes from the document type's warehouse posting sign and is flipped
				// for outbound types. For example, posting sign 1 with outbound set stores -1, so
				// that type's amounts subtract from every total.
				invCodeSigns[rec.PaCode] = rec.Warehouse2PostingSign;
				if (rec.Warehouse2PostingOutbound)
				{
					invCodeSigns[rec.PaCode] *= -1;
				}
			}

			// Replaces the fixed caption from the constructor with the selected journal's
			// description, so the printed title names the journal.
			Caption = database.Artabl.DiakinisiJournals.GetDescription(this.criteria.JournalCode);

			// DateTime.MinValue means the date is not set, and then that bound is left out of the
			// caption.
			if (this.criteria.FromDate != DateTime.MinValue)
			{
				Caption += " από " + Cv.ToString(this.criteria.FromDate);
			}
			if (this.criteria.ToDate != DateTime.MinValue)
			{
				Caption += " εως " + Cv.ToString(this.criteria.ToDate);
			}

			return true;
		}

		/// <summary>
		/// Invoked when a page header is neeeded
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);
			paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
			paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
			paginator.AddString("Χώρος", 5, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή", 30, HorizontalAlignment.Left);
			paginator.AddString("Αιτιολογία", 30, HorizontalAlignment.Left);
			paginator.AddString("Σύνολο", 12, HorizontalAlignment.Right);
			paginator.LineFinished(null);

			// The second header row matches the columns printed by printDetailLines and appears
			// only when item lines are shown.
			if (criteria.ShowTxnsLines)
			{
				paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
				paginator.AddString("Περιγραφή", 34, HorizontalAlignment.Left);
				paginator.AddString("Ποσότητα", 12, HorizontalAlignment.Right);
				paginator.AddString("Τιμή", 12, HorizontalAlignment.Right);
				paginator.AddString("Εκπτ", 12, HorizontalAlignment.Right);
				paginator.AddString("Καθ.Αξία", 12, HorizontalAlignment.Right);
				paginator.LineFinished(null);
			}
			paginator.SeparatorLine(false);
		}

		/// <summary>
		/// Invoked when the report is run
		/// </summary>
		protected override void onRun(IReportPaginator paginator)
		{
			// Groups are rebuilt on every run, so totals from an earlier run do not carry over.
			initTotals();

			// Only primary keys are loaded up front, already filtered and ordered by the criteria.
			// Each full record is then loaded one at a time inside the loop.
			List<PrimaryKey> pkList = database.Diakinisi.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < pkList.Count; i++)
			{
				// Cancelling returns at once, so no totals are printed and ReportFinished is not
				// called.
				if (paginator.Canceled)
				{
					return;
				}
				// Progress runs from 0 to just under 100. With 50 keys, i = 25 reports 25 * 100 /
				// 50 = 50.
				paginator.NotifyProgress(i * 100 / pkList.Count);

				// A key whose record no longer loads (null) is skipped. It is neither printed nor
				// counted in any total.
				DiakinisiRec rec = (DiakinisiRec)database.Diakinisi.LoadRec(pkList[i]);
				if (rec != null)
				{
					// With ShowTotalsOnly, both the master and the item lines are suppressed, but
					// the totals below are still accumulated.
					if (!criteria.ShowTotalsOnly)
					{
						printMasterLine(paginator, rec);
						if (criteria.ShowTxnsLines) printDetailLines(paginator, rec);
					}
					updateTotals(rec);
				}
			}

			printTotals(paginator);

			paginator.ReportFinished();
		}

		/// <summary>Print 1 "header" line</summary>
		private void printMasterLine(IReportPaginator paginator, DiakinisiRec rec)
		{
			// The dictionary indexer throws if the record's InvCode was not among the document
			// types loaded in Prepare.
			int sign = invCodeSigns[rec.InvCode];

			paginator.AddString(rec.GetFriendlyIdentification(), 15, HorizontalAlignment.Left);
			paginator.AddDate(rec.InvDate, 8);
			paginator.AddString(rec.DiakApXvros, 5, HorizontalAlignment.Left);
			paginator.AddString(database.Artabl.Warehouses.GetDescription(rec.DiakApXvros), 30, HorizontalAlignment.Left);
			paginator.AddString(rec.Reference, 30, HorizontalAlignment.Left);
			// The amount is printed with the type's sign, so outbound documents show as negative
			// and agree with the group totals.
			paginator.AddDecimal(sign * rec.InvoiceAmount, 12, 2);
			paginator.LineFinished(rec);
		}

		/// <summary>Print detail lines</summary>
		private void printDetailLines(IReportPaginator paginator, DiakinisiRec rec)
		{
			// Item lines are loaded on demand, only for records whose details are printed.
			rec.LoadLines();
			ModelList lines = rec.RelatedModelList("Lines");
			// A document with no lines prints nothing here, not even the surrounding separator
			// lines.
			if (lines == null || lines.Count == 0) return;

			paginator.SeparatorLine(false);
			foreach (DiakinisiLineRec lineRec in lines)
			{
				// Discount is derived rather than stored: the extended price minus quantity times
				// price. For example, qty 2, price 10 and ExtPrice 18 give -2.
				decimal discount = (lineRec.ExtPrice - (lineRec.Qty * lineRec.Price));
				paginator.AddString(lineRec.Item, 18, HorizontalAlignment.Left);
				paginator.AddString(lineRec.Descrip, 34, HorizontalAlignment.Left);
				paginator.AddDecimal(lineRec.Qty, 12, 3);
				// Price uses the company's configured decimal digits, while quantity uses 3 and
				// the amounts use 2.
				paginator.AddDecimal(lineRec.Price, 12, database.CompanySettings.PriceDecimalDigits);
				paginator.AddDecimal(discount, 12, 2);
				paginator.AddDecimal(lineRec.ExtPrice, 12, 2);
				paginator.LineFinished(lineRec);
			}
			paginator.SeparatorLine(false);
		}

		/// <summary>init totals</summary>
		private void initTotals()
		{
			if (criteria.TotalsPerDay)
			{
				dateGroup = new DateGroup(database);
			}
			if (criteria.TotalsPerInvCode)
			{
				invCodeGroup = new InvCodeGroup(database);
			}
			if (criteria.TotalsPerWarehouse)
			{
				warehouseGroup = new WarehouseGroup(database);
			}
			if (criteria.TotalsPerDromologio)
			{
				dromGroup = new DromGroup(database);
			}
			if (criteria.TotalsPerShippingMeans)
			{
				shipGroup = new ShippingGroup(database);
			}
			// Grand totals are always created, whatever the options, so printTotals can always end
			// with them.
			grandTotalsGroup = new GrandTotalsGroup(database);
		}

		/// <summary>update totals</summary>
		private void updateTotals(DiakinisiRec rec)
		{
			// Every enabled group receives the same sign, so each breakdown sums to the same
			// signed grand total.
			int sign = rec == null ? 0 : invCodeSigns[rec.InvCode];

			if (criteria.TotalsPerDay)
			{
				dateGroup.UpdateTotals(rec, sign);
			}
			if (criteria.TotalsPerInvCode)
			{
				invCodeGroup.UpdateTotals(rec, sign);
			}
			if (criteria.TotalsPerWarehouse)
			{
				warehouseGroup.UpdateTotals(rec, sign);
			}
			if (criteria.TotalsPerDromologio)
			{
				dromGroup.UpdateTotals(rec, sign);
			}
			if (criteria.TotalsPerShippingMeans)
			{
				shipGroup.UpdateTotals(rec, sign);
			}
			grandTotalsGroup.UpdateTotals(rec, sign);
		}

		/// <summary>print totals</summary>
		private void printTotals(IReportPaginator paginator)
		{
			// Groups print in a fixed order (day, document type, warehouse, route, shipping
			// means), each preceded by a separator line.
			if (criteria.TotalsPerDay)
			{
				paginator.SeparatorLine(false);
				dateGroup.PrintTotals(paginator);
			}
			if (criteria.TotalsPerInvCode)
			{
				paginator.SeparatorLine(false);
				invCodeGroup.PrintTotals(paginator);
			}
			if (criteria.TotalsPerWarehouse)
			{
				paginator.SeparatorLine(false);
				warehouseGroup.PrintTotals(paginator);
			}
			if (criteria.TotalsPerDromologio)
			{
				paginator.SeparatorLine(false);
				dromGroup.PrintTotals(paginator);
			}
			if (criteria.TotalsPerShippingMeans)
			{
				paginator.SeparatorLine(false);
				shipGroup.PrintTotals(paginator);
			}
			// The grand totals block is printed last and unconditionally.
			paginator.SeparatorLine(false);
			grandTotalsGroup.PrintTotals(paginator);
		}

		/// <summary>
		/// The Criteria class
		/// </summary>
		public class Criteria : BaseCriteria
		{
			private DateRangeCriterio dateCriterio;
			private LookupRangeCriterio warehouseCriterio;

			/// <summary>
			/// The Criteria constructor
			/// </summary>
			public Criteria(EmDatabase database)
				: base(database, "Ημερολόγια Διακίνισης", "journalsDiakinisi")
			{
				init();
			}

			/// <summary>
			/// Initialize parameters
			/// </summary>
			private void init()
			{
				EmDatabase database = (EmDatabase)this.Database;

				// Each order is a caption plus the SQL ORDER BY column list that onRun passes to
				// LoadIdentities.
				Orders.Add(new Order("Ημερομηνία", "invdte, invcode, seira, invno"));
				Orders.Add(new Order("Παραστατικό", "invcode, seira, invno"));
				Orders.Add(new Order("Αποθηκευτικό χώρο", "diakapx, invdte, invcode, seira, invno"));

				// The date range defaults to the first day of the current month through today.
				dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
				warehouseCriterio = new LookupRangeCriterio("Αποθ. χώρος", "Warehouse", database.Artabl,
					"PA_CODE", 4, "PA_DESCR", 30, database.Artabl.Warehouses.GetSqlFilter(), true);

				// The order in which criteria are added here is the order they are listed in.
				criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
				criteria.Add(new GapCriterio());

				// The journal is a required single choice; onValidate rejects an empty value.
				criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal", database.Artabl,
					"PA_CODE", 4, "PA_DESCR", 30, database.Artabl.DiakinisiJournals.GetSqlFilter()));
				criteria.Add(dateCriterio);
				criteria.Add(warehouseCriterio);
				criteria.Add(new GapCriterio());

				criteria.Add(new BooleanCriterio("Σύνολα ημέρας", "TotalsPerDay", false));
				// Per-document-type totals are the only breakdown switched on by default.
				criteria.Add(new BooleanCriterio("Σύνολα ανα παραστατικό", "TotalsPerInvCode", true));
				criteria.Add(new BooleanCriterio("Σύνολα ανά αποθηκευτικό χώρο", "TotalsPerWarehouse", false));
				criteria.Add(new BooleanCriterio("Σύνολα ανά δρομολόγιο", "TotalsPerDromologio", false));
				criteria.Add(new BooleanCriterio("Σύνολα ανά μεταφορικό μέσο", "TotalsPerShippingMeans", false));
				criteria.Add(new GapCriterio());
				criteria.Add(new BooleanCriterio("Εμφάνιση γραμμών παραστατικών", "ShowTxnsLines", false));
				criteria.Add(new BooleanCriterio("Εμφάνιση μόνο συνόλων", "ShowTotalsOnly", false));
			}

			/// <summary>ShowTxnsLines</summary>
			public bool ShowTxnsLines
			{
				get { return boolField("ShowTxnsLines"); }
				set { setField("ShowTxnsLines", value); }
			}

			/// <summary>ShowTotalsOnly</summary>
			public bool ShowTotalsOnly
			{
				get { return boolField("ShowTotalsOnly"); }
				set { setField("ShowTotalsOnly", value); }
			}

			/// <summary>TotalsPerWarehouse</summary>
			public bool TotalsPerWarehouse
			{
				get { return boolField("TotalsPerWarehouse"); }
				set { setField("TotalsPerWarehouse", value); }
			}

			/// <summary>TotalsPerDay</summary>
			public bool TotalsPerDay
			{
				get { return boolField("TotalsPerDay"); }
				set { setField("TotalsPerDay", value); }
			}

			/// <summary>TotalsPerInvCode</summary>
			public bool TotalsPerInvCode
			{
				get { return boolField("TotalsPerInvCode"); }
				set { setField("TotalsPerInvCode", value); }
			}

			/// <summary>TotalsPerDromologio</summary>
			public bool TotalsPerDromologio
			{
				get { return boolField("TotalsPerDromologio"); }
				set { setField("TotalsPerDromologio", value); }
			}

			/// <summary>TotalsPerShippingMeans</summary>
			public bool TotalsPerShippingMeans
			{
				get { return boolField("TotalsPerShippingMeans"); }
				set { setField("TotalsPerShippingMeans", value); }
			}

			/// <summary>JournalCode</summary>
			public string JournalCode
			{
				get { return Cv.ToString(this["Journal"]); }
				set { setField("Journal", value); }
			}

			/// <summary>FromDate</summary>
			public DateTime FromDate
			{
				// The date range criterion stores its two values under its variable name with
				// "From" and "To" appended, so these keys must match that naming.
				get { return Cv.ToDateTime(this[dateCriterio.VariableName + "From"]); }
				set { setField(dateCriterio.VariableName + "From", value); }
			}

			/// <summary>ToDate</summary>
			public DateTime ToDate
			{
				get { return Cv.ToDateTime(this[dateCriterio.VariableName + "To"]); }
				set { setField(dateCriterio.VariableName + "To", value); }
			}

			/// <summary>
			/// Validate values
			/// </summary>
			protected override bool onValidate(Form ownerForm)
			{
				// Null and empty journal codes are both rejected with a message, and validation
				// stops before the base checks run.
				if (JournalCode == null || JournalCode.Length == 0)
				{
					Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm, null);
					return false;
				}
				return base.onValidate(ownerForm);
			}

			/// <summary>
			/// Where sql filter
			/// </summary>
			protected override string onGetSqlFilter()
			{
				// The journal record itself provides the document-type filter. A code that no
				// longer resolves raises an exception instead of running an unfiltered query.
				JournalArtablRec jrn = (JournalArtablRec)((EmDatabase)Database).Artabl.DiakinisiJournals.LoadRec(JournalCode);
				if (jrn == null)
				{
					throw new Exception("Το ημερολόγιο δεν βρέθηκε");
				}
				// The three filters are combined with AND, on document type (INVCODE), date
				// (INVDTE) and warehouse (DIAKAPX).
				return SqlSyntax.And(new List<string>{
					jrn.GetSqlFilter("INVCODE"),
					dateCriterio.GetSqlFilter(Database.Driver, this, "INVDTE"),
					warehouseCriterio.GetSqlFilter(Database.Driver, this, "DIAKAPX")});
			}
		}

		/// <summary>
		/// Groups of totals. Base class
		/// </summary>
		private class GroupBase
		{
			/// <summary>collection of Totals that add up grouped by fieldname</summary>
			protected Dictionary<object, Totals> groupTotals;
			/// <summary>the name of the field that we need to group by</summary>
			protected string groupFieldName;
			/// <summary>the database</summary>
			protected EmDatabase database;

			/// <summary>constructor</summary>
			public GroupBase(EmDatabase database, string groupFieldName)
			{
				this.database = database;
				this.groupFieldName = groupFieldName;

				groupTotals = new Dictionary<object, Totals>();
			}

			/// <summary>update totals</summary>
			public void UpdateTotals(DiakinisiRec rec, int sign)
			{
				// A null field name puts every record under the single key "GrandTotals".
				// Otherwise the record's value for that field is the key.
				object groupValue = groupFieldName == null ? "GrandTotals" : rec[groupFieldName];
				// A Totals entry is created the first time a key value is seen, so only values
				// that occur in the data get a line.
				if (!groupTotals.ContainsKey(groupValue))
				{
					groupTotals[groupValue] = new Totals();
				}
				groupTotals[groupValue].Update(rec, sign);
			}

			/// <summary>print totals</summary>
			public void PrintTotals(IReportPaginator paginator)
			{
				// Keys are printed in sorted order, and each subclass supplies the caption text
				// for its key.
				List<object> sortedKeys = getSortedGroupValues();
				foreach (object key in sortedKeys)
				{
					string col1 = string.Empty;
					string col2 = string.Empty;
					string col3 = string.Empty;
					// Subclasses fill up to three caption parts. The base version leaves all three
					// empty.
					getTotalsCaptions(key, ref col1, ref col2, ref col3);
					groupTotals[key].Print(paginator, col1, col2, col3);
				}
			}

			/// <summary>get totals descriptions to print</summary>
			protected virtual void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
			{
			}

			/// <summary>Sorted group values. Sorts the keys to groupTotals</summary>
			protected virtual List<object> getSortedGroupValues()
			{
				// The default sort needs all keys to be mutually comparable, which holds when they
				// share one type such as string.
				List<object> keys = new List<object>(groupTotals.Keys);
				keys.Sort();
				return keys;
			}
		}

		/// <summary>groups by diakinisiRec.invcode</summary>
		private class InvCodeGroup : GroupBase
		{
			/// <summary>constructor</summary>
			public InvCodeGroup(EmDatabase database)
				: base(database, "INVCODE")
			{
			}

			/// <summary>get totals descriptions to print</summary>
			protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
			{
				col1 = "Σύνολα παρ/κού";
				string invCode = Cv.ToString(groupValue);
				// The caption shows the code followed by its description from the document-type
				// table.
				col2 = invCode + " " + database.Artabl.DiakinisiTypes.GetDescription(invCode);
				col3 = string.Empty;
			}
		}

		/// <summary>groups by diakinisiRec.diakApXvros</summary>
		private class WarehouseGroup : GroupBase
		{
			/// <summary>constructor</summary>
			public WarehouseGroup(EmDatabase database)
				: base(database, "DIAKAPX")
			{
			}

			/// <summary>get totals descriptions to print</summary>
			protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
			{
				col1 = "Σύνολα χώρου ";
				string warehouse = Cv.ToString(groupValue);
				col2 = warehouse + " " + database.Artabl.Warehouses.GetDescription(warehouse);
				col3 = string.Empty;
			}
		}

		/// <summary>groups by diakinisiRec.drom</summary>
		private class DromGroup : GroupBase
		{
			/// <summary>constructor</summary>
			public DromGroup(EmDatabase database)
				: base(database, "DROM")
			{
			}

			/// <summary>get totals descriptions to print</summary>
			protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
			{
				col1 = "Σύνολα δρομολογίου ";
				string drom = Cv.ToString(groupValue);
				col2 = drom + " " + database.Artabl.Dromologia.GetDescription(drom);
				col3 = string.Empty;
			}
		}

		/// <summary>groups by diakinisiRec.shipVia</summary>
		private class ShippingGroup : GroupBase
		{
			/// <summary>constructor</summary>
			public ShippingGroup(EmDatabase database)
				: base(database, "SHIPVIA")
			{
			}

			/// <summary>get totals descriptions to print</summary>
			protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
			{
				col1 = "Σύνολα μεταφ. μέσου ";
				string shipVia = Cv.ToString(groupValue);
				col2 = shipVia + " " + database.Artabl.ShippingMeans.GetDescription(shipVia);
				col3 = string.Empty;
			}
		}

		/// <summary>groups by diakinisiRec.invdate</summary>
		private class DateGroup : GroupBase
		{
			/// <summary>constructor</summary>
			public DateGroup(EmDatabase database)
				: base(database, "INVDTE")
			{
			}

			/// <summary>get totals descriptions to print</summary>
			protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
			{
				col1 = "Σύνολα ημέρας";
				// The date key is shown through Cv.ToString, the same converter the report uses
				// for the title dates.
				col2 = Cv.ToString(groupValue);
				col3 = string.Empty;
			}

			/// <summary>sorted group values, compared as dates</summary>
			protected override List<object> getSortedGroupValues()
			{
				List<object> keys = new List<object>(groupTotals.Keys);
				// Date keys get their own comparison, which requires every key in this group to be
				// a DateTime or the cast throws.
				keys.Sort(delegate(object a, object b)
						  {
							  return DateTime.Compare((DateTime)a, (DateTime)b);
						  });
				return keys;
			}
		}

		/// <summary>a single group holding the grand totals</summary>
		private class GrandTotalsGroup : GroupBase
		{
			/// <summary>constructor</summary>
			public GrandTotalsGroup(EmDatabase database)
				: base(database, null)
			{
			}

			/// <summary>get totals descriptions to print</summary>
			protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
			{
				col1 = "Γενικά Σύνολα";
				col2 = string.Empty;
				col3 = string.Empty;
			}
		}

		/// <summary>
		/// Totals
		/// </summary>
		private class Totals
		{
			/// <summary>signed total of the invoice amounts</summary>
			private decimal total;

			/// <summary>
			/// The Totals constructor
			/// </summary>
			public Totals()
			{
			}

			/// <summary>
			/// Reset
			/// </summary>
			public void Reset()
			{
				this.total = 0;
			}

			/// <summary>
			/// Adds the signed invoice amount
			/// </summary>
			public void Update(DiakinisiRec rec, int sign)
			{
				total += rec.InvoiceAmount * sign;
			}

			/// <summary>
			/// Find out if the total is zero
			/// </summary>
			public bool IsZero()
			{
				return total == 0;
			}

			/// <summary>print</summary>
			public void Print(IReportPaginator paginator, string totalsCaption, string invCodeCaption, string fpaCaption)
			{
				// The two descriptive parts are each cut to 20 characters before being joined with
				// the leading caption, which keeps the label within the cell width.
				string groupTotals = totalsCaption + " " + QuarofenStr.SubStr(invCodeCaption, 0, 20) + " " + QuarofenStr.SubStr(fpaCaption, 0, 20);
				// One 53-wide cell holds the whole label, followed by two empty cells and then the
				// total.
				paginator.AddString(groupTotals, 53, HorizontalAlignment.Left);
				paginator.AddEmptyCell(0);
				paginator.AddEmptyCell(0);
				// The stored total is already signed, since Update multiplied each amount by its
				// type's sign.
				paginator.AddDecimal(total, 12, 2);
				paginator.LineFinished(null);
			}
		}
	}
}
