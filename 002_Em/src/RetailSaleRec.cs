/*
 * Represents a retail sale header keyed by register and invoice number. It owns its lines through
 * master-detail hooks that name the lines table, filter it by REGNO and INVNO, and stamp those
 * keys and the line number onto each line. Recalculate recomputes every line and groups the line
 * totals by tax code into eight VAT categories. It then splits each category into net and tax
 * using the database's VAT rates and writes MIXEDn, SUBn, TAXn and the invoice amount. The insert
 * and update hooks stamp the current user name and date.
 */
using System;
using System.Linq;

using EvriRio;

namespace Em {
    public class RetailSaleRec : MasterDetailMasterRec {
        public RetailSaleRec(Table table) : base(table) { Clear(); }

        public string RegNo { get { return strField("REGNO"); } set { setField("REGNO", value); } }

        public int InvNo { get { return intField("INVNO"); } set { setField("INVNO", value); } }
        public int BatchNo { get { return intField("BATCHNO"); } set { setField("BATCHNO", value); } }

        public string Cashier { get { return strField("CASHIER"); } set { setField("CASHIER", value); } }

        public DateTime InvDate { get { return dateField("INVDTE"); } set { setField("INVDTE", value); } }
        public string InvTime { get { return strField("INVTIME"); } set { setField("INVTIME", value); } }

        /// <summary>
        /// Category numbers are one-based and become part of the column name, so category 3 reads
        /// MIXED3, SUB3 or TAX3.
        /// </summary>
        public decimal GetMixed(int vatCategory_oneBased) { return decField("MIXED" + vatCategory_oneBased.ToString()); }
        public void SetMixed(int vatCategory_oneBased, decimal amount) { setField("MIXED" + vatCategory_oneBased.ToString(), amount); }
        public decimal GetSub(int vatCategory_oneBased) { return decField("SUB" + vatCategory_oneBased.ToString()); }
        public void SetSub(int vatCategory_oneBased, decimal amount) { setField("SUB" + vatCategory_oneBased.ToString(), amount); }
        public decimal GetTax(int vatCategory_oneBased) { return decField("TAX" + vatCategory_oneBased.ToString()); }
        public void SetTax(int vatCategory_oneBased, decimal amount) { setField("TAX" + vatCategory_oneBased.ToString(), amount); }

        /// <summary>
        /// Sums the stored SUB1 to SUB8 columns, so it reflects the last Recalculate, not the
        /// current lines; TotalTax does the same for TAX1 to TAX8.
        /// </summary>
        public decimal TotalSub { 
            get {
                decimal result;
                result = 0;
                for (int cat = 1; cat <= 8; cat++)
                    result += GetSub(cat);
                return result;
            }
        }

        public decimal TotalTax {
            get {
                decimal result;
                result = 0;
                for (int cat = 1; cat <= 8; cat++)
                    result += GetTax(cat);
                return result;
            }
        }

        public decimal InvoiceAmount { get { return decField("INVAMT"); } set { setField("INVAMT", value); } }

        public decimal CashReceived { get { return decField("CASH_RECEIVED"); } set { setField("CASH_RECEIVED", value); } }
        public decimal PaidCash { get { return decField("PAID_CASH"); } set { setField("PAID_CASH", value); } }
        public decimal PaidCard { get { return decField("PAID_CARD"); } set { setField("PAID_CARD", value); } }
        /// <summary>
        /// Cash handed back: cash received minus the part of the invoice not paid by card, never
        /// below zero. For example, invoice 50, card 20 and received 40 give 40 minus 30, so 10.
        /// </summary>
        public decimal ChangeDue { get { return Math.Max(0m, this.CashReceived - (this.InvoiceAmount - this.PaidCard)); } }

        public string CreatedBy { get { return strField("CREATED_BY"); } set { setField("CREATED_BY", value); } }
        public DateTime CreatedAt { get { return dateField("CREATED_AT"); } set { setField("CREATED_AT", value); } }

        public string UpdatedBy { get { return strField("UPDATED_BY"); } set { setField("UPDATED_BY", value); } }
        public DateTime UpdatedAt { get { return dateField("UPDATED_AT"); } set { setField("UPDATED_AT", value); } }

