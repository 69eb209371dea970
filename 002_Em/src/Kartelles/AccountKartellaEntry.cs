/*
 * Wraps one account-ledger record and, from its runtime record type, fills the common invoice
 * fields of KartellaEntry and picks an entry type and an invoice-type subtable. The getters then
 * read the record's own columns, choosing the column by entry type, and GetBehaviourHashCode
 * appends that type to the base key.
 */
using EvriRio;

namespace Em.Kartelles
{
	public class AccountKartellaEntry : KartellaEntry
	{
		/// <summary>
		/// Stays Income when the record matches none of the four types in parse; the invoice fields
		/// then stay unset.
		/// </summary>
		private AccountKartellaEntryType entryType = AccountKartellaEntryType.Income;

		public AccountKartellaEntry(Record record) : base(record)
		{
			this.parse(record);
		}

		public AccountKartellaEntryType EntryType
		{
			get { return this.entryType; }
		}

		/// <summary>
		/// Company and year come from the record's database for every record; only the branches
		/// below depend on the record type.
		/// </summary>
		private void parse(EvriRio.Record record)
		{
			EmDatabase database = (EmDatabase) record.Table.Database;
			this.companyId = database.Company.Id;
			this.year = database.Year;

			if (record is IncomeRec)
			{
				this.userFriendlyId = ((IncomeRec) record).GetFriendlyIdentification();
				this.entryType = AccountKartellaEntryType.Income;
				this.invCodeSubTable = database.Artabl.IncomeTypes;
				this.invCode = ((IncomeRec) record).InvCode;
				this.seira = ((IncomeRec) record).InvSeira;
				this.invNo = ((IncomeRec) record).InvNo;
				this.invDate = ((IncomeRec) record).InvDate;
			}
			else if (record is PaymentRec)
			{
				this.userFriendlyId = ((PaymentRec) record).GetFriendlyIdentification();
				this.entryType = AccountKartellaEntryType.Payment;
				this.invCodeSubTable = database.Artabl.PaymentTypes;
				this.invCode = ((PaymentRec) record).InvCode;
				this.seira = ((PaymentRec) record).InvSeira;
				this.invNo = ((PaymentRec) record).InvNo;
				this.invDate = ((PaymentRec) record).InvDate;
			}
			else if (record is EcoTransactionRec)
			{
				this.userFriendlyId = ((EcoTransactionRec) record).GetFriendlyIdentification();
				this.entryType = AccountKartellaEntryType.EconomicTxn;
				this.invCodeSubTable = database.Artabl.EcoTxnTypes;
				this.invCode = ((EcoTransactionRec) record).InvCode;
				this.seira = ((EcoTransactionRec) record).InvSeira;
				this.invNo = ((EcoTransactionRec) record).InvNo;
				this.invDate = ((EcoTransactionRec) record).InvDate;
			}
			else if (record is AxiogrTxnRec)
			{
				this.userFriendlyId = ((AxiogrTxnRec) record).GetFriendlyIdentification();
				this.entryType = AccountKartellaEntryType.AxiogrTxn;
				this.invCodeSubTable = database.Artabl.AxiogrTxnTypes;
				this.invCode = ((AxiogrTxnRec) record).InvCode;
				this.seira = ((AxiogrTxnRec) record).InvSeira;
				this.invNo = ((AxiogrTxnRec) record).InvNo;
				this.invDate = ((AxiogrTxnRec) record).InvDate;
			}
		}

		public string AcntNo
		{
			get { return Cv.ToString(this.record["ACNTNO"]); }
		}

		public string AcntCompany
		{
			get
			{
				// Only AxiogrTxn and EconomicTxn entries read the COMPANY column; cash entries
				// give an empty string.
				if (this.entryType == AccountKartellaEntryType.AxiogrTxn || 
					this.entryType == AccountKartellaEntryType.EconomicTxn)
				{
					return Cv.ToString(this.record["COMPANY"]);
				}

				return string.Empty;
			}
		}

		public decimal Amount
		{
			get
			{
				// Income and Payment read CASH_AMOUNT, AxiogrTxn reads INVAMT, and EconomicTxn
				// falls through to AMOUNT.
				if (this.entryType == AccountKartellaEntryType.Income || 
					this.entryType == AccountKartellaEntryType.Payment)
				{
					return Cv.ToDecimal(this.record["CASH_AMOUNT"]);
				}
				else if (this.EntryType == AccountKartellaEntryType.AxiogrTxn)
				{
					return Cv.ToDecimal(this.record["INVAMT"]);
				}

				return Cv.ToDecimal(this.record["AMOUNT"]);
			}
		}

		public string CashReference
		{
			get { return Cv.ToString(this.record["REFERENCE"]); }
		}

		public override string GetBehaviourHashCode()
		{
			// Appending the entry type keeps apart entries that match on company, year, subtable
			// and invoice code but differ in type.
			return base.GetBehaviourHashCode() + "-" + this.EntryType.ToString();
		}
	}
}
