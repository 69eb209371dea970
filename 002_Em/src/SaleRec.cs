/*
 * Defines the header record of a sale document, keyed by InvCode, InvSeira and InvNo, whose lines
 * live in the artran table under the same key and whose behaviour is driven by the sale-type
 * record reached through the "invcode" relation. Recalculate rolls the loaded lines up into eight
 * per-category sub and tax totals plus keno, kratisi, parakratisi, discount, weight, volume and
 * InvoiceAmount. Post runs each line through ItemPostingStrategy while accumulating an amount by
 * ref, then posts the customer, the per-category FPA totals and the salesman totals, the last
 * using that accumulated amount. The remaining methods map the record to and from a tablet XML
 * node, send a change notice to BridgeManager and build an ElineData summary from the stored
 * header totals.
 */
using System;
using EvriRio;

namespace Em
{
    public class SaleRec : SalePurchaseBaseRec
    {
        /// <summary>
        /// Clear runs right after the base constructor so every new instance starts with its fields
        /// reset.
        /// </summary>
        public SaleRec(Table table) : base(table)
        {
            Clear();
        }

        /// <summary>
        /// These overrides give the shared sale/purchase base class its sale-specific constants:
        /// the sale-type pin, the Greek captions, the print-form prefix and a file flag of 1.
        /// </summary>
        public override Artabl.Pin InvCodePin { get { return Em.Artabl.Pin.SaleTypes; } }
        public override string GreekCaptionSingular { get { return "Πώληση"; } }
        public override string GreekCaptionPlural { get { return "Πωλήσεις"; } }
        public override string PrintFormsPrefix { get { return "PVL"; } }
        protected override int ArnoteFileFlag { get { return 1; } }

        public string CustNo { get { return strField("CUSTNO"); } set { setField("CUSTNO", value); } }
        /// <summary>
        /// PersonCode is mapped onto CUSTNO so base-class code that works with a generic person
        /// reads and writes the customer number.
        /// </summary>
        public override string PersonCode { get { return CustNo; } set { CustNo = value; } }
        public string Eline { get { return strField("ELINE"); } set { setField("ELINE", value); } }

        /// <summary>
        /// Each getter casts what getRelatedModel returns, so a null relation stays null while a
        /// record of another type throws InvalidCastException.
        /// </summary>
        public Artabl.Records.SalesTypeArtablRec RelatedInvCode { get { return (Artabl.Records.SalesTypeArtablRec)getRelatedModel("invcode"); } }
        public CustomerRec RelatedCust { get { return (CustomerRec)getRelatedModel("cust"); } }
        public CustomerRec RelatedFob { get { return (CustomerRec)getRelatedModel("cust_fob"); } }

        /// <summary>
        /// Prefers the trimmed abbreviation of the sale type and falls back to the raw InvCode when
        /// the type is missing or its abbreviation is blank; abbreviation "  AB " with InvNo 45
        /// gives "AB &lt;seira string&gt;-45".
        /// </summary>
        public override string GetFriendlyIdentification()
        {
            string str = string.Empty;
            if (RelatedInvCode != null && RelatedInvCode.Abbreviation.Trim().Length > 0)
                str += RelatedInvCode.Abbreviation.Trim();
            else
                str += InvCode;
            str += " " + EmLogic.GetSeiraStr(InvSeira) + "-" + InvNo.ToString();
            return str;
        }

        protected override string onGetLinesTableName()
        {
            return "artran";
        }

        /// <summary>
        /// Only InvCode goes through the driver's FormatString, while the numeric parts are
        /// inserted as plain numbers; code "AB", seira 1, number 45 gives "INVCODE = &lt;formatted
        /// AB&gt; AND SEIRA = 1 AND INVNO = 45", the same key onSetLineInheritedFields copies into
        /// each line.
        /// </summary>
        protected override string onGetLinesFilter()
        {
            return "INVCODE = " + table.Database.Driver.FormatString(InvCode) + " AND SEIRA = " + InvSeira.ToString() + " AND INVNO = " + InvNo.ToString();
        }