        public RetailRegisterRec RelatedRegister { get { return (RetailRegisterRec)getRelatedModel("register"); } }


        #region MasterDetail

        protected override string onGetLinesTableName() {
            return "retail_sale_lines";
        }

        protected override string onGetLinesFilter() {
            // The register code is quoted through the driver's FormatString, while the integer
            // invoice number is inserted as it is.
            return "REGNO = " + table.Database.Driver.FormatString(RegNo) + " AND INVNO = " + InvNo.ToString();
        }

        protected override void onSetLineInheritedFields(Record rec, int lineNo) {
            var line = (RetailSaleLineRec)rec;
            line.RegNo = RegNo;
            line.InvNo = InvNo;
            line.LineNo = lineNo;
        }

        #endregion MasterDetail

        protected override void onBeforeInsert() {
            base.onBeforeInsert();
            // A missing environment user is stored as an empty name; DateTime.Today keeps the date
            // with no time of day.
            CreatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            CreatedAt = DateTime.Today;
        }

        protected override void onBeforeUpdate() {
            base.onBeforeUpdate();
            UpdatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            UpdatedAt = DateTime.Today;
        }

        /// <summary>
        /// Lines are recomputed in a first pass so that the second pass sums their refreshed
        /// MixedExtPrice values.
        /// </summary>
        public void Recalculate() {
            // Πρώτα ενημερώνω όλα τα επιμέρους στοιχειά
            foreach (RetailSaleLineRec line in this.RelatedModelList("Lines")) {
                line.Recalculate();
            }

            // Αθροίζω ταξινομώντας τα είδη κατά φορολογική κατηγορία
            var database = (EmDatabase)table.Database;
            var validCategories = new char[] { '1', '2', '3', '4', '5', '6', '7', '8' };
            var vatCatPerCategory = new decimal[8];
            var vatCatTotal = 0.0m;

            foreach (RetailSaleLineRec line in this.RelatedModelList("Lines")) {
                // A line counts only when its trimmed tax code is one character from '1' to '8'
                // and its item is found; other lines add nothing to any category or to
                // InvoiceAmount.
                if (line.TaxCode.Trim().Length != 1)
                    continue;

                if (line.TaxCode.IndexOfAny(validCategories) == -1)
                    continue;

                if (null == line.RelatedItem)
                    continue;

                // The code is parsed to a zero-based index, so tax code '1' fills slot 0.
                var cat_index = int.Parse(line.TaxCode) - 1;
                vatCatPerCategory[cat_index] += line.MixedExtPrice;
                vatCatTotal += line.MixedExtPrice;
            }


            var vatCategories = database.VatCategories;

            var invSub = new decimal[8];
            var invTax = new decimal[8];

            for (int i = 0; i < 8; i++) {

                var vatCategory_oneBased = (i + 1).ToString();
                // The rate is looked up by the category number as a string, so slot 0 uses
                // category "1".
                var vatPercentage = vatCategories.GetPercentageOrZero(vatCategory_oneBased);

                // Each category's VAT-inclusive sum is split into net and tax, and all eight
                // categories are written every time, so stale values from an earlier run are
                // overwritten.
                invSub[i] = QuarofenMath.RemoveVat(vatCatPerCategory[i], vatPercentage);
                invTax[i] = QuarofenMath.GetVatFromMixed(vatCatPerCategory[i], vatPercentage);

                this.SetSub(i + 1, invSub[i]);
                this.SetTax(i + 1, invTax[i]);
                this.SetMixed(i + 1, vatCatPerCategory[i]);
            }

            // Συνολο Τιμολογίου
            this.InvoiceAmount = vatCatTotal;
        }

        /// <summary>
        /// Sums quantity over Lines and returns 0 when Lines is null; unlike Recalculate, it counts
        /// every line whatever its tax code.
        /// </summary>
        public decimal GetQtysSum() {
            decimal result = 0;
            if (Lines != null) {
                foreach (RetailSaleLineRec line in Lines)
                    result += line.Qty;
            }
            return result;
        }
    }
    

}
