/*
 * Turns a payment row into a typed record that posts to a vendor and, when an account is set, to
 * that account. PersonCode maps to VENDNO, so person-generic code reads the vendor column. Post
 * checks the payment type first, posts the full total to the vendor, posts the cash part to the
 * account, then refreshes the status of each instrument referenced by a line.
 */
using System;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;

namespace Em
{
	public class PaymentRec : IncomePaymentBaseRec
    {
        public PaymentRec(Table table)
			: base(table)
		{
			this.Clear();
		}

        public override Pin InvCodePin { get { return Pin.PaymentTypes; } }
        public override string GreekCaptionSingular { get { return "Πληρωμή"; } }
        public override string GreekCaptionPlural { get { return "Πληρωμές"; } }
        public override string PrintFormsPrefix { get { return "PLR"; } }
        /// <summary>
        /// Redirects the base PersonCode to VENDNO, so setting either one writes the same column.
        /// </summary>
        public override string PersonCode { get { return VendNo; } set { VendNo = value; } }

        public string VendNo { get { return strField("VENDNO"); } set { setField("VENDNO", value); } }

        public PaymentTypeArtablRec RelatedInvCode
        {
            get { return (PaymentTypeArtablRec)getRelatedModel("invcode"); }
        }

        #region Generic Record Functions
        
        public override string GetFriendlyIdentification()
        {
        	string result = string.Empty;
        	if (RelatedInvCode != null && RelatedInvCode.Abbreviation.Trim().Length > 0) 
        	{
        		result += RelatedInvCode.Abbreviation.Trim();
        	}
        	else 
        	{
        		result += this.InvCode;
        	}
			result += " " + EmLogic.GetSeiraStr(this.InvSeira) + "-" + this.InvNo.ToString();
			return result;
		}
        #endregion

        /// <summary>
        /// Throws before any posting when the payment type is not found, so no partial posting
        /// happens in that case.
        /// </summary>
        public override void Post(bool forwards)
        {
            QuarofenLog.Info("Posting Payment " + InvCode + "-" + Cv.ToString(InvNo) + " " + (forwards ? "forwards" : "backwards"), null);
            if (RelatedInvCode == null) { throw new Exception("Ο κωδικός παρ/κού \"" + InvCode + "\" δεν βρέθηκε"); }

            // Posts as a vendor, using TotalAmount both with and without tax; sign and update flag
            // come from the type record.
            new PersonPostingStrategy((EmDatabase)table.Database)
            {
                IsCustomer = false,
                PersonCode = VendNo,
                TxnDate = InvDate,
                TxnAmountWithTax = TotalAmount,
                TxnAmountWithoutTax = TotalAmount,
                YpoloipoColumnSign = RelatedInvCode.PersonPostingSign,
                UpdateYpoloipoColumn = RelatedInvCode.PersonPostingUpdate,
                YpoloipoColumnIsXrevsi = true
            }.Run(forwards);

            // The account posting is skipped when AccountNo is empty and uses only CashAmount,
            // e.g. total 1000 with cash 400 posts 1000 to the vendor and 400 to the account.
            if (AccountNo.Length > 0)
            {
                new AccountPostingStrategy((EmDatabase)table.Database)
                {
                    Account = AccountNo,
                    TxnDate = InvDate,
                    TxnAmount = CashAmount,
                    IsXrevsi = RelatedInvCode.AccountPostingIsXreosi,
                    AccountSign = RelatedInvCode.AccountPostingSign,
                    UpdateAccount = RelatedInvCode.AccountPostingUpdate
                }.Run(forwards);
            }

            // Runs after both postings and only when the "Lines" property exists; lines without a
            // resolved instrument are passed over.
            if (PropertyExists("Lines"))
            {
                foreach (AxiogrLineRec rec in RelatedModelList("Lines"))
                {
                    if (rec.RelatedAxiogr != null) { rec.RelatedAxiogr.UpdateYourStatus(); }
                }
            }
        }
    }
}