        /// <summary>
        /// The cast throws for any record that is not a SaleLineRec; besides the key and the
        /// caller's line number, the line inherits the header date, customer, salesman, territory
        /// and Dromologio.
        /// </summary>
        protected override void onSetLineInheritedFields(Record rec, int lineNo)
        {
            var t = (SaleLineRec)rec;
            t.InvCode   = this.InvCode;
            t.Seira     = this.InvSeira;
            t.InvNo     = this.InvNo;
            t.LineNo    = lineNo;
            t.InvDate   = this.InvDate;
            t.CustNo    = this.CustNo;
            t.SalesMan  = this.SalesMan;
            t.Territory = this.Territory;
            t.Dromologio = this.Dromologio;
        }

        /// <summary>
        /// The base hook runs first, then the creation stamp is set; with no logged-in user the
        /// name is an empty string, and DateTime.Today carries no time of day.
        /// </summary>
        protected override void onBeforeInsert()
        {
            base.onBeforeInsert();
            CreatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            CreatedAt = DateTime.Today;
        }

        /// <summary>
        /// Mirrors onBeforeInsert for updates, stamping UpdatedBy and UpdatedAt after the base
        /// hook.
        /// </summary>
        protected override void onBeforeUpdate()
        {
            base.onBeforeUpdate();
            UpdatedBy = table.Database.Environment.User == null ? "" : table.Database.Environment.User.UserName;
            UpdatedAt = DateTime.Today;
        }

        /// <summary>
        /// Passing forwards = false runs the same steps with signs reversed. The salesman step has
        /// to come last because it consumes the amount the item postings accumulate.
        /// </summary>
        public override void Post(bool forwards)
        {
            QuarofenLog.Info("Posting Sale " + InvCode + "-" + EmLogic.GetSeiraStr(InvSeira) + "-" + Cv.ToString(InvNo) + " " + (forwards ? "forwards" : "backwards"));

            // The sale-type check comes before any strategy runs, so a missing type stops Post
            // before anything is posted.
            if (RelatedInvCode == null)
                throw new Exception("Post Sale: Ο κωδικός παρ/κού '" + InvCode + "' δεν βρέθηκε");

            // POST ARTICLES

            decimal items_prom_amt = 0;

            // The running amount starts at zero and is handed by ref to every line's
            // ItemPostingStrategy.Run, which may add to it.
            foreach (SaleLineRec r in RelatedModelList("Lines"))
                post_item(r, ref items_prom_amt, forwards);

            // POST CUSTOMER

            post_customer(forwards);

            // POST FPA

            post_fpa(forwards);

            // POST SALESMAN

            post_salesMan(items_prom_amt, forwards);
        }

