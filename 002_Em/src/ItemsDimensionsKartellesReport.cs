/*
 * Prints a stock ledger for each dimension combination (colour, size, third dimension) of the
 * items that match the criteria, over the chosen date range. Prepare stores the criteria and
 * builds the caption. It also creates the behaviour cache, the grand totals and the single-company
 * ledger sources, and opens their databases, which onAfterRun closes again. onRun walks the
 * matching items, and workOnItem builds and loads an ItemKartella for each dimension record.
 * workOnDimension then prints the opening transfer, each entry through workOnKartellaEntry, and
 * the dimension subtotal. Dimension totals and report-wide grandTotals are updated side by side,
 * and the grand totals print once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using EvriRio;
using EvriRio.Reports.Criteria;

using Em.Kartelles;

namespace Em
{
	/// <summary>Η αναφορά καρτελλών είδους ανά διαστάσεις</summary>
	class ItemsDimensionsKartellesReport: EmReportBase
	{
		/// <summary>
		/// Shared by every entry of every dimension in a run, so each transaction behaviour is
		/// built from its Artabl record once; a new cache is made in each Prepare.
		/// </summary>
		KartellaTxnBehaviourCache behaviourCache = null;
		KartellaSources sources = null;
		/// <summary>
		/// Report-wide sums. Opening balances are added once per dimension and every counted entry
		/// is added here as well; reset at the start of onRun.
		/// </summary>
		QtyValueTotals	grandTotals;

		/// <summary>Το κριτήριο της αναφοράς</summary>
		public class Criteria : BaseCriteriaItemDimensions
		{
			DateRangeCriterio dateCrit;

			public Criteria(EmDatabase database, string caption) 
				: base(database, caption, "itemDimensionsKartelles")
			{
				// Defaults to the range from the first day of the current month to today.
				dateCrit = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
		
				criteria.Add(dateCrit);
				criteria.Add(new BooleanCriterio("Διαστάσεις χωρίς κίνηση", "DimensionsWithoutTxns", false));
				criteria.Add(new BooleanCriterio("Αλλαγή σελίδας ανά διάσταση", "NewPagePerDim", false));
			}

			#region --- Criteria entries ---

			/// <summary>
			/// Read by workOnItem: when false, a dimension whose ledger has no entries is skipped.
			/// </summary>
			public bool DimensionsWithoutTxns
			{
				get { return Cv.ToBool(base["DimensionsWithoutTxns"]); }
				set { base["DimensionsWithoutTxns"] = value; }
			}
			/// <summary>
			/// When true, workOnItem ends the page after every dimension it prints.
			/// </summary>
			public bool NewPagePerDim
			{
				get { return Cv.ToBool(base["NewPagePerDim"]); }
				set { base["NewPagePerDim"] = value; }
			}
			/// <summary>
			/// The DateFrom and DateTo keys follow the name Date given to dateCrit. A limit still
			/// at DateTime.MinValue is left out of the caption by Prepare.
			/// </summary>
			public DateTime FromDate { get { return Cv.ToDateTime(base["DateFrom"]); } }
			public DateTime ToDate { get { return Cv.ToDateTime(base["DateTo"]); } }

			#endregion --- Criteria entries ---

			/// <summary>Αν κληθεί αυτή η μέθοδος, τα κριτήρια θα διαμορφωθούν έτσι, ώστε να εμφανίσουν
			/// τα αποτελέσματα για την ποσότητα και την αξία της συγκεκριμένης διάστασης που ζητείται.
			/// Η ποσότητα και η αξία της αρχικής κατάστασης (που έρχεται από το χρόνο πριν τη χρήση)
			/// παίρνονται από τη βάση της τρέχουσας χρήσης, επομένως ο χρήστης πρέπει να διαλέξει
			/// τη χρήση μέσα στην οποία "πέφτει" η διάσταση του είδους που τον ενδιαφέρει. Αυτό
			/// μπορεί να μην είναι δυνατό αν π.χ. προέρχεται η αρχική κατάσταση από τη διασταύρωση
			/// δύο facets.</summary>
			/// <param name="itemCode"></param>
			/// <param name="colorCode"></param>
			/// <param name="sizeCode"></param>
			/// <param name="thirdCode"></param>
			/// <param name="companyId"></param>
			/// <param name="year"></param>
			public void SetForSpecificDimensions(string itemCode, string colorCode, string sizeCode, string thirdCode, string companyId, Year year)
			{
				// Each of the four lookups is set to IsEqual with its own code, so the criteria
				// ask for exactly this item, colour, size and third code.
				base[itemCodeCrit.VariableName + "Operator"]	= LookupRangeOperator.IsEqual.ToString();
				base[itemCodeCrit.VariableName + "Value1"]		= itemCode;
				
				base[colorCrit.VariableName + "Operator"]		= LookupRangeOperator.IsEqual.ToString();
				base[colorCrit.VariableName + "Value1"]			= colorCode;

				base[sizeCrit.VariableName + "Operator"]		= LookupRangeOperator.IsEqual.ToString();
				base[sizeCrit.VariableName + "Value1"]			= sizeCode;

				base[thirdCrit.VariableName + "Operator"]		= LookupRangeOperator.IsEqual.ToString();
				base[thirdCrit.VariableName + "Value1"]			= thirdCode;

				// The range covers the whole given year. Both the Value1/Value2 and the From/To
				// keys are written, so the range entry and FromDate/ToDate agree.
				base[dateCrit.VariableName + "Operator"]		= DateRangeOperator.FromTo;
				base[dateCrit.VariableName + "Value1"]			= year.GetStartOfYear();
				base[dateCrit.VariableName + "Value2"]			= year.GetEndOfYear();
				base[dateCrit.VariableName + "From"]			= year.GetStartOfYear();
				base[dateCrit.VariableName + "To"]				= year.GetEndOfYear();

				// Forced on, so the dimension is printed even when it has no entries in that year.
				DimensionsWithoutTxns = true;
			}
		}

		public ItemsDimensionsKartellesReport(EmDatabase database)
			: base(database)
		{
			Caption = "Καρτέλλες Διαστάσεων";
		}

		Criteria criteria;

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");

			this.criteria = (Criteria)criteria;

			// The caption is rebuilt on each call. For a March range both limits are appended, as
			// "από" the first day and "έως" the last, and a limit left at DateTime.MinValue is
			// omitted.
			Caption = "Καρτέλλες διαστάσεων";
			if (this.criteria.FromDate != DateTime.MinValue)
				Caption += " από " + Cv.ToString(this.criteria.FromDate);
			if (this.criteria.ToDate != DateTime.MinValue)
				Caption += " έως " + Cv.ToString(this.criteria.ToDate);

			behaviourCache = new KartellaTxnBehaviourCache();

			// Sources cover the current company over the criteria dates; workOnItem reads
			// CompanySources[0] from them.
			sources = KartellaSourcesFactory.CreateForSingleCompany(
				database.Environment.RootTables, database.Company.Id, this.criteria.FromDate, this.criteria.ToDate);
			grandTotals = new QtyValueTotals();

			// Opened here and closed in onAfterRun; the ledgers loaded in onRun read from these
			// open sources.
			sources.OpenDatabases(database.Environment);

			return true;
		}

		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			// Two header lines, one for each of the two lines printed per ledger entry: quantities
			// on the first, and counterparty, price, discount and values on the second.
			standardPageHeader(paginator);

			paginator.AddString("Ημ/νία",			8,  HorizontalAlignment.Left);
			paginator.AddString("Παραστατικό",		15, HorizontalAlignment.Left);
			paginator.AddString("Αιτιολογία",		30, HorizontalAlignment.Left);
			paginator.AddString("Εισαγωγές",		14, HorizontalAlignment.Right);
			paginator.AddString("Εξαγωγές",			14, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτικές",		14, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτικές",		14, HorizontalAlignment.Right);
			paginator.LineFinished();

			paginator.AddString("Πελάτης/Προμηθευτής",25, HorizontalAlignment.Left);
			paginator.AddString("Τιμή μονάδος",		14, HorizontalAlignment.Right);
			paginator.AddString("Εκπτωση",			14, HorizontalAlignment.Right);
			paginator.AddString("Περιόδου",			14, HorizontalAlignment.Right);
			paginator.AddString("Περιόδου",			14, HorizontalAlignment.Right);
			paginator.AddString("Εισαγωγές",		14, HorizontalAlignment.Right);
			paginator.AddString("Εξαγωγές",			14, HorizontalAlignment.Right);
			paginator.AddString("Υπόλοιπο",			14, HorizontalAlignment.Right);
			paginator.LineFinished();

			paginator.SeparatorLine(false);
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// Reset here as well as in Prepare, so running the report again does not add to the
			// previous totals.
			grandTotals = new Kartelles.QtyValueTotals();

			List<PrimaryKey> res = database.Items.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
			for (int i = 0; i < res.Count; i++)
			{
				// A cancel returns before the grand totals and ReportFinished are printed.
				if (paginator.Canceled)
					return;

				// Print progress indicator
				paginator.NotifyProgress(i * 100 / res.Count);
				ItemRec itemRec = (ItemRec)database.Items.LoadRec(res[i]);
				// An item record that cannot be loaded is skipped.
				if (itemRec == null)
					continue;

				workOnItem(paginator, itemRec);
			}

			// Print grand totals
			printTotals(paginator, "Γενικά Σύνολα", grandTotals);

			paginator.ReportFinished();
		}

		protected override void onAfterRun(IReportPaginator paginator)
		{
			// The base runs first, then the source databases opened in Prepare are closed.
			base.onAfterRun(paginator);
			sources.CloseDatabases();
		}

		/// <summary>Εκτυπώνει την καρτέλλα ενός είδους, για όλες τις διαστάσεις που ορίζονται στα κριτήρια</summary>
		/// <param name="paginator"></param>
		/// <param name="itemRec"></param>
		void workOnItem(IReportPaginator paginator, ItemRec itemRec)
		{
			// Loads the dimension records of this item that pass the dimension criteria, in their
			// own order; an item with none prints nothing.
			List<PrimaryKey> dimensions = database.ItemDimensions.LoadIdentities(criteria.GetDimensionsFilter(itemRec.Item), criteria.GetDimensionsOrder());
			if (dimensions.Count == 0)
				return;

			foreach(PrimaryKey id in dimensions)
			{
				ItemDimensionsRec	dimRec = (ItemDimensionsRec)database.ItemDimensions.LoadRec(id);
				if (dimRec == null)
					continue;

				// Each dimension gets its own ledger over the criteria dates, built on the company
				// source from Prepare.
				ItemKartella		kartella = new ItemKartella(
					sources.CompanySources[0], dimRec.Item, dimRec.DimColor, dimRec.DimSize, dimRec.Dim3D, 
					criteria.FromDate, criteria.ToDate);

				// Loading uses the shared behaviour cache. An empty ledger is skipped unless
				// DimensionsWithoutTxns is set.
				kartella.LoadData(behaviourCache);
				if (!criteria.DimensionsWithoutTxns && kartella.Entries.Count == 0)
					continue;

				workOnDimension(paginator, itemRec, dimRec, kartella);
				// Only dimensions that were printed end a page; skipped ones do not.
				if (criteria.NewPagePerDim)
					paginator.PageFinished();
			}
		}

		void workOnDimension(IReportPaginator paginator, ItemRec itemRec, ItemDimensionsRec dimRec, ItemKartella kartella)
		{
			// The title lists only the non-empty dimensions. The third is labelled with the item's
			// Dimensions3DTitle when it has one, else with a fixed label.
			string title = "Είδος: " + itemRec.Item + " " + itemRec.Descrip;
			if (dimRec.DimColor.Length > 0)
				title += "    Χρώμα: " + dimRec.DimColor;
			if (dimRec.DimSize.Length > 0)
				title += "    Μέγεθος: " + dimRec.DimSize;
			if (dimRec.Dim3D.Length > 0)
				title += "    " + (itemRec.Dimensions3DTitle.Length > 0 ? itemRec.Dimensions3DTitle : "Διαστ. 3") + ":" + dimRec.Dim3D;

			paginator.AddString(title, 130, HorizontalAlignment.Left);
			paginator.LineFinished(dimRec);
			paginator.SeparatorLine(false);

			// The running totals are a fresh object seeded from the ledger's prior totals. The
			// transfer line shows the opening balance, and each entry then adds to it.
			Kartelles.QtyValueTotals totals = new Kartelles.QtyValueTotals();
			totals.CopyFrom(kartella.PriorTotals);
			printTransfer(paginator, totals, itemRec.Dekadika);
			// The opening balance enters the grand totals once per dimension, before any of that
			// dimension's entries.
			grandTotals.UpdateBeforePeriod(totals);

			foreach( ItemKartellaEntry entry in kartella.Entries)
				workOnKartellaEntry(paginator, dimRec, kartella, entry, totals);

			// The subtotal prints quantities with the item's Dekadika; values use the company
			// setting.
			printTotals(paginator, "Σύνολα παρτίδας", totals, itemRec.Dekadika);
			paginator.SeparatorLine(false);
		}

		void workOnKartellaEntry(IReportPaginator paginator, ItemDimensionsRec dimRec, ItemKartella kartella, ItemKartellaEntry entry, Kartelles.QtyValueTotals totals)
		{
			// The database is reached through the dimension record's table, to read the company's
			// decimal settings.
			EmDatabase db = (EmDatabase)dimRec.Table.Database;

			// Πάρε τη συμπεριφορά της κίνησης
			ItemKartellaTxnBehaviour	behaviour;
			// On a cache miss, the behaviour is built from the entry type and the Artabl record
			// under the entry's InvCode. It is then read back from the cache in both cases.
			if (!behaviourCache.Contains(entry))
			{
				ArtablRec ar = (ArtablRec)entry.InvCodeSubTable.LoadRec(entry.InvCode);
				behaviourCache.Put(entry, new ItemKartellaTxnBehaviour(entry.EntryType, ar));
			}
			behaviour = (ItemKartellaTxnBehaviour)behaviourCache.Get(entry);
			// An entry whose behaviour is not for ledgers is neither totalled nor printed.
			if (!behaviour.onKartelles)
				return;

			// Quantity and value take the behaviour's signs; for example, Qty 5 with qtySign -1
			// gives -5.
			decimal drAmount = entry.Qty * behaviour.qtySign;
			decimal drValue	= entry.ExtPrice * behaviour.valueSign;
			decimal discount = 0;
			string otherCompanyName = string.Empty;
			// Only sales and purchases get a counterparty and a discount. The discount is Qty x
			// Price rounded to ValueDecimalDigits, minus ExtPrice, times valueSign: 3 x 10.00 =
			// 30.00 minus 27.00 gives 3.00 before the sign. Other entry types keep zero and an
			// empty name.
			if (entry.EntryType == ItemKartellaEntryType.Sale || entry.EntryType == ItemKartellaEntryType.Purchase)
			{
				// The counterparty comes from the master document of a sale or purchase line; a
				// missing master leaves the name empty.
				if (entry.Record is SaleLineRec)
				{
					SaleRec sale = ((SaleLineRec)entry.Record).RelatedMaster;
					if(sale != null)
						otherCompanyName = sale.Company;
				}
				else if (entry.Record is PurchLineRec)
				{
					PurchRec purch = ((PurchLineRec)entry.Record).RelatedMaster;
					if(purch != null)
						otherCompanyName = purch.Company;
				}

				// Το ποσό έκπωσης είναι πάντα θετικό (είτε αγορά, είτε πώληση)
				discount = (QuarofenMath.Round(entry.Qty * entry.Price, db.CompanySettings.ValueDecimalDigits) - entry.ExtPrice) * behaviour.valueSign;
			}

			// The same signed amounts go to the dimension totals and the grand totals, in the
			// imports or exports column that the behaviour picks.
			totals.UpdateInPeriod(behaviour.inImportsColumn, drAmount, drValue);
			grandTotals.UpdateInPeriod(behaviour.inImportsColumn, drAmount, drValue);

			// The discount is booked as a sales or a purchases discount by entry type; the other
			// side gets zero.
			decimal salesDiscount = (entry.EntryType == ItemKartellaEntryType.Sale) ? discount : 0;
			decimal purchasesDiscount = (entry.EntryType == ItemKartellaEntryType.Purchase) ? discount : 0;

			totals.UpdateDiscounts(salesDiscount, purchasesDiscount);
			grandTotals.UpdateDiscounts(salesDiscount, purchasesDiscount);

			// First line: date, document id and behaviour title, then the quantity in the imports
			// or exports column. The progressive quantities follow, and they already include this
			// entry, because the totals were updated above.
			paginator.AddDate(entry.InvDate, 8);
			paginator.AddString(entry.GetPrintableId(), 15, HorizontalAlignment.Left);
			paginator.AddString(behaviour.invTitle, 30, HorizontalAlignment.Left);
			if(behaviour.inImportsColumn)
			{
				paginator.AddDecimal(drAmount, 14, dimRec.RelatedItem.Dekadika);
				paginator.AddEmptyCell(14);
			}
			else
			{
				paginator.AddEmptyCell(14);
				paginator.AddDecimal(drAmount, 14, dimRec.RelatedItem.Dekadika);
			}

			paginator.AddDecimal(totals.ProgressiveImportsQty, 14, dimRec.RelatedItem.Dekadika);
			paginator.AddDecimal(totals.ProgressiveExportsQty, 14, dimRec.RelatedItem.Dekadika);
			paginator.AddDecimal(totals.ProgressiveQtyBalance, 14, dimRec.RelatedItem.Dekadika);

			// Both lines of the entry are finished with the entry's record.
			paginator.LineFinished(entry.Record);

			// Second line: counterparty, then unit price and discount at PriceDecimalDigits. The
			// value goes in the same column side as the quantity, followed by the progressive
			// values.
			paginator.AddString(otherCompanyName, 25, HorizontalAlignment.Left);
			paginator.AddDecimal(entry.Price, 14, db.CompanySettings.PriceDecimalDigits);
			paginator.AddDecimal(discount, 14, db.CompanySettings.PriceDecimalDigits);

			if(behaviour.inImportsColumn)
			{
				paginator.AddDecimal(drValue, 14, db.CompanySettings.ValueDecimalDigits);
				paginator.AddEmptyCell(14);
			}
			else
			{
				paginator.AddEmptyCell(14);
				paginator.AddDecimal(drValue, 14, db.CompanySettings.ValueDecimalDigits);
			}

			paginator.AddDecimal(totals.ProgressiveImportsValue, 14, db.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveExportsValue, 14, db.CompanySettings.ValueDecimalDigits);

			paginator.LineFinished(entry.Record);
		}

		/// <summary>Εκτυπώνει τα σύνολα, πριν αρχίσει η επεξεργασία</summary>
		/// <param name="totals"></param>
		/// <param name="paginator"></param>
		protected void printTransfer(IReportPaginator paginator, Kartelles.QtyValueTotals totals, int qty_decimals)
		{
			// Called before any entry is added, so the transfer shows only progressive figures,
			// with the entry columns empty apart from the label.
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(15);
			paginator.AddString("Απο μεταφορά", 30, HorizontalAlignment.Left);

			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddDecimal(totals.ProgressiveImportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveExportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveQtyBalance, 14, qty_decimals);

			paginator.LineFinished();

			paginator.AddEmptyCell(25);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);

			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			// Values use the company's ValueDecimalDigits, while quantities above use the
			// qty_decimals passed in.
			paginator.AddDecimal(totals.ProgressiveImportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveExportsValue, 14, database.CompanySettings.ValueDecimalDigits);

			paginator.LineFinished();
		}

		/// <summary>Εκτυπώνει τα σύνολα, μετά την επεξεργασία</summary>
		/// <param name="paginator"></param>
		/// <param name="totals"></param>
		protected void printTotals(IReportPaginator paginator, string prefix, Kartelles.QtyValueTotals totals, int qty_decimals = 0)
		{
			// The first line pairs the purchases discount with period and progressive quantities;
			// the second pairs the sales discount with the values. qty_decimals defaults to 0,
			// which the grand totals line in onRun uses.
			paginator.AddEmptyCell(24);
			paginator.AddString(prefix, 15, HorizontalAlignment.Left);
			paginator.AddDecimal(totals.TotalPurchasesDiscount, 14, database.CompanySettings.ValueDecimalDigits);

			// Period columns hold only the entries added in the range; the progressive columns
			// also include the opening balance.
			paginator.AddDecimal(totals.PeriodImportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.PeriodExportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveImportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveExportsQty, 14, qty_decimals);

			paginator.LineFinished();

			paginator.AddEmptyCell(24);
			paginator.AddEmptyCell(15);
			paginator.AddDecimal(totals.TotalSalesDiscount, 14, database.CompanySettings.ValueDecimalDigits);

			paginator.AddDecimal(totals.PeriodImportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.PeriodExportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveImportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveExportsValue, 14, database.CompanySettings.ValueDecimalDigits);

			paginator.LineFinished();
		}
	}
}
