/*
 * Builds one text line of invoice identity and totals, in one of two semicolon-separated layouts
 * chosen by EsdType. Callers fill the public fields and then call GetEline. GetEline looks up the
 * invoice type code in InvoiceTypeFactory.Codes to pick the sign applied to every amount; for a
 * reversing type it uses the voided invoice's type instead. It then hands the code and sign to the
 * matching builder. Both builders format amounts through amount, which shares the
 * culture-independent format prepared in the constructor.
 */
using System;
using System.Text;

namespace EvriRio.Gsis
{
    public class ElineData
    {
        public string IssuerAfm = string.Empty;
        public string PersonAfm = string.Empty;
        public string EafdssSerialNum = string.Empty;
        public string PersonCardNumber = string.Empty;
        public string DateAndTime = string.Empty;
        public string DaySignaturesNum = string.Empty;
        public string TotalSignaturesNum = string.Empty;
        public string ZNumber = string.Empty;
        public String InvoiceType = string.Empty;
        public String TheorisiSeries = string.Empty;
        public int InvoiceNumber;
        /// <summary>
        /// ValuesSum holds five totals and VatSum holds four. The builders read exactly indices 0-4
        /// and 0-3, so assigning a shorter array to either public field throws
        /// IndexOutOfRangeException during GetEline.
        /// </summary>
        public decimal[] ValuesSum = new decimal[5];
        public decimal[] VatSum = new decimal[4];
        public decimal InvoiceAmount;
        public string CurrencyCode = "0";
        public string DigitalSignature = string.Empty;
        public int VoidedInvoiceNumber;
        public string VoidedInvoiceType = string.Empty;
        public string VoidedInvoiceSeries = string.Empty;
        public string TaxExemptionReason = string.Empty;
        public decimal TaxExemptionAmount;
        public string EsdType = string.Empty;

        /// <summary>
        /// A fixed NumberFormatInfo keeps amounts as '.'-separated numbers with no grouping,
        /// whatever the machine's culture is.
        /// </summary>
        private System.Globalization.NumberFormatInfo numberFormat;

        public ElineData()
        {
            prepareNumberFormat();
        }

        public string GetEline()
        {
            string invCode = this.InvoiceType;
            InvoiceType invType;
            InvoiceSign sign;
            // If the code is not a key in Codes, invType stays null and the sign becomes Zero, so
            // every amount prints as 0.00.
            int invCodeInt = Cv.ToInteger(invCode.Trim());
            invType = null;
            if (InvoiceTypeFactory.Codes.ContainsKey(invCodeInt))
                invType = InvoiceTypeFactory.Codes[invCodeInt];
            if (invType == null)
                sign = InvoiceSign.Zero;
            else
                sign = invType.Sign;
            // A reversing type takes the opposite of the voided invoice's sign. If the voided type
            // is Plus, the sign becomes Minus, so a stored 12.50 prints as -12.50. An unknown
            // voided type, or any sign other than Plus or Minus, gives Zero.
            if (sign == InvoiceSign.InverseOfCanceledInvoice)
            {
                //Εδώ δεν το ακυρώνουμε αλλα το επιστρέφουμε
                InvoiceType t = null;
                int voidedCodeInt = Cv.ToInteger(this.VoidedInvoiceType);
                if (InvoiceTypeFactory.Codes.ContainsKey(voidedCodeInt))
                    t = InvoiceTypeFactory.Codes[voidedCodeInt];
                if (t == null)
                    sign = InvoiceSign.Zero;
                else if (t.Sign == InvoiceSign.Plus)
                    sign = InvoiceSign.Minus;
                else if (t.Sign == InvoiceSign.Minus)
                    sign = InvoiceSign.Plus;
                else
                    sign = InvoiceSign.Zero;
            }
            // The comparison is exact and case-sensitive, and any other EsdType returns an empty
            // string.
            if (this.EsdType == "ELZAB")
                return getElineForFmuPunto(invCode, sign);
            else if (this.EsdType == "SYNTHEX")
                return getElineForSynthexA(invCode, sign);
            else
                return "";
        }