        /// <summary>
        /// A new strategy is built for each line; the sale-type flags choose which quantity and
        /// value columns are touched and with which sign, while the line supplies the item,
        /// location, lot, serial numbers and dimensions.
        /// </summary>
        private void post_item(SaleLineRec lineRec, ref decimal items_prom_amt, bool forwards)
        {
            var strategy = new ItemPostingStrategy((EmDatabase)table.Database);
            strategy.IsOutboundTxn             = true;
            strategy.ApografiSign              = RelatedInvCode.ApografiPostingSign;
            strategy.UpdateApografiQty         = RelatedInvCode.ApografiPostingItemsQty;
            strategy.UpdateApografiVal         = RelatedInvCode.ApografiPostingItemsValue;
            strategy.OfferSign                 = RelatedInvCode.OfferPostingSign;
            strategy.UpdateOfferQty            = RelatedInvCode.OfferPostingItemsQty;
            strategy.UpdateOfferVal            = RelatedInvCode.OfferPostingItemsValue;
            strategy.OrderSign                 = RelatedInvCode.OrderPostingSign;
            strategy.UpdateOrderQty            = RelatedInvCode.OrderPostingItemsQty;
            strategy.UpdateOrderVal            = RelatedInvCode.OrderPostingItemsValue;
            strategy.DelApSign                 = RelatedInvCode.DelApPostingSign;
            strategy.UpdateDelApQty            = RelatedInvCode.DelApPostingItemsQty;
            strategy.UpdateDelApVal            = RelatedInvCode.DelApPostingItemsValue;
            strategy.LianikiSign               = RelatedInvCode.LianikiPostingSign;
            strategy.UpdateLianikiQty          = RelatedInvCode.LianikiPostingItemsQty;
            strategy.UpdateLianikiVal          = RelatedInvCode.LianikiPostingItemsValue;
            strategy.XondrikiSign              = RelatedInvCode.XondrikiPostingSign;
            strategy.UpdateXondrikiQty         = RelatedInvCode.XondrikiPostingItemsQty;
            strategy.UpdateXondrikiVal         = RelatedInvCode.XondrikiPostingItemsValue;
            strategy.ImportExportSign          = RelatedInvCode.ExagogiPostingSign;
            strategy.UpdateImportExportQty     = RelatedInvCode.ExagogiPostingItemsQty;
            strategy.UpdateImportExportVal     = RelatedInvCode.ExagogiPostingItemsValue;
            strategy.Item                      = lineRec.Item;
            strategy.ApXvros                   = lineRec.ApXvros;
            strategy.LotId                     = lineRec.LotId;
            strategy.SerialNumsList            = lineRec.SerialNumsList;
            strategy.DimColor                  = lineRec.DimColor;
            strategy.DimSize                   = lineRec.DimSize;
            strategy.Dim3D                     = lineRec.Dim3D;
            strategy.TxnDate                   = InvDate;
            strategy.TxnQty                    = lineRec.Qty;
            strategy.TxnExtPrice               = lineRec.ExtPrice;
            // When the company enters prices with VAT and the sale type IsLianinki, the line price
            // is reduced to its net value using the VAT percentage of the line's tax code, or zero
            // when the code is unknown.
            if (((EmDatabase)table.Database).CompanySettings.PricesInclVat && RelatedInvCode.IsLianinki)
            {
                var vatPerCent = ((EmDatabase)table.Database).VatCategories.GetPercentageOrZero(lineRec.TaxCode);
                strategy.TxnExtPrice = QuarofenMath.RemoveVat(strategy.TxnExtPrice, vatPerCent);
            }
            // The epibared price also depends on the header's SubsTotal and EpSubsTotal, so those
            // totals must be current before posting.
            strategy.TxnExtPriceEpibared       = QuarofenMath.ApplyEpibar(strategy.TxnExtPrice, SubsTotal, EpSubsTotal);
            // Run receives the direction and the shared running amount that post_salesMan uses
            // later.
            strategy.Run(forwards, ref items_prom_amt);
        }

