/*
 * Wraps one person-ledger record, a SaleRec, PurchRec, IncomeRec or PaymentRec, and fills the
 * common invoice fields and the entry type from its runtime type. The getters read the record's
 * columns, choosing by entry type: sales and purchases read invoice columns. Incomes and payments
 * read cash columns and also supply an end date and a reference.
 */
using System;
using EvriRio;

namespace Em.Kartelles
{
	public class PersonKartellaEntry : KartellaEntry
	{
		/// <summary>
		/// Stays Sale when the record matches none of the four types, so the getters then read the
		/// sale columns.
		/// </summary>
		private PersonKartellaEntryType entryType = PersonKartellaEntryType.Sale;

		public PersonKartellaEntry(Record rec) : base(rec)
		{
			this.parse(rec);
		}

		public PersonKartellaEntryType EntryType
		{
			get { return this.entryType; }
		}

		protected void parse(EvriRio.Record record)
		{
			this.companyId = ((EmDatabase)record.Table.Database).Company.Id;
			this.year = ((EmDatabase)record.Table.Database).Year;

			if (record is SaleRec)
			{
				this.userFriendlyId = ((SaleRec)record).GetFriendlyIdentification();
				this.entryType = PersonKartellaEntryType.Sale;
				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.SaleTypes;
				this.invCode = ((SaleRec)record).InvCode;
				this.seira = ((SaleRec)record).InvSeira;
				this.invNo = ((SaleRec)record).InvNo;
				this.invDate = ((SaleRec)record).InvDate;
			}
			else if (record is PurchRec)
			{
				this.userFriendlyId = ((PurchRec)record).GetFriendlyIdentification();
				this.entryType = PersonKartellaEntryType.Purchase;
				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.PurchTypes;
				this.invCode = ((PurchRec)record).InvCode;
				this.seira = ((PurchRec)record).InvSeira;
				this.invNo = ((PurchRec)record).InvNo;
				this.invDate = ((PurchRec)record).InvDate;
			}
			else if (record is IncomeRec)
			{
				this.userFriendlyId = ((IncomeRec)record).GetFriendlyIdentification();
				this.entryType = PersonKartellaEntryType.Income;
				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.IncomeTypes;
				this.invCode = ((IncomeRec)record).InvCode;
				this.seira = ((IncomeRec)record).InvSeira;
				this.invNo = ((IncomeRec)record).InvNo;
				this.invDate = ((IncomeRec)record).InvDate;
			}
			else if (record is PaymentRec)
			{
				this.userFriendlyId = ((PaymentRec)record).GetFriendlyIdentification();
				this.entryType = PersonKartellaEntryType.Payment;
				this.invCodeSubTable = ((EmDatabase)record.Table.Database).Artabl.PaymentTypes;
				this.invCode = ((PaymentRec)record).InvCode;
				this.seira = ((PaymentRec)record).InvSeira;
				this.invNo = ((PaymentRec)record).InvNo;
				this.invDate = ((PaymentRec)record).InvDate;
			}
		}

		public string PersonCode
		{
			get
			{
				// Sales and incomes read the CUSTNO column; purchases and payments read VENDNO.
				if (this.entryType == PersonKartellaEntryType.Sale || this.entryType == PersonKartellaEntryType.Income)
				{
					return Cv.ToString(this.record["CUSTNO"]);
				}
				else
				{
					return Cv.ToString(this.record["VENDNO"]);
				}
			}
		}

		public string PersonCompany
		{
			get { return Cv.ToString(this.record["COMPANY"]); }
		}

		public DateTime EndDate
		{
			get
			{
				// Sales and purchases have no ENDDATE read, so they report DateTime.MinValue.
				if (this.entryType == PersonKartellaEntryType.Sale || this.entryType == PersonKartellaEntryType.Purchase)
				{
					return DateTime.MinValue;
				}
				else
				{
					return Cv.ToDateTime(this.record["ENDDATE"]);
				}
			}
		}

		public decimal Amount
		{
			get
			{
				// INVAMT for sales and purchases, TOTAL_AMOUNT for incomes and payments.
				if (this.entryType == PersonKartellaEntryType.Sale || this.entryType == PersonKartellaEntryType.Purchase)
				{
					return Cv.ToDecimal(this.record["INVAMT"]);
				}
				else
				{
					return Cv.ToDecimal(this.record["TOTAL_AMOUNT"]);
				}
			}
		}

		public string CashReference
		{
			get
			{
				// Only incomes and payments read the REFERENCE column.
				if (this.entryType == PersonKartellaEntryType.Sale || this.entryType == PersonKartellaEntryType.Purchase) { return string.Empty; }
				return Cv.ToString(this.record["REFERENCE"]);
			}
		}

		public override string GetBehaviourHashCode()
		{
			return base.GetBehaviourHashCode() + "-" + this.EntryType.ToString();
		}
	}
}
