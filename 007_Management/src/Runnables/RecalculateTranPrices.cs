/*
 * Rewrites the PRICE, EXTPRICE and FPITEM fields of every sales and purchase line, working
 * document by document inside one transaction. onRunBackground walks the identities of all sales
 * and then all purchases, using one running counter for progress. For each document,
 * recalculateTransPriceFields_recalcInvoice decides whether its amounts include VAT. It then loads
 * the lines, lets recalculateTransPriceFields_recalcLine adjust each one in place, and writes the
 * lines back. Document types are cached by invoice code so that each code is looked up only once
 * per pass.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using EvriRio;

namespace Management.Runnables
{
    class RecalculateTranPrices : RunnableBase
    {
        Em.EmDatabase database;

        public RecalculateTranPrices(QuarofenEnvironment environment)
            : base(environment)
        {
            this.caption = "Επανυπολογισμός price, extprice, fpitem";
            this.description = "Η επιλογή αυτή επανυπολογίζει τα πεδία PRICE, EXTPRICE και FPITEM \r\nστους πίνακες artran, aptran με βάση το είδος ΦΠΑ και την Λιανική Πώληση\r\nΓια να υπολογιστεί το FPITEM, πρέπει να είναι ΜΗΔΕΝ.";
        }

        protected override void onRunBackground()
        {
            this.database = new Em.EmDatabase(new Em.EmEnvironment(this.environment), this.company.Id, this.year);
            this.database.OpenDatabase(false);

            Em.SaleTable salesTbl = this.database.Sales;
            Em.PurchTable purchTbl = this.database.Purchases;

            Em.ArtablTable artabl = this.database.Artabl;

            // Both counts are taken up front so that one percentage covers the two passes. If
            // there are no documents at all, nothing is started.
            int salesCount = salesTbl.Count(null);
            int purchCount = purchTbl.Count(null);

            int i = 0;
            int num = salesCount + purchCount;
            if (num == 0) return;

            Hashtable invCodeRecsCache = new Hashtable();

            try
            {
                this.database.Driver.BeginTransaction();

                List<PrimaryKey> ids = salesTbl.LoadIdentities(string.Empty, null);
                // The cache is cleared before each pass because sales and purchases resolve
                // invoice codes against different sub-tables (SaleTypes and PurchTypes). A code
                // seen in one pass must not reuse the type found in the other.
                invCodeRecsCache.Clear();
                foreach (PrimaryKey id in ids)
                {
                    // The counter is not reset between the two passes. With 30 sales and 70
                    // purchases, the first purchase reports 30*100/100 = 30%.
                    worker.ReportProgress(i++ * 100 / num, "Πωλήσεις");
                    recalculateTransPriceFields_recalcInvoice(id, this.database, salesTbl, artabl, artabl.SaleTypes, invCodeRecsCache, this.company);
                }


                ids = purchTbl.LoadIdentities(string.Empty, null);
                invCodeRecsCache.Clear();
                foreach (PrimaryKey id in ids)
                {
                    worker.ReportProgress(i++ * 100 / num, "Αγορές");
                    recalculateTransPriceFields_recalcInvoice(id, this.database, purchTbl, artabl, artabl.PurchTypes, invCodeRecsCache, this.company);
                }

                this.database.Driver.CommitTransaction();
            }
            catch(Exception ex)
            {
                this.database.Driver.RollbackTransaction();
                throw ex;
            }
            this.database.CloseDatabase();
        }

        void recalculateTransPriceFields_recalcInvoice(PrimaryKey id, Em.EmDatabase database, Table mastTable, Em.ArtablTable artabl, SubTable invCodeSubTable, Hashtable invCodeRecsCache, Company comp)
        {
            Record rec = mastTable.LoadRec(id);

            string invCode = Cv.ToString(rec["INVCODE"]);

            Em.ArtablRec docType;
            // A null result is stored too, because Hashtable accepts null values. An invoice code
            // with no matching type is therefore looked up only once and then counts as not
            // retail.
            if (!invCodeRecsCache.ContainsKey(invCode))
            {
                docType = invCodeSubTable.LoadRec(invCode) as Em.ArtablRec;
                invCodeRecsCache[invCode] = docType;
            }
            docType = invCodeRecsCache[invCode] as Em.ArtablRec; //we need doctype for below check

            // Line amounts are treated as VAT-inclusive only when the company setting
            // PricesInclVat is on and the document type, whether a sales or a purchase type, is
            // flagged IsLianinki. Every other document keeps EXTPRICE as a net amount.
            bool isExPriceMixed =
                this.database.CompanySettings.PricesInclVat &&
                (
                ((docType is Em.Artabl.Records.SalesTypeArtablRec) && ((Em.Artabl.Records.SalesTypeArtablRec)docType).IsLianinki) ||
                ((docType is Em.Artabl.Records.PurchTypeArtablRec) && ((Em.Artabl.Records.PurchTypeArtablRec)docType).IsLianinki)
                );

            //load lines
            if (rec is Em.SaleRec) ((Em.SaleRec)rec).LoadLines();
            else if (rec is Em.PurchRec) ((Em.PurchRec)rec).LoadLines();


            // The lines are edited in place in the model list that LoadLines filled. The later
            // DeleteLines/InsertLines pair then replaces the stored lines with these edited
            // copies.
            foreach (IModel line in ((ModelBase)rec).RelatedModelList("Lines"))
            {
                recalculateTransPriceFields_recalcLine(mastTable, line, isExPriceMixed);
            }

            //save lines
            if (rec is Em.SaleRec)
            {
                ((Em.SaleRec)rec).DeleteLines();
                ((Em.SaleRec)rec).InsertLines();
            }
            else if (rec is Em.PurchRec)
            {
                ((Em.PurchRec)rec).DeleteLines();
                ((Em.PurchRec)rec).InsertLines();
            }
        }

        /// <summary>
        /// Works only when FPITEM is still zero, so lines that already carry a value are left alone
        /// and a second run does not change them again. Lines whose item record cannot be loaded
        /// are skipped.
        /// </summary>
        void recalculateTransPriceFields_recalcLine(Table mastTable, IModel lineHash, bool isExtPriceMixed)
        {
            string itemCode = (string)lineHash["ITEM"];
            decimal qty = Cv.ToDecimal(lineHash["QTY"]);
            decimal extprice = Cv.ToDecimal(lineHash["EXTPRICE"]);
            decimal price = Cv.ToDecimal(lineHash["PRICE"]);
            decimal fpitem = Cv.ToDecimal(lineHash["FPITEM"]);
            string taxcode = Cv.ToString(lineHash["TAXCODE"]);

            Em.ItemRec item = ((Em.EmDatabase)mastTable.Database).Items.LoadRec(itemCode);
            if (item == null) return;

            decimal vatpc = ((Em.EmDatabase)mastTable.Database).VatCategories.GetPercentageOrZero(taxcode);

            // For FPA (VAT) items the whole amount is moved into FPITEM and both prices are
            // set to zero. This only happens once, while FPITEM is still zero.
            if (item.ItemType == Em.ItemType.FPA)
            {
                if (extprice != decimal.Zero && fpitem == decimal.Zero)
                {
                    lineHash["PRICE"] = 0;
                    lineHash["EXTPRICE"] = 0;
                    lineHash["FPITEM"] = extprice;
                }
            }
            else if (isExtPriceMixed)
            {
                if (fpitem == decimal.Zero)
                {
                    // The VAT is split out of the gross EXTPRICE, and the net value becomes the
                    // new EXTPRICE. PRICE is the net value per unit: a net value of 100 over QTY 4
                    // gives 25. A zero QTY gives PRICE 0 instead of dividing by zero.
                    lineHash["FPITEM"] = QuarofenMath.GetVatFromMixed(extprice, vatpc);
                    decimal extprice_ = QuarofenMath.RemoveVat(extprice, vatpc);
                    lineHash["EXTPRICE"] = extprice_;
                    lineHash["PRICE"] = qty == decimal.Zero ? 0 : extprice_ / qty;
                }
            }
            else
            {
                if (fpitem == decimal.Zero)
                {
                    // For net documents, EXTPRICE and PRICE stay as they are and only the VAT
                    // amount is worked out from the net EXTPRICE.
                    lineHash["FPITEM"] = QuarofenMath.GetVatFromClean(extprice, vatpc);
                }
            }
        }
    }
}