        /// <summary>
        /// The customer is posted with InvoiceAmount as the amount with tax and SubsTotal as the
        /// amount without; YpoloipoColumnIsXrevsi is always true for sales.
        /// </summary>
        private void post_customer(bool forwards)
        {
            var strategy = new PersonPostingStrategy((EmDatabase)table.Database);
            strategy.IsCustomer                = true;
            strategy.PersonCode                = CustNo;
            strategy.TxnDate                   = InvDate;
            strategy.TxnAmountWithTax          = InvoiceAmount;
            strategy.TxnAmountWithoutTax       = SubsTotal;
            strategy.OfferSign                 = RelatedInvCode.OfferPostingSign;
            strategy.UpdateOffer               = RelatedInvCode.OfferPostingCustomer;
            strategy.OrderSign                 = RelatedInvCode.OrderPostingSign;
            strategy.UpdateOrder               = RelatedInvCode.OrderPostingCustomer;
            strategy.DelApSign                 = RelatedInvCode.DelApPostingSign;
            strategy.UpdateDelAp               = RelatedInvCode.DelApPostingCustomer;
            strategy.LianikiSign               = RelatedInvCode.LianikiPostingSign;
            strategy.UpdateLianiki             = RelatedInvCode.LianikiPostingCustomer;
            strategy.XondrikiSign              = RelatedInvCode.XondrikiPostingSign;
            strategy.UpdateXondriki            = RelatedInvCode.XondrikiPostingCustomer;
            strategy.YpoloipoColumnSign        = RelatedInvCode.CustomerPostingSign;
            strategy.UpdateYpoloipoColumn      = RelatedInvCode.CustomerPostingUpdate;
            strategy.YpoloipoColumnIsXrevsi    = true;
            strategy.KepyoSign                 = RelatedInvCode.CustomerPostingSyggSign;
            strategy.UpdateKepyoArTim          = RelatedInvCode.CustomerPostingSyggArTim;
            strategy.UpdateKepyoAxTim          = RelatedInvCode.CustomerPostingSyggAxTim;
            strategy.UpdateKepyoArPis          = RelatedInvCode.CustomerPostingSyggArPis;
            strategy.UpdateKepyoAxPis          = RelatedInvCode.CustomerPostingSyggAxPis;
            strategy.Run(forwards);
        }

        /// <summary>
        /// The sign comes from CustomerPostingSign and is negated when reversing, so a forwards
        /// post followed by a backwards post cancels out. Nothing happens unless the sale type has
        /// CustomerPostingUpdate set.
        /// </summary>
        private void post_fpa(bool forwards)
        {
            int sign = RelatedInvCode.CustomerPostingSign;

            if (forwards == false)
                sign *= -1;

            var t = (ArtablTable)RelatedInvCode.Table;

            if (RelatedInvCode.CustomerPostingUpdate == true)
            {
                for (int n = 1; n <= 8; n++)
                {
                    string fpa = n.ToString();

                    decimal sub    = GetSub(n);
                    decimal epsub  = GetEpSub(n);
                    decimal tax    = GetTax(n);
                    decimal eptax  = GetEpTax(n);

                    // A category is skipped when its four amounts sum to zero, which also covers
                    // nonzero amounts that cancel each other, such as sub 10 and tax -10.
                    if (sub + epsub + tax + eptax != 0)
                    {
                        // Category keys are padded to two digits, so n = 3 loads "03"; a category
                        // without a record is skipped silently, and each found record is saved at
                        // once with Update.
                        var ar = (Artabl.Records.FpaArtablRec)t.FpaCategories.LoadRec(fpa.PadLeft(2, '0'));
                        if (ar != null)
                        {
                            ar.SalesCleanValue += (sub + epsub) * sign;
                            ar.SalesFpaValue   += (tax + eptax) * sign;
                            ar.Update();
                        }
                    }
                }
            }
        }

        private void post_salesMan(decimal items_prom_amt, bool forwards)
        {
            int  sign      = RelatedInvCode.XondrikiPostingSign;
            bool postItems = RelatedInvCode.XondrikiPostingItemsValue;
            bool postCust  = RelatedInvCode.XondrikiPostingCustomer;

            if (forwards == false)
                sign *= -1;

            var t = (ArtablTable)RelatedInvCode.Table;

            // Maps the invoice month onto a PaPar slot: January gives 3 and December gives 14.
            var m = InvDate.Month - 1 + 3;

            // The alternate salesman totals receive the amount accumulated by the item postings,
            // multiplied by the sign.
            if (postItems)
            {
                ArtablRec ar = (ArtablRec)t.SalesmenAltTotals.LoadRec(SalesMan);
                if (ar != null)
                {
                    decimal prom = Cv.ToDecimal(ar.PaParGet(m));
                    prom += items_prom_amt * sign;
                    ar.PaParSet(m, Cv.ToString(prom));
                    ar.Update();
                }
            }

            if (postCust)
            {
                // The customer must exist, or this throws; by then post_fpa may already have
                // called Update on its records.
                if (((EmDatabase)table.Database).Customers.LoadRec(CustNo) == null)
                    throw new Exception("PostSale: Ο πελάτης '" + CustNo + "' δεν βρέθηκε");

                ArtablRec ar = (ArtablRec)t.Salesmen.LoadRec(SalesMan);
                if (ar != null)
                {
                    decimal prom = Cv.ToDecimal(ar.PaParGet(m));
                    // The main salesman totals receive the net SubsTotal rather than the
                    // item-posting amount.
                    prom += SubsTotal * sign;
                    ar.PaParSet(m, Cv.ToString(prom, 2));
                    ar.Update();
                }
            }
        }

