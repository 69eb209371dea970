/*
 * Turns one transaction line record into a ledger entry carrying type, document identity, date,
 * warehouse, quantity and prices. The constructor passes the record to the base class and then to
 * parse, which picks a branch by the record's runtime class and fills both inherited fields and
 * its own. For records of any other class, parse sets only company and year. Behaviour keys append
 * the entry type, so entries with the same base key but a different type get separate cache slots.
 */
namespace Em.Kartelles
{
	public class FifoKartellaEntry : KartellaEntry
	{

		#region Private
		ItemKartellaEntryType entryType;
		decimal qty;
		decimal price;
		decimal extPrice;

		/// <summary>
		/// Reads the line without regard to the transfer target.
		/// </summary>
		public FifoKartellaEntry(EvriRio.Record rec)
			: this(rec, false)
		{

		}

		/// <summary>
		/// Stays empty unless parse recognises the record class.
		/// </summary>
		string warehouseCode = string.Empty;
		#endregion

		public FifoKartellaEntry(EvriRio.Record rec, bool careAboutDiakinisiTarget)
			: base(rec)
		{
			parse(rec, careAboutDiakinisiTarget);
		}

		public ItemKartellaEntryType EntryType { get { return entryType; } }

		/// <summary>
		/// Company and year come from the record's owning database, which must be an EmDatabase or
		/// the cast throws.
		/// </summary>
		protected void parse(EvriRio.Record record, bool careAboutDiakinisiTarget)
		{
			companyId = ((EmDatabase)record.Table.Database).Company.Id;
			year = ((EmDatabase)record.Table.Database).Year;

			if (record is SaleLineRec)
			{
				SaleLineRec sl = (SaleLineRec)record;

				if (sl.RelatedMaster != null)
				{
					userFriendlyId = sl.RelatedMaster.GetFriendlyIdentification();
				}

				invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.SaleTypes;

				invCode = sl.InvCode;
				// Ordinal comparison orders codes by UTF-16 values. A code that sorts after "Ω",
				// such as "Ω" followed by more characters, counts as an export, and "Ω" alone
				// counts as a sale. Purchases use the same split for imports.
				entryType = string.CompareOrdinal(invCode, "Ω") > 0 ? ItemKartellaEntryType.Export : ItemKartellaEntryType.Sale;
				seira = sl.Seira;
				invNo = sl.InvNo;
				invDate = sl.InvDate;
				warehouseCode = sl.ApXvros;
				qty = sl.Qty;
				price = sl.Price;
				extPrice = sl.ExtPrice;
			}

			else if (record is PurchLineRec)
			{
				PurchLineRec pl = (PurchLineRec)record;

				if (pl.RelatedMaster != null)
				{
					userFriendlyId = pl.RelatedMaster.GetFriendlyIdentification();
				}

				invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.PurchTypes;

				invCode = pl.InvCode;
				entryType = string.CompareOrdinal(invCode, "Ω") > 0 ? ItemKartellaEntryType.Import : ItemKartellaEntryType.Purchase;
				seira = pl.Seira;
				invNo = pl.InvNo;
				invDate = pl.InvDate;
				warehouseCode = pl.ApXvros;
				qty = pl.Qty;
				price = pl.Price;
				extPrice = pl.ExtPrice;
			}

			else if (record is ParagogiRec)
			{
				// Production headers identify themselves rather than a related master, and they
				// read the ParQty, ParPrice and ParExtPrice fields.
				ParagogiRec pm0 = (ParagogiRec)record;

				userFriendlyId = pm0.GetFriendlyIdentification();
				entryType = ItemKartellaEntryType.ProductionProduct;
				invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.ParagogiTypes;

				invCode = pm0.InvCode;
				seira = pm0.InvSeira;
				invNo = pm0.InvNo;
				invDate = pm0.InvDate;
				warehouseCode = pm0.ApXvros;
				qty = pm0.ParQty;
				price = pm0.ParPrice;
				extPrice = pm0.ParExtPrice;
			}

			else if (record is ParagogiLineRec)
			{
				ParagogiLineRec pm1 = (ParagogiLineRec)record;

				if (pm1.RelatedMaster != null)
				{
					userFriendlyId = pm1.RelatedMaster.GetFriendlyIdentification();
				}

				entryType = ItemKartellaEntryType.ProductionIngredient;
				invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.ParagogiTypes;

				invCode = pm1.InvCode;
				seira = pm1.Seira;
				invNo = pm1.InvNo;
				invDate = pm1.InvDate;
				warehouseCode = pm1.ApXvros;
				qty = pm1.Qty;
				price = pm1.Price;
				extPrice = pm1.ExtPrice;
			}

			else if (record is DiakinisiLineRec)
			{
				DiakinisiLineRec dl = (DiakinisiLineRec)record;

				if (dl.RelatedMaster != null)
				{
					userFriendlyId = dl.RelatedMaster.GetFriendlyIdentification();
				}

				// The flag set by loadEntriesFromTable decides both the direction and the
				// warehouse column kept: DiakApXvros for the target, ApXvros for the source.
				entryType = careAboutDiakinisiTarget ? ItemKartellaEntryType.DiakinisiTo : ItemKartellaEntryType.DiakinisiFrom;
				invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.DiakinisiTypes;

				invCode = dl.InvCode;
				seira = dl.Seira;
				invNo = dl.InvNo;
				invDate = dl.InvDate;
				warehouseCode = careAboutDiakinisiTarget ? dl.DiakApXvros : dl.ApXvros;
				qty = dl.Qty;
				price = dl.Price;
				extPrice = dl.ExtPrice;
			}

			else if (record is CorrectionLineRec)
			{
				CorrectionLineRec cl = (CorrectionLineRec)record;

				if (cl.RelatedMaster != null)
				{
					userFriendlyId = cl.RelatedMaster.GetFriendlyIdentification();
				}

				entryType = ItemKartellaEntryType.Correction;
				invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.CorrectionTypes;

				invCode = cl.InvCode;
				seira = cl.Seira;
				invNo = cl.InvNo;
				invDate = cl.InvDate;
				warehouseCode = cl.ApXvros;
				qty = cl.Qty;
				price = cl.Price;
				extPrice = cl.ExtPrice;
			}

		}

		public string WarehouseCode { get { return warehouseCode; } }
		public decimal Qty { get { return qty; } }
		public decimal Price { get { return price; } }
		public decimal ExtPrice { get { return extPrice; } }

		/// <summary>
		/// Keeps transfer-in and transfer-out behaviours apart, since they read different parameter
		/// strings of the same type record.
		/// </summary>
		public override string GetBehaviourHashCode()
		{
			return base.GetBehaviourHashCode() + "-" + EntryType.ToString();
		}

	}

}
