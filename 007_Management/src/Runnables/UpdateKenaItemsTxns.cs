/*
 * Marks sale and purchase lines as keno from the item table and recomputes each document's keno
 * subtotal and tax, in one transaction. onRunBackground clears IS_KENO on every line, then sets it
 * on lines whose ITEM has type keno. It then loads each sale and purchase with its lines,
 * recalculates it through recalcSale or recalcPurch and saves it. Any exception rolls back every
 * change and is rethrown to SafeRunProgress.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using Em;
using Em.Artabl.Records;
using Gl;
using Sx;
using Kepyo;

namespace Management.Runnables {
    class UpdateKenaItemsTxns:RunnableBase {
        EmDatabase database;
        
        public UpdateKenaItemsTxns(QuarofenEnvironment environment)
            : base(environment) {
                caption = "Ενημέρωση Κενών Κάβας";
                description =
                    "Η επιλογή αυτή μεταφέρει τη σήμανση 'ΚΕΝΟ' από την αποθήκη στις κινήσεις\r\n" +
                    "και επανυπολογίζει τα μερικά σύνολα κενών - μή κενών";
        }

        protected override void onRunBackground() {
            database = new EmDatabase(new EmEnvironment(environment), company.Id, year);
            database.OpenDatabase(false);
            database.Driver.BeginTransaction();
            try {
                worker.ReportProgress(0, "Υπολογισμός βημάτων");
                string kenaItemCondition = "(ITEM_TYPE = 'keno')";
                // Steps are the four fixed reports plus one per keno item, sale and purchase, e.g.
                // 2 items, 10 sales and 8 purchases give 24.
                int steps = 4 + this.database.Items.Count(kenaItemCondition)
                    + this.database.Sales.Count(null) + this.database.Purchases.Count(null);
                int cn2 = 0;
                int currentStep = 0;
                // currentStep++ uses the value before the increment, so the first report is 0 and
                // the next is 1 * 100 / 24 = 4 with integer division.
                worker.ReportProgress(cn2 = currentStep++ * (100) / (steps), "Μηδενισμός IS_KENO κινήσεων");
                // Clearing every line first removes the mark from lines whose item is no longer of
                // type keno.
                this.database.SaleLines.MassUpdate("IS_KENO = 0", String.Empty);
                this.database.PurchaseLines.MassUpdate("IS_KENO = 0", String.Empty);
                worker.ReportProgress(cn2 = currentStep++ * (100) / (steps), "Φόρτωση κενών ειδών");
                foreach (PrimaryKey itemPk in this.database.Items.LoadIdentities(kenaItemCondition, null)) {
                    string itemName = Cv.ToString(itemPk["ITEM"]);
                    worker.ReportProgress(cn2 = currentStep++ * (100) / (steps), "Ενημέρωση κινήσεων " + itemName);
                    // The item name is quoted by the driver before it goes into the condition.
                    string condition = "ITEM = " + this.database.Driver.FormatString(itemName);
                    this.database.SaleLines.MassUpdate("IS_KENO = 1", condition);
                    this.database.PurchaseLines.MassUpdate("IS_KENO = 1", condition);
                }
                worker.ReportProgress(cn2 = currentStep++ * (100) / (steps), "Φορτωση πωλήσεων");
                foreach (PrimaryKey pk in this.database.Sales.LoadIdentities(String.Empty, null)) {
                    SaleRec rec = (SaleRec)this.database.Sales.LoadRec(pk);
                    // A sale that can't be loaded is skipped and its progress step is not
                    // reported.
                    if( rec == null )
                        continue;
                    string info = "Υπολογισμός πώλησης " + rec.InvCode + " " + rec.InvSeira + " " + rec.InvNo;
                    worker.ReportProgress(cn2 = currentStep++ * (100) / (steps), info);
                    rec.LoadLines();
                    // Lines must be loaded first because recalcSale reads them through
                    // RelatedModelList("Lines").
                    this.recalcSale(rec);
                    rec.Update();
                }
                worker.ReportProgress(cn2 = currentStep++ * (100) / (steps), "Φορτωση αγορών");
                foreach (PrimaryKey pk in this.database.Purchases.LoadIdentities(String.Empty, null)) {
                    PurchRec rec = (PurchRec)this.database.Purchases.LoadRec(pk);
                    if( rec == null )
                        continue;
                    string info = "Υπολογισμός αγοράς " + rec.InvCode + " " + rec.InvSeira + " " + rec.InvNo;
                    worker.ReportProgress(cn2 = currentStep++ * (100) / (steps), info);
                    rec.LoadLines();
                    this.recalcPurch(rec);
                    rec.Update();
                }
            } catch (Exception ex) {
                this.database.Driver.RollbackTransaction();
                throw ex;
            }
            this.database.Driver.CommitTransaction();
            this.database.CloseDatabase();
        }

        private void recalcSale(SaleRec saleRec) {
            // Sums stay unrounded; both totals are rounded once at the end to 2 decimals with
            // halves away from zero, e.g. 12.345 becomes 12.35.
            decimal kenoSub = 0;
            decimal kenoTax = 0;
            SalesTypeArtablRec saleType = (SalesTypeArtablRec)this.database.Artabl.SaleTypes.LoadRec(saleRec.InvCode);
            // With VAT-inclusive company prices and a sale type whose IsLianinki is set, line
            // amounts carry VAT, which is removed before summing so KenaSub holds net amounts.
            bool hideVat = this.database.CompanySettings.PricesInclVat && saleType.IsLianinki;
            foreach (SaleLineRec saleLine in saleRec.RelatedModelList("Lines")) {
                decimal extPrice = saleLine.ExtPrice;
                decimal factor = this.database.VatCategories.GetPercentageOrZero(saleLine.TaxCode);
                if (hideVat) {
                    extPrice = QuarofenMath.RemoveVat(extPrice, factor);
                }
                // VAT is computed for every line, but only keno lines add to the totals.
                decimal vat = QuarofenMath.GetVatFromClean(extPrice, factor);
                if (saleLine.IsKeno) {
                    kenoSub += extPrice;
                    kenoTax += vat;
                }
            }
            // keno
            saleRec.KenaSub = Math.Round(kenoSub, 2, MidpointRounding.AwayFromZero);
            saleRec.KenaTax = Math.Round(kenoTax, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Same as recalcSale but without the VAT-inclusive case: purchase line amounts are taken
        /// as net.
        /// </summary>
        private void recalcPurch(PurchRec purchRec) {
            decimal kenoSub = 0;
            decimal kenoTax = 0;
            foreach (PurchLineRec purchLine in purchRec.RelatedModelList("Lines")) {
                decimal extPrice = purchLine.ExtPrice;
                decimal factor = this.database.VatCategories.GetPercentageOrZero(purchLine.TaxCode);
                decimal vat = QuarofenMath.GetVatFromClean(extPrice, factor);
                if (purchLine.IsKeno) {
                    kenoSub += extPrice;
                    kenoTax += vat;
                }
            }
            // keno
            purchRec.KenaSub = Math.Round(kenoSub, 2, MidpointRounding.AwayFromZero);
            purchRec.KenaTax = Math.Round(kenoTax, 2, MidpointRounding.AwayFromZero);
        }
    }
}