        /// <summary>
        /// The key joins the raw numbers with hyphens, such as "AB-1-45", while the display text
        /// uses GetSeiraStr and spaces; ToFastText supplies the payload.
        /// </summary>
        public override void PostToBridge(BridgeChangeType changeType)
        {
            var db = (EmDatabase)base.Table.Database;
            BridgeManager.PostChange(
                changeType, db.Environment, db.Company.Id, db.Year,
                base.Table.Name, InvCode + "-" + InvSeira + "-" + InvNo, "Πωλήσεις", InvCode + " " + EmLogic.GetSeiraStr(InvSeira) + " " + InvNo,
                InvDate, Company, ToFastText()
            );
        }

        /// <summary>
        /// Numbers are written with Cv.ToString and the date with Cv.ToSqlDate; the lines element
        /// is added only when at least one line is loaded, and FromTabletXmlNode reads the same
        /// attribute names.
        /// </summary>
        public override EvriRio.XML.Node ToTabletXmlNode(string tagName)
        {
            var tag = new EvriRio.XML.Node(tagName);
            tag.SetAttribute("invcode", InvCode);
            tag.SetAttribute("seira", InvSeira.ToString());
            tag.SetAttribute("invno", InvNo.ToString());
            tag.SetAttribute("custcode", CustNo);
            tag.SetAttribute("company", Company);
            tag.SetAttribute("date", Cv.ToSqlDate(InvDate));
            tag.SetAttribute("custdiscpercent", Cv.ToString(DiscPerCent));
            tag.SetAttribute("discamount", Cv.ToString(DiscAmount));
            tag.SetAttribute("invoiceamount", Cv.ToString(InvoiceAmount));

            var lines = RelatedModelList("Lines");
            if (lines.Count > 0)
            {
                var linesTag = new EvriRio.XML.Node("lines");

                foreach (SaleLineRec r in lines)
                {
                    var l = new EvriRio.XML.Node("line");
                    l.SetAttribute("itemcode", r.Item);
                    l.SetAttribute("descrip", r.Descrip);
                    l.SetAttribute("taxcode", r.TaxCode);
                    l.SetAttribute("qty", Cv.ToString(r.Qty));
                    l.SetAttribute("unitprice", Cv.ToString(r.Price));
                    l.SetAttribute("extprice", Cv.ToString(r.ExtPrice));
                    l.SetAttribute("discpercent", Cv.ToString(r.Disc));
                    l.SetAttribute("reference", r.Reference);
                    linesTag.Children.Add(l);
                }

                tag.Children.Add(linesTag);
            }

            return tag;
        }

