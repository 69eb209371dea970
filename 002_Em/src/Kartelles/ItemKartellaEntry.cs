/*
 * Wraps one item-ledger line from a SaleLineRec, PurchLineRec, ParagogiRec, ParagogiLineRec,
 * DiakinisiLineRec or CorrectionLineRec. At construction it copies the line's invoice identity,
 * warehouse, quantity, price and extended price into fields, so the getters only return stored
 * values. parse chooses the entry type and the invoice-type subtable from the runtime record type.
 * The constructor flag decides which warehouse side a DiakinisiLineRec stands for, and
 * GetBehaviourHashCode appends the entry type to the base key.
 */
using EvriRio;

namespace Em.Kartelles
{
	public class ItemKartellaEntry : KartellaEntry
	{
		/// <summary>
		/// Stays Sale, with an empty warehouse and zero quantity and prices, when the record
		/// matches none of the six types.
		/// </summary>
		private ItemKartellaEntryType entryType = ItemKartellaEntryType.Sale;		
		private string warehouseCode = string.Empty;

		private decimal qty;
		private decimal price;
		private decimal extPrice;

		/// <summary>
		/// Defaults the flag to false, so a DiakinisiLineRec becomes DiakinisiFrom on its ApXvros
		/// warehouse.
		/// </summary>
		public ItemKartellaEntry(Record rec) : this(rec, false)
		{
		}

		public ItemKartellaEntry(Record rec, bool careAboutDiakinisiTarget) : base(rec)
		{
			this.parse(rec, careAboutDiakinisiTarget);
		}

		public ItemKartellaEntryType EntryType
		{
			get { return this.entryType; }
		}

		protected void parse(EvriRio.Record record, bool careAboutDiakinisiTarget)
		{
			this.companyId = ((EmDatabase)record.Table.Database).Company.Id;
			this.year = ((EmDatabase)record.Table.Database).Year;

			if (record is SaleLineRec)
			{
				SaleLineRec slr = (SaleLineRec) record;

				// Line records take their display id from the related master. When there is no
				// master it stays null, and GetPrintableId falls back to code, series and number.
				if (slr.RelatedMaster != null)
					this.userFriendlyId = slr.RelatedMaster.GetFriendlyIdentification();

				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.SaleTypes;
				// A null InvCode compares below any string in CompareOrdinal, so it gives Sale
				// (and Purchase below).
				this.invCode = slr.InvCode;
				// Invoice codes that sort ordinally after "Ω" are treated as exports
				// instead of ordinary sales.
				this.entryType = (string.CompareOrdinal(this.invCode, "Ω") > 0 ? ItemKartellaEntryType.Export : ItemKartellaEntryType.Sale);
				this.seira = slr.Seira;
				this.invNo = slr.InvNo;
				this.invDate = slr.InvDate;
				this.warehouseCode = slr.ApXvros;

				this.qty = slr.Qty;
				this.price = slr.Price;
				this.extPrice = slr.ExtPrice;
			}
			else if (record is PurchLineRec)
			{
				PurchLineRec plr = (PurchLineRec) record;

				if (plr.RelatedMaster != null)
					this.userFriendlyId = plr.RelatedMaster.GetFriendlyIdentification();

				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.PurchTypes;
				this.invCode = plr.InvCode;
				// The same ordinal rule after "Ω" splits imports from ordinary purchases.
				this.entryType = (string.CompareOrdinal(this.invCode, "Ω") > 0 ? ItemKartellaEntryType.Import : ItemKartellaEntryType.Purchase);
				this.seira = plr.Seira;
				this.invNo = plr.InvNo;
				this.invDate = plr.InvDate;
				this.warehouseCode = plr.ApXvros;

				this.qty = plr.Qty;
				this.price = plr.Price;
				this.extPrice = plr.ExtPrice;
			}
			else if (record is ParagogiRec)
			{
				ParagogiRec par = (ParagogiRec) record;
				this.userFriendlyId = par.GetFriendlyIdentification();

				// The ParagogiRec header becomes ProductionProduct and reads the Par-prefixed
				// quantity and prices, while its lines become ProductionIngredient. Both use
				// ParagogiTypes, so the entry type is what tells their behaviour keys apart.
				this.entryType = ItemKartellaEntryType.ProductionProduct;
						
				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.ParagogiTypes;
				this.invCode = par.InvCode;
				this.seira = par.InvSeira;
				this.invNo = par.InvNo;
				this.invDate = par.InvDate;
				this.warehouseCode = par.ApXvros;

				this.qty = par.ParQty;
				this.price = par.ParPrice;
				this.extPrice = par.ParExtPrice;
			}
			else if (record is ParagogiLineRec)
			{
				ParagogiLineRec ipar = (ParagogiLineRec) record;

				if (ipar.RelatedMaster != null)
					this.userFriendlyId = ipar.RelatedMaster.GetFriendlyIdentification();

				this.entryType = ItemKartellaEntryType.ProductionIngredient;
						
				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.ParagogiTypes;
				this.invCode = ipar.InvCode;
				this.seira = ipar.Seira;
				this.invNo = ipar.InvNo;
				this.invDate = ipar.InvDate;
				this.warehouseCode = ipar.ApXvros;

				this.qty = ipar.Qty;
				this.price = ipar.Price;
				this.extPrice = ipar.ExtPrice;
			}
			else if (record is DiakinisiLineRec)
			{
				DiakinisiLineRec dr = (DiakinisiLineRec) record;

				if (dr.RelatedMaster != null)
					this.userFriendlyId = dr.RelatedMaster.GetFriendlyIdentification();

				// With the flag set the entry takes the DiakinisiTo type and the DiakApXvros
				// warehouse; otherwise it takes DiakinisiFrom and ApXvros. Type and warehouse
				// always switch together.
				this.entryType = (careAboutDiakinisiTarget ?
					ItemKartellaEntryType.DiakinisiTo : ItemKartellaEntryType.DiakinisiFrom);
						
				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.DiakinisiTypes;
				this.invCode = dr.InvCode;
				this.seira = dr.Seira;
				this.invNo = dr.InvNo;
				this.invDate = dr.InvDate;
				this.warehouseCode = (careAboutDiakinisiTarget ? dr.DiakApXvros : dr.ApXvros);

				this.qty = dr.Qty;
				this.price = dr.Price;
				this.extPrice = dr.ExtPrice;
			}
			else if (record is CorrectionLineRec)
			{
				CorrectionLineRec cr = (CorrectionLineRec) record;

				if (cr.RelatedMaster != null)
					this.userFriendlyId = cr.RelatedMaster.GetFriendlyIdentification();

				this.entryType = ItemKartellaEntryType.Correction;
						
				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.CorrectionTypes;
				this.invCode = cr.InvCode;
				this.seira = cr.Seira;
				this.invNo = cr.InvNo;
				this.invDate = cr.InvDate;
				this.warehouseCode = cr.ApXvros;

				this.qty = cr.Qty;
				this.price = cr.Price;
				this.extPrice = cr.ExtPrice;
			}
		}

		public string WarehouseCode
		{
			get { return this.warehouseCode; }
		}

		public decimal Qty
		{
			get { return qty; }
		}

		public decimal Price
		{
			get { return price; }
		}

		public decimal ExtPrice
		{
			get { return extPrice; }
		}

		public override string GetBehaviourHashCode()
		{
			// The suffix separates DiakinisiTo from DiakinisiFrom, and ProductionProduct from
			// ProductionIngredient, which can share both subtable and invoice code.
			return base.GetBehaviourHashCode() + "-" + this.EntryType.ToString();
		}
	}
}
