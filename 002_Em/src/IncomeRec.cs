/*
 * Represents one customer receipt and posts it to the ledgers. Post first checks that the
 * receipt's transaction type exists. It then hands the customer side to a person posting strategy,
 * and the cash side to an account posting strategy when an account is set. Last, it asks each
 * linked security document to refresh its status. The related type record, reached through the
 * "invcode" relation, supplies the signs and update flags for both postings, while ToTabletXmlNode
 * and GetFriendlyIdentification expose the same header fields for export and display.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.XML;
using Em.Artabl.Records;
using Em.Strategies;

namespace Em
{	
	public class IncomeRec : IncomePaymentBaseRec
	{
		// Constructors
		public IncomeRec(Table table) : base(table)
		{
			// Resets the field values right after base construction.
			this.Clear();
		}

		// ==================================================================================================
		//  Overridden abstract methods
		// ==================================================================================================
		public override Artabl.Pin InvCodePin { get { return Em.Artabl.Pin.IncomeTypes; } }
		public override string GreekCaptionSingular{ get { return "Είσπραξη"; } }
		public override string GreekCaptionPlural { get { return "Εισπράξεις"; } }
		public override string PrintFormsPrefix { get { return "EIS"; } }

		/// <summary>
		/// Maps the base class's generic person code onto the customer number, so shared code that
		/// reads or writes PersonCode works on CUSTNO.
		/// </summary>
		public override string PersonCode  { get { return this.CustNo; } set { this.CustNo = value; } }
		
		public string CustNo { get { return strField("CUSTNO"); } set { setField("CUSTNO", value); } }
		// ==================================================================================================
		//  End: Overridden abstract methods
		// ==================================================================================================

		// ==================================================================================================
		//  Related models
		// ==================================================================================================
        public IncomeTypeArtablRec RelatedInvCode { get { return (IncomeTypeArtablRec)this.getRelatedModel("invcode"); } }
		// ==================================================================================================
		//  End: Related models
		// ==================================================================================================
		
		public override string GetFriendlyIdentification()
		{
			string result = string.Empty;
			
			// Prefers the type's trimmed abbreviation; a missing type record or a blank
			// abbreviation falls back to the raw code.
			if (this.RelatedInvCode != null && this.RelatedInvCode.Abbreviation.Trim().Length > 0)
				result += this.RelatedInvCode.Abbreviation.Trim();
			else
				result += this.InvCode;

			// For abbreviation AB and number 17 the result is AB, a space, the series text from
			// EmLogic, a dash and 17.
			result = result + " " + EmLogic.GetSeiraStr(this.InvSeira) + "-" + this.InvNo.ToString();

			return result;
		}

		// Post the record to karteles
		//
		public override void Post(bool forwards)
		{
			QuarofenLog.Info("Posting Income " + this.InvCode + "-" + this.InvNo.ToString() + " "
			              + (forwards ? "forwards" : "backwards"));
			
			// Throws before either strategy runs, so this call changes no ledger when the type is
			// missing.
			if (this.RelatedInvCode == null)
			{
				throw new Exception("Ο κωδικός παρ/κού \"" + this.InvCode + "\" δεν βρέθηκε");
			}
			
			PersonPostingStrategy pp = new PersonPostingStrategy((EmDatabase) this.table.Database);
			pp.IsCustomer = true;
			pp.PersonCode = this.CustNo;
			pp.TxnDate = this.InvDate;
			
			// Both amounts are the receipt total, so the customer posting separates no tax
			// portion.
			pp.TxnAmountWithTax = this.TotalAmount;
			pp.TxnAmountWithoutTax = this.TotalAmount;
			
			// The customer side's sign and update flag come from the transaction type, and it is
			// never treated as a debit column.
			pp.YpoloipoColumnSign = this.RelatedInvCode.PersonPostingSign;
			pp.UpdateYpoloipoColumn = this.RelatedInvCode.PersonPostingUpdate;
			pp.YpoloipoColumnIsXrevsi = false;
			pp.Run(forwards);
			
			// The account side runs only when an account is given, and it posts the cash amount
			// rather than the total.
			if (this.AccountNo.Length > 0)
			{
				AccountPostingStrategy ap = new AccountPostingStrategy((EmDatabase) this.table.Database);
				ap.Account = this.AccountNo;
				ap.TxnDate = this.InvDate;
			    ap.TxnAmount = this.CashAmount;
			    ap.IsXrevsi = this.RelatedInvCode.AccountPostingIsXreosi;
			    ap.AccountSign = this.RelatedInvCode.AccountPostingSign;
			    ap.UpdateAccount = this.RelatedInvCode.AccountPostingUpdate;
			    ap.Run(forwards);
			}
			
			// Runs after both postings; each line whose security document is found asks that
			// document to recompute its own status.
			if (this.PropertyExists("Lines"))
			{
				foreach (AxiogrLineRec axLine in this.RelatedModelList("Lines"))
				{
					if (axLine.RelatedAxiogr != null)
						axLine.RelatedAxiogr.UpdateYourStatus();
				}
			}
		}

		public override Node ToTabletXmlNode(string tagName)
		{
			var node = new Node(tagName);
			
			// Attribute names differ from the column names (custcode for CUSTNO); amounts go
			// through Cv.ToString and the date through ToSqlDate.
			node.SetAttribute("invcode", this.InvCode);
			node.SetAttribute("seira", this.InvSeira.ToString());
			node.SetAttribute("invno", this.InvNo.ToString());
			
			node.SetAttribute("custcode", this.CustNo);
			node.SetAttribute("company", this.Company);
			node.SetAttribute("date", this.InvDate.ToSqlDate());
			
			node.SetAttribute("cash_amount", Cv.ToString(this.CashAmount));
			node.SetAttribute("axiogr_amount", Cv.ToString(this.AxiogrAmount));
			node.SetAttribute("total_amount", Cv.ToString(this.TotalAmount));
			
			node.SetAttribute("reference", this.Reference);
			node.SetAttribute("reference2", this.Reference2);
			
			return node;
		}
	}
}