        /// <summary>
        /// Missing attributes fall back to empty text or "0". The header fields are assigned first
        /// because the line loop copies the key and the customer from them.
        /// </summary>
        public override void FromTabletXmlNode(EvriRio.XML.Node node)
        {
            InvCode     = node.GetAttribute("invcode", "");
            InvSeira    = Cv.ToInteger(node.GetAttribute("seira", "0"));
            InvNo       = Cv.ToInteger(node.GetAttribute("invno", "0"));
            CustNo      = node.GetAttribute("custcode", "");
            Company     = node.GetAttribute("company", "");
            InvDate     = Cv.FromSqlDate(node.GetAttribute("date", ""));
            DiscPerCent = Cv.ToDecimal(node.GetAttribute("custdiscpercent", "0"));
            DiscAmount  = Cv.ToDecimal(node.GetAttribute("discamount", "0"));
            InvoiceAmount = Cv.ToDecimal(node.GetAttribute("invoiceamount", "0"));

            // Lines are read only when the first child is named "lines" (case-insensitive);
            // children in any other position are ignored.
            if (node.Children.Count > 0 && node.Children[0].Name.ToLower() == "lines")
            {
                // Existing lines are cleared and replacements are numbered from 1 in document
                // order; unlike onSetLineInheritedFields, no date, salesman, territory or
                // Dromologio is copied here, and line amounts are left for Recalculate.
                this.ClearLines();
                int lineNo = 1;
                foreach (EvriRio.XML.Node l in node.Children[0].Children)
                {
                    var r = (SaleLineRec)((EmDatabase)table.Database).SaleLines.Create();
                    r.InvCode   = this.InvCode;
                    r.Seira     = this.InvSeira;
                    r.InvNo     = this.InvNo;
                    r.LineNo    = lineNo++;
                    r.CustNo    = this.CustNo;
                    r.Item      = l.GetAttribute("itemcode", "");
                    r.Descrip   = l.GetAttribute("descrip", "");
                    r.TaxCode   = l.GetAttribute("taxcode", "");
                    r.Qty       = Cv.ToDecimal(l.GetAttribute("qty", ""));
                    r.Price     = Cv.ToDecimal(l.GetAttribute("unitprice", ""));
                    r.Disc      = Cv.ToDecimal(l.GetAttribute("discpercent", ""));
                    r.Reference = l.GetAttribute("reference", "");
                    base.RelatedModelList("Lines").Add(r);
                }
            }
        }