        /// <summary>
        /// Produces the layout wrapped in "[[" and "]]": person AFM, card number, type code,
        /// series, number, five values, four VATs, total and currency. Fields are joined by ';'
        /// with no escaping, so a ';' inside any text field shifts every following field.
        /// </summary>
        private string getElineForFmuPunto(string gsisInvCode, InvoiceSign sign)
        {
            string theorisi_series = this.TheorisiSeries;
            // The voided invoice reference is packed into the series field with '#'. For example,
            // series "A", voided type "173", number 42 and voided series "B" give "A#173#42#B".
            if (this.VoidedInvoiceType != string.Empty)
            {
                theorisi_series += '#' + this.VoidedInvoiceType;
                theorisi_series += '#' + this.VoidedInvoiceNumber.ToString().Trim();
                theorisi_series += '#' + this.VoidedInvoiceSeries;
            }

            StringBuilder bld = new StringBuilder();
            bld.Append("[[");
            bld.Append(this.PersonAfm); //AFM 9 chars
            bld.Append(';');
            bld.Append(this.PersonCardNumber);
            bld.Append(';');
            bld.Append(gsisInvCode); //TYPE
            // The exemption suffix "#reason$amount" is added only when the reason is non-empty and
            // the amount is non-zero. Its amount is signed like all the others.
            if (this.TaxExemptionReason.Length > 0 && this.TaxExemptionAmount != decimal.Zero)
            {
                bld.Append('#');
                bld.Append(this.TaxExemptionReason);
                bld.Append('$');
                bld.Append(amount(this.TaxExemptionAmount, sign));
            }
            bld.Append(';');
            bld.Append(theorisi_series); //ANAF/DIAKON
            bld.Append(';');
            bld.Append(this.InvoiceNumber.ToString()); //NUM
            bld.Append(';');
            for (int i = 0; i < 5; i++)
            {
                bld.Append(amount(this.ValuesSum[i], sign));
                bld.Append(';');
            }
            for (int i = 0; i < 4; i++)
            {
                bld.Append(amount(this.VatSum[i], sign));
                bld.Append(';');
            }

            bld.Append(amount(this.InvoiceAmount, sign)); //PARAST
            bld.Append(';');
            bld.Append(this.CurrencyCode);
            bld.Append("]]");
            return bld.ToString();
        }

        /// <summary>
        /// Unwrapped layout that starts with the issuer AFM and date/time and gives the exemption
        /// reason its own field. That gives 20 fields, or 23 when VoidedInvoiceType is set, because
        /// the voided type, number and series are then added as three trailing fields.
        /// </summary>
        private string getElineForSynthexA(string gsisInvCode, InvoiceSign sign)
        {
            StringBuilder bld = new StringBuilder();
            bld.Append(this.IssuerAfm);
            bld.Append(';');
            bld.Append(this.PersonAfm); //AFM 9 chars
            bld.Append(';');
            bld.Append(this.PersonCardNumber);
            bld.Append(';');
            bld.Append(this.DateAndTime);
            bld.Append(';');
            bld.Append(gsisInvCode); //TYPE
            bld.Append(';');
            bld.Append(this.TheorisiSeries); //ANAF/DIAKON
            bld.Append(';');
            bld.Append(this.InvoiceNumber.ToString()); //NUM
            bld.Append(';');
            bld.Append(this.TaxExemptionReason);
            bld.Append(';');
            // Keeps a field position that is always written empty.
            bld.Append(string.Empty);
            bld.Append(';');
            for (int i = 0; i < 5; i++)
            {
                bld.Append(amount(this.ValuesSum[i], sign));
                bld.Append(';');
            }
            for (int i = 0; i < 4; i++)
            {
                bld.Append(amount(this.VatSum[i], sign));
                bld.Append(';');
            }

            bld.Append(amount(this.InvoiceAmount, sign)); //PARAST
            bld.Append(';');
            bld.Append(this.CurrencyCode);
            if (this.VoidedInvoiceType != string.Empty)
            {
                bld.Append(';');
                bld.Append(this.VoidedInvoiceType);
                bld.Append(';');
                bld.Append(this.VoidedInvoiceNumber.ToString().Trim());
                bld.Append(';');
                bld.Append(this.VoidedInvoiceSeries);
            }
            return bld.ToString();
        }

        /// <summary>
        /// With NumberDecimalDigits set to 2, the "F" format used in amount gives two decimals. For
        /// example, -1234.5 becomes "-1234.50", with no thousands separator.
        /// </summary>
        private void prepareNumberFormat()
        {
            this.numberFormat = new System.Globalization.NumberFormatInfo();
            this.numberFormat.NumberDecimalDigits = 2;
            this.numberFormat.NumberDecimalSeparator = ".";
            this.numberFormat.NumberGroupSeparator = "";
            this.numberFormat.NumberGroupSizes = new int[0];
            this.numberFormat.NumberNegativePattern = 1;
            this.numberFormat.NegativeSign = "-";
        }

        /// <summary>
        /// The amount's own sign is discarded: Plus forces a positive value and Minus a negative
        /// one, so -7.45 under Plus prints "7.45". Zero prints 0.00 for any input. Any other sign
        /// value leaves the amount as stored.
        /// </summary>
        private string amount(decimal amount, InvoiceSign sign)
        {
            if (amount == decimal.Zero)
                return "0.00";
            else if (sign == InvoiceSign.Zero)
                amount = 0;
            else if (sign == InvoiceSign.Plus)
                amount = Math.Abs(amount);
            else if (sign == InvoiceSign.Minus)
                amount = Math.Abs(amount) * -1;
            return amount.ToString("F", this.numberFormat);
        }
    }
}
