/*
 * Prints a per-lot stock card for every lot of the selected items. onRun walks the filtered items;
 * workOnItem loads each lot's ItemKartella for the chosen date range; workOnLot prints a
 * carried-forward line, one two-line row per entry and the lot totals; onRun ends with grand
 * totals. Prepare must run first, because it stores the criteria, creates the behaviour cache and
 * opens the single-company sources that each ItemKartella reads from, and onAfterRun closes those
 * sources. Running totals live in two QtyValueTotals objects, one per lot and one grand total held
 * in a field, and workOnKartellaEntry updates both for every printed entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Em.Kartelles;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

namespace Em
{
	internal class ItemsLotsKartellesReport : EmReportBase
	{
		/// <summary>
		/// Criteria for this report: the base lot criteria, plus a date range and two yes/no
		/// options that are both off by default. The date range defaults to the first of the
		/// current month through today.
		/// </summary>
		[Serializable]
		public class Criteria : BaseCriteriaItemLots
		{
			private DateRangeCriterio dateCrit;

			public Criteria(EmDatabase database, string caption) : base(database, caption, "itemLotsKartelles")
			{
				dateCrit = new DateRangeCriterio(
				    "Ημερομηνία", "Date",
				    QuarofenDate.StartOfMonth(DateTime.Today),
				    DateTime.Today);
				criteria.Add(dateCrit);
				criteria.Add(new BooleanCriterio("Παρτίδες χωρίς κίνηση", "LotsWithoutTxns", false));
				criteria.Add(new BooleanCriterio("Αλλαγή σελίδας ανά παρτίδα", "NewPagePerLot", false)); 
			}
			
			/// <summary>
			/// When true, lots whose kartella has no entries in the range still get a heading, a
			/// carried-forward line and totals; when false, workOnItem skips them.
			/// </summary>
			public bool LotsWithoutTxns
			{
				get { return Cv.ToBool(this["LotsWithoutTxns"]); }
				set { this["LotsWithoutTxns"] = value; }
			}
			
			/// <summary>
			/// When true, workOnItem ends the page after each printed lot.
			/// </summary>
			public bool NewPagePerLot
			{
				get { return Cv.ToBool(this["NewPagePerLot"]); }
				set { this["NewPagePerLot"] = value; }
			}
			
			/// <summary>
			/// Read back as a DateTime; Prepare treats DateTime.MinValue as no bound and leaves it
			/// out of the caption.
			/// </summary>
			public DateTime FromDate 
			{
				get { return Cv.ToDateTime(this["DateFrom"]); }
			}
			public DateTime ToDate 
			{
				get { return Cv.ToDateTime(this["DateTo"]); }
			}

			/// <summary>
			/// Narrows the criteria to one lot: item code and lot id become equality tests, and the
			/// date criterion covers the given year under both the Value1/Value2 and the From/To
			/// keys. LotsWithoutTxns is forced on so the lot is printed even if it had no movement
			/// in that year.
			/// </summary>
			public void SetForSpecificLot(string itemCode, string lotId, string companyId, Year year)
			{
				this[itemCodeCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				this[itemCodeCrit.VariableName + "Value1"] = itemCode;
				this[lotCrit.VariableName + "Operator"] = LookupRangeOperator.IsEqual.ToString();
				this[lotCrit.VariableName + "Value1"] = lotId;
				this[dateCrit.VariableName + "Operator"] = DateRangeOperator.FromTo;
				this[dateCrit.VariableName + "Value1"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "Value2"] = year.GetEndOfYear();
				this[dateCrit.VariableName + "From"] = year.GetStartOfYear();
				this[dateCrit.VariableName + "To"] = year.GetEndOfYear();
				this.LotsWithoutTxns = true;
			}
		}

		#region Private data members
		/// <summary>
		/// Holds each entry's transaction behaviour between entries; it is filled lazily in
		/// workOnKartellaEntry and is also handed to ItemKartella.LoadData.
		/// </summary>
		private KartellaTxnBehaviourCache behaviourCache;
		/// <summary>
		/// Opened in Prepare and closed in onAfterRun; CompanySources[0] is the company source that
		/// every ItemKartella reads.
		/// </summary>
		private KartellaSources sources;
		/// <summary>
		/// Grand totals over all printed lots; reset at the start of onRun so that a second run
		/// does not add to the first.
		/// </summary>
		private QtyValueTotals grandTotals;
		private Criteria criteria;
		#endregion

		public ItemsLotsKartellesReport(EmDatabase database) : base(database)
		{
			this.Caption = "Καρτέλλες Παρτίδων";
		}

		#region Public Methods
		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(this.database, this.Caption);
		}
		
		/// <summary>
		/// Throws ArgumentException for any criteria that are not this report's own Criteria type.
		/// Builds the caption with the from and to dates when they are set. Then creates the
		/// behaviour cache, the sources for the current company bounded by the criteria dates, and
		/// the grand totals, and opens the source databases; onRun and onAfterRun rely on all of
		/// these.
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria) criteria;
			this.Caption = "Καρτέλλες παρτίδων";
			if (this.criteria.FromDate != DateTime.MinValue)
				this.Caption += " από " + Cv.ToString(this.criteria.FromDate);
			if (this.criteria.ToDate != DateTime.MinValue)
				this.Caption += " έως " + Cv.ToString(this.criteria.ToDate);
			
			this.behaviourCache = new KartellaTxnBehaviourCache();
			this.sources = KartellaSourcesFactory.CreateForSingleCompany(this.database.Environment.RootTables,
 			                                                                 this.database.Company.Id,
 			                                                                 this.criteria.FromDate,
 			                                                                 this.criteria.ToDate);
			this.grandTotals = new QtyValueTotals();
			this.sources.OpenDatabases(this.database.Environment);
			
			return true;
		}
		#endregion
		
		#region ReportBase overrides
		/// <summary>
		/// Two header lines that match the two lines printed per entry: the first heads the
		/// quantity line and the second heads the counterparty, price, discount and value line.
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			this.standardPageHeader(paginator);
			
			paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
			paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
			paginator.AddString("Αιτιολογία", 30, HorizontalAlignment.Left);
			paginator.AddString("Εισαγωγές", 14, HorizontalAlignment.Right);
			paginator.AddString("Εξαγωγές", 14, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτικές", 14, HorizontalAlignment.Right);
			paginator.AddString("Προοδευτικές", 14, HorizontalAlignment.Right);
			paginator.LineFinished(null);
			
			paginator.AddString("Πελάτης/Προμηθευτής", 25, HorizontalAlignment.Left);
			paginator.AddString("Τιμή μονάδος", 14, HorizontalAlignment.Right);
			paginator.AddString("Εκπτωση", 14, HorizontalAlignment.Right);
			paginator.AddString("Περιόδου", 14, HorizontalAlignment.Right);
			paginator.AddString("Περιόδου", 14, HorizontalAlignment.Right);
			paginator.AddString("Εισαγωγές", 14, HorizontalAlignment.Right);
			paginator.AddString("Εξαγωγές", 14, HorizontalAlignment.Right);
			paginator.AddString("Υπόλοιπο", 14, HorizontalAlignment.Right);
			paginator.LineFinished(null);
			paginator.SeparatorLine(false);
		}
		
		protected override void onRun(IReportPaginator paginator)
		{
			// Reset here as well as in Prepare so that repeated runs start from zero.
			this.grandTotals = new QtyValueTotals();
			List<PrimaryKey> itemIds = database.Items.LoadIdentities(this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());
			for (Int32 i = 0; i < itemIds.Count; i++)
			{
				// A cancel stops at an item boundary and returns without printing grand totals or
				// calling ReportFinished.
				if (paginator.Canceled)
					return;
				// Progress is the share of items already started; for example, with 4 items the
				// third one (i = 2) reports 2 * 100 / 4 = 50.
				paginator.NotifyProgress(i * 100 / itemIds.Count);

				ItemRec itemRec = (ItemRec)database.Items.LoadRec(itemIds[i]);
				// Identities whose record no longer loads are skipped.
				if (itemRec != null) this.workOnItem(paginator, itemRec);
			}
			// No decimals argument is passed, so grand quantities print with the default 0
			// decimals, since they sum lots of items whose Dekadika may differ.
			this.printTotals(paginator, "Γενικά Σύνολα", this.grandTotals);
			paginator.ReportFinished();
		}

		protected override void onAfterRun(IReportPaginator paginator)
		{
			// The sources stay open for the whole run and are closed only here, after the base
			// processing.
			base.onAfterRun(paginator);
			this.sources.CloseDatabases();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Builds a kartella for each lot of the item from the single company source and the
		/// criteria dates, loading it through the shared behaviour cache. A lot is printed when it
		/// has entries or when LotsWithoutTxns is set. Items with no lots, or whose lots all fail
		/// that test, print nothing.
		/// </summary>
		private void workOnItem(IReportPaginator paginator, ItemRec itemRec)
		{
			//get filter for item and company
 			List<PrimaryKey> itemLotIds = this.database.ItemLots.LoadIdentities(criteria.GetItemLotsFilter(itemRec.Item),
 			                                                                    criteria.GetItemLotsOrder());
			if (itemLotIds.Count == 0) return;

			foreach(PrimaryKey itemLotId in itemLotIds)
			{
				ItemLotRec itemLotRec = (ItemLotRec) database.ItemLots.LoadRec(itemLotId);
				if (itemLotRec != null)
				{
					ItemKartella kartella = new ItemKartella(this.sources.CompanySources[0],
					                                             itemLotRec.Item, itemLotRec.LotId, this.criteria.FromDate, this.criteria.ToDate);
					kartella.LoadData(this.behaviourCache);
					if (this.criteria.LotsWithoutTxns || kartella.Entries.Count != 0)
					{
 						this.workOnLot(paginator, itemRec, itemLotRec, kartella);
 						// The page break comes after each printed lot, never after a skipped one.
 						if (this.criteria.NewPagePerLot)
 							paginator.PageFinished();
					}
				}
			}
		}
		
		/// <summary>
		/// Prints one lot: a heading line linked to the lot record, the carried-forward line from
		/// the kartella's prior totals, every entry, and the lot totals using the item's quantity
		/// decimals.
		/// </summary>
		private void workOnLot(IReportPaginator paginator, ItemRec itemRec, ItemLotRec lotRec, ItemKartella kartella)
		{
			paginator.AddString("Είδος: " + itemRec.Item + " " + itemRec.Descrip +
			                    "       Αρ. Παρτίδας: " + lotRec.LotId,
			                    100, HorizontalAlignment.Left);
			paginator.LineFinished(lotRec);
			paginator.SeparatorLine(false);
			
			// A fresh totals object is seeded from the prior balance, and each entry adds to it,
			// so the progressive columns run on from the opening figures.
			QtyValueTotals totals = new QtyValueTotals();
			totals.CopyFrom(kartella.PriorTotals);
			
			this.printTransfer(paginator, totals, lotRec.RelatedItem.Dekadika);
			// Adds the lot's opening figures to the grand totals once, before its entries; the
			// entries themselves are added in workOnKartellaEntry.
			this.grandTotals.UpdateBeforePeriod(totals);
			foreach(ItemKartellaEntry entry in kartella.Entries)
			{
				this.workOnKartellaEntry(paginator, lotRec, kartella, entry, totals);
			}
			this.printTotals(paginator, "Σύνολα παρτίδας", totals, lotRec.RelatedItem.Dekadika);
			paginator.SeparatorLine(false);
		}
		
		/// <summary>
		/// Prints one entry as two lines and adds it to both the lot totals and the grand totals.
		/// The entry's signs and column come from its ItemKartellaTxnBehaviour. Entries whose
		/// behaviour is not onKartelles are left out of both the printing and the totals.
		/// </summary>
		private void workOnKartellaEntry(IReportPaginator paginator,
		                                 ItemLotRec lotRec, ItemKartella kartella, ItemKartellaEntry entry,
		                                 QtyValueTotals totals)
		{
			// Settings are read from the lot's own database; this local shadows the field of the
			// same name.
			EmDatabase database = (EmDatabase) lotRec.Table.Database;
			
			//get txn behaviour
			if (!this.behaviourCache.Contains(entry)) 
			{
				// On a cache miss, the transaction definition is loaded from the entry's sub-table
				// by its InvCode and combined with the entry type into a behaviour.
				ArtablRec txnDefinitionRec = (ArtablRec) entry.InvCodeSubTable.LoadRec(entry.InvCode);
				this.behaviourCache.Put(entry, new ItemKartellaTxnBehaviour(entry.EntryType, txnDefinitionRec));
			}
			ItemKartellaTxnBehaviour behaviour = (ItemKartellaTxnBehaviour) this.behaviourCache.Get(entry);
			if (!behaviour.onKartelles) return;

			//signed qty
			decimal qty = entry.Qty * behaviour.qtySign;

			//signed value
			decimal value = entry.ExtPrice * behaviour.valueSign;
			
			//discount
			decimal discount = decimal.Zero;
			// The counterparty stays empty unless the entry is a sale or purchase line whose
			// master record loads.
			string company = string.Empty;
			if (entry.EntryType == ItemKartellaEntryType.Sale
			    || entry.EntryType == ItemKartellaEntryType.Purchase)
			{
				if (entry.Record is SaleLineRec)
				{
					SaleRec sale = ((SaleLineRec) entry.Record).RelatedMaster;
					if (sale != null) company = sale.Company;
				}
				else if (entry.Record is PurchLineRec)
				{
					PurchRec purch = ((PurchLineRec) entry.Record).RelatedMaster;
					if (purch != null) company = purch.Company;
				}
				// The discount is the rounded gross amount minus the line's extended price, signed
				// like the value. For example, qty 4 at price 2.50 with ExtPrice 9.00 gives 10.00
				// - 9.00 = 1.00, which is then multiplied by valueSign.
				discount = (QuarofenMath.Round(entry.Qty * entry.Price, database.CompanySettings.ValueDecimalDigits) - entry.ExtPrice) * behaviour.valueSign;
			}
			// Totals are updated before printing, so the progressive columns on this entry's lines
			// already include it.
			totals.UpdateInPeriod(behaviour.inImportsColumn, qty, value);
			this.grandTotals.UpdateInPeriod(behaviour.inImportsColumn, qty, value);
			// The discount goes to the sales or purchases bucket by entry type; for any other type
			// it is zero anyway.
			decimal salesDiscount = entry.EntryType == ItemKartellaEntryType.Sale ? discount : decimal.Zero;
			decimal purchasesDiscount = entry.EntryType == ItemKartellaEntryType.Purchase ? discount : decimal.Zero;
			totals.UpdateDiscounts(salesDiscount, purchasesDiscount);
			this.grandTotals.UpdateDiscounts(salesDiscount, purchasesDiscount);
			
			paginator.AddDate(entry.InvDate, 8);
			paginator.AddString(entry.GetPrintableId(), 15, HorizontalAlignment.Left);
			paginator.AddString(behaviour.invTitle, 30, HorizontalAlignment.Left);
			// inImportsColumn decides whether the quantity goes in the imports cell or the exports
			// cell; the other cell is left empty to keep the columns aligned.
			if (behaviour.inImportsColumn)
			{
				paginator.AddDecimal(qty, 14, lotRec.RelatedItem.Dekadika);
				paginator.AddEmptyCell(14);
			}
			else
			{
				paginator.AddEmptyCell(14);
				paginator.AddDecimal(qty, 14, lotRec.RelatedItem.Dekadika);
			}
			paginator.AddDecimal(totals.ProgressiveImportsQty, 14, lotRec.RelatedItem.Dekadika);
			paginator.AddDecimal(totals.ProgressiveExportsQty, 14, lotRec.RelatedItem.Dekadika);
			paginator.AddDecimal(totals.ProgressiveQtyBalance, 14, lotRec.RelatedItem.Dekadika);
			// Both lines of the entry are linked to its source record.
			paginator.LineFinished(entry.Record);

			paginator.AddString(company, 25, HorizontalAlignment.Left);
			paginator.AddDecimal(entry.Price, 14, database.CompanySettings.PriceDecimalDigits);
			paginator.AddDecimal(discount, 14, database.CompanySettings.PriceDecimalDigits);
			if (behaviour.inImportsColumn)
			{
				paginator.AddDecimal(value, 14, database.CompanySettings.ValueDecimalDigits);
				paginator.AddEmptyCell(14);
			}
			else
			{
				paginator.AddEmptyCell(14);
				paginator.AddDecimal(value, 14, database.CompanySettings.ValueDecimalDigits);
			}
			paginator.AddDecimal(totals.ProgressiveImportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveExportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.LineFinished(entry.Record);
		}

		/// <summary>
		/// A carried-forward pair of lines with the same cell widths as an entry's two lines,
		/// showing only the progressive quantities, the balance and the progressive values from the
		/// prior totals.
		/// </summary>
		protected void printTransfer(IReportPaginator paginator, QtyValueTotals totals, int qty_decimals)
		{
			paginator.AddEmptyCell(8);
			paginator.AddEmptyCell(15);
			paginator.AddString("Απο μεταφορά", 30, HorizontalAlignment.Left);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddDecimal(totals.ProgressiveImportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveExportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveQtyBalance, 14, qty_decimals);
			paginator.LineFinished(null);
			
			paginator.AddEmptyCell(25);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddEmptyCell(14);
			paginator.AddDecimal(totals.ProgressiveImportsValue, 14, this.database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveExportsValue, 14, this.database.CompanySettings.ValueDecimalDigits);
			paginator.LineFinished(null);
		}
		
		/// <summary>
		/// A two-line totals block: the purchases discount and quantities go on the first line, and
		/// the sales discount and values on the second. qty_decimals is 0 when the caller passes
		/// none.
		/// </summary>
		protected void printTotals(IReportPaginator paginator, string prefix,
		                           QtyValueTotals totals, int qty_decimals = 0)
		{
			paginator.AddEmptyCell(24);
			paginator.AddString(prefix, 15, HorizontalAlignment.Left);
			paginator.AddDecimal(totals.TotalPurchasesDiscount, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.PeriodImportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.PeriodExportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveImportsQty, 14, qty_decimals);
			paginator.AddDecimal(totals.ProgressiveExportsQty, 14, qty_decimals);
			paginator.LineFinished(null);
			
			paginator.AddEmptyCell(24);
			paginator.AddEmptyCell(15);
			paginator.AddDecimal(totals.TotalSalesDiscount, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.PeriodImportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.PeriodExportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveImportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.AddDecimal(totals.ProgressiveExportsValue, 14, database.CompanySettings.ValueDecimalDigits);
			paginator.LineFinished(null);
		}
		#endregion
	}
}