        public void Recalculate()
        {
            // Think of this:
            // 1. By ignoring "PricesInclVat", the output is NOT consistent with the lines
            // 2. By taking "PricesInclVat" into account, the output MAY NOT BE VALID Because an article may be subject to "special" vat percess
            //    but there are 8 fpas in the posting. (EXAMPLE: Bank Charges with 169 "Clean Price" and PricesInclVat = TRUE)

            foreach (var r in RelatedModelList("Lines"))
                ((SaleLineRec)r).Recalculate(DiscPerCent);

            // Each line is recalculated with the header DiscPerCent before any total is summed, so
            // the sums use fresh ExtPrice values.
            var db = (EmDatabase)table.Database;

            bool removeVat = db.CompanySettings.PricesInclVat && RelatedInvCode.IsLianinki;

            var fpacodes = new char[] { '1', '2', '3', '4', '5', '6', '7', '8' };
            decimal[] sub     = new decimal[8];
            decimal[] tax     = new decimal[8];
            decimal[] epsub   = new decimal[8];
            decimal[] eptax   = new decimal[8];
            decimal kena    = 0;
            decimal keno    = 0;
            decimal kratis  = 0;
            decimal parakr  = 0;
            decimal parakrt = 0;
            decimal disc    = 0;
            decimal weight  = 0;
            decimal volume  = 0;

            foreach (SaleLineRec r in RelatedModelList("Lines"))
            {
                // Only lines with a single-character tax code from 1 to 8 and a related item are
                // counted; all other lines add nothing, not even weight or discount. Tax code "3"
                // gives index 2.
                if (r.TaxCode.Trim().Length == 1 && r.TaxCode.IndexOfAny(fpacodes) != -1 && r.RelatedItem != null)
                {
                    int idx = int.Parse(r.TaxCode) - 1;
                    // FPA-type items add directly to tax, Epivar items to epsub, and all other
                    // items to sub.
                    if (r.RelatedItem.ItemType == ItemType.FPA)
                        tax[idx] += r.ExtPrice;
                    else if (r.RelatedItem.ItemType == ItemType.Epivar)
                        epsub[idx] += r.ExtPrice;
                    else
                        sub[idx] += r.ExtPrice;

                    // The discount is the gross value minus the extended price: quantity 2 at
                    // price 10 with ExtPrice 18 adds 2.
                    disc += r.Qty * r.Price - r.ExtPrice;

                    // When prices include VAT, the clean price is used for the line VAT and the
                    // keno, kratisi and parakratisi totals.
                    decimal extPriceClean = r.ExtPrice;
                    if (db.CompanySettings.PricesInclVat && RelatedInvCode.IsLianinki)
                        extPriceClean = QuarofenMath.RemoveVat(extPriceClean, db.VatCategories.GetPercentageOrZero(r.TaxCode));

                    decimal vatAmount = QuarofenMath.GetVatFromClean(extPriceClean, db.VatCategories.GetPercentageOrZero(r.TaxCode));
                    r.LineVatAmount = vatAmount;

                         // Only the first matching branch applies, so a keno line never counts as
                         // kratisi or parakratisi even if its item type matches.
                         if (r.IsKeno)
                    {
                        kena += extPriceClean;
                        keno += vatAmount;
                    }
                    else if (r.RelatedItem.ItemType == ItemType.Kratisi)
                        kratis += extPriceClean;
                    else if (r.RelatedItem.ItemType == ItemType.Parakratisi)
                    {
                        parakr += extPriceClean;
                        parakrt += vatAmount;
                    }

                    // Each line's weight and volume are its item's unit values times the quantity
                    // and are stored on the line before being summed.
                    r.Weight = r.RelatedItem.Weight * r.Qty;
                    r.Volume = r.RelatedItem.Volume * r.Qty;
                    weight += r.Weight;
                    volume += r.Volume;
                }
            }

            // The VAT percentage is looked up by the unpadded category string "1" to "8", unlike
            // the padded keys post_fpa uses.
            for (int n = 0; n < 8; n++)
            {
                string cat = (n + 1).ToString();
                decimal vatper = db.VatCategories.GetPercentageOrZero(cat);

                if (db.CompanySettings.PricesInclVat && RelatedInvCode.IsLianinki)
                {
                    sub[n] = QuarofenMath.RemoveVat(sub[n], vatper);
                    epsub[n] = QuarofenMath.RemoveVat(epsub[n], vatper);
                }

                // The subs are rounded before VAT is computed from them, so the stored tax matches
                // the stored net amount.
                sub[n] = QuarofenMath.Round(sub[n], 2);
                epsub[n] = QuarofenMath.Round(epsub[n], 2);

                // The computed VAT is added to whatever FPA-type lines already put in tax; the
                // total is then rounded to 2 decimals.
                tax[n] += QuarofenMath.GetVatFromClean(sub[n], vatper);
                eptax[n] += QuarofenMath.GetVatFromClean(epsub[n], vatper);

                tax[n] = QuarofenMath.Round(tax[n], 2);
                eptax[n] = QuarofenMath.Round(eptax[n], 2);

                SetSub(n + 1, sub[n]);
                SetTax(n + 1, tax[n]);
                SetEpSub(n + 1, epsub[n]);
                SetEpTax(n + 1, eptax[n]);
            }

            // The keno, kratisi and parakratisi totals are rounded to 2 decimals, while weight,
            // volume and the discount are stored unrounded.
            KenaSub   = QuarofenMath.Round(kena, 2);
            KenaTax   = QuarofenMath.Round(keno, 2);
            KratiseisSub = QuarofenMath.Round(kratis, 2);
            ParakratSub = QuarofenMath.Round(parakr, 2);
            ParakratTax = QuarofenMath.Round(parakrt, 2);
            TotalWeight = weight;
            TotalVolume = volume;
            DiscAmount = disc;
            // SubsTotal, TaxsTotal, EpSubsTotal and EpTaxsTotal are read from the header after the
            // SetSub/SetTax calls above.
            InvoiceAmount = SubsTotal + TaxsTotal + EpSubsTotal + EpTaxsTotal;
        }

        /// <summary>
        /// Returns null when the sale type, reloaded through SaleTypes rather than the relation, is
        /// missing or has no GsisInvCode.
        /// </summary>
        public override EvriRio.Gsis.ElineData GetElineData()
        {
            var rel_invcode = (Artabl.Records.SalesTypeArtablRec)((EmDatabase)base.Table.Database).Artabl.SaleTypes.LoadRec(InvCode);
            if (rel_invcode == null || rel_invcode.GsisInvCode.Length == 0)
                return null;

            EvriRio.Gsis.ElineData e = new EvriRio.Gsis.ElineData();
            e.InvoiceType = rel_invcode.GsisInvCode;
            e.TheorisiSeries = rel_invcode.GsisSeira;
            e.InvoiceNumber = InvNo;
            // A time of "14:05" becomes "1405" and an empty one "0000", and it is appended to the
            // date formatted as yyyyMMdd.
            string time = (InvTime.Length == 0) ? "0000" : InvTime.Replace(":", "");
            e.DateAndTime = InvDate.ToString("yyyyMMdd") + time;

            // VoidedInvoiceNumber is set whenever PoCode is present, even if PoCode's sale type
            // cannot be loaded.
            if (PoCode.Length > 0)
            {
                var rel_pocode = (Artabl.Records.SalesTypeArtablRec)((EmDatabase)base.Table.Database).Artabl.SaleTypes.LoadRec(PoCode);
                if (rel_pocode != null)
                    e.VoidedInvoiceType = rel_pocode.GsisInvCode;
                e.VoidedInvoiceNumber = PoNum;
            }

            e.TaxExemptionReason = VatExemption;
            decimal exemptionAmt = 0;
            // A category counts as exempt when its net amount is nonzero and its tax is zero: sub
            // 50 with tax 0 adds 50.
            for (int n = 1; n <= 8; n++)
            {
                if (GetSub(n) != 0 && GetTax(n) == 0)
                    exemptionAmt += GetSub(n);

                if (GetEpSub(n) != 0 && GetEpTax(n) == 0)
                    exemptionAmt += GetEpSub(n);
            }
            e.TaxExemptionAmount = exemptionAmt;

            CustomerRec rel_cust = ((EmDatabase)base.Table.Database).Customers.LoadRec(CustNo);
            if (rel_cust != null)
                e.PersonAfm = rel_cust.Afm;

            // Every FPA record with a nonzero GsisCategory contributes, so two records sharing a
            // category both add to it; categories above 5 are ignored.
            foreach (Artabl.Records.FpaArtablRec fpa in ((EvriRio.Table)((EmDatabase)base.Table.Database).Artabl).LoadMany("PIN_CODE='FPA'"))
            {
                if (fpa.GsisCategory != 0)
                {
                    // The category digit is taken from the second character of the VAT code; only
                    // reporting categories 1 to 5 carry values and 1 to 4 carry VAT.
                    int n = Cv.ToInteger(QuarofenStr.SubStr(fpa.PaCode, 1, 1));
                    if (fpa.GsisCategory >= 1 && fpa.GsisCategory <= 5)
                        e.ValuesSum[fpa.GsisCategory - 1] += GetSub(n) + GetEpSub(n);
                    if (fpa.GsisCategory >= 1 && fpa.GsisCategory <= 4)
                        e.VatSum[fpa.GsisCategory - 1] += GetTax(n) + GetEpTax(n);
                }
            }

            e.InvoiceAmount = InvoiceAmount;
            // The currency code is always "0".
            e.CurrencyCode  = "0";

            return e;
        }
    }
}
