/*
 * Pulls the period's sales and purchases from the Em database and sorts them into the target
 * Package's categories for the gathering base class. Each invoice code is looked up once in the
 * sale-type or purchase-type table, and its cached flags decide where the invoice goes. Included
 * sales without isLianiki become individual revenue invoices. Included isLianiki sales, together
 * with per-machine cash-register totals, become grouped cash-register lines. Purchases are split
 * the same way into grouped expenses and the other-expenses totals. openDatabases must run before
 * any gather method, because all of them read through emDatabase, and the two flag caches live as
 * long as the instance.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using Em;
using Em.Artabl.Records;

namespace Kepyo.MYF
{
    /// <summary>
    /// Em-backed strategy; every gather override reads the period bounds from the base parameters,
    /// and each one both adds results and, when ShowInvoices is set, adds per-document source rows
    /// to the same target.
    /// </summary>
    public class GatherStrategyEm : GatherStrategy
    {
        /// <summary>
        /// Stays null until openDatabases creates and opens it, so any gather call made before that
        /// throws a NullReferenceException.
        /// </summary>
        private EmDatabase emDatabase;
        
        public GatherStrategyEm(KepyoDatabase database, EvriRio.Gsis.MyfParameters parameters)
            : base(database, parameters)
        {
        }

        protected override void openDatabases()
        {
            EmEnvironment emEnvironment = new EmEnvironment(database.Environment);
            // The database is chosen by the company id and fiscal year held in the shared
            // KepyoDatabase, so a strategy instance serves exactly one company-year.
            emDatabase = new EmDatabase(emEnvironment, database.Company.Id, database.Year);
            emDatabase.OpenDatabase(false);
        }
        
        protected override void closeDatabases()
        {
            emDatabase.CloseDatabase();
        }
        
        /// <summary>
        /// Holds the four flags read from one sale-type or purchase-type record, so repeated
        /// invoice codes need no further table loads.
        /// </summary>
        private class invCodeParams
        {
            public bool include;
            public bool isCredit;
            public bool isLianiki;
            public bool isVoid;
        }
        /// <summary>
        /// Sales and purchase codes are cached separately because they are resolved against
        /// different tables, and the same code string may carry different flags in each.
        /// </summary>
        private Dictionary<string, invCodeParams> salesInvCodeParamsCache = new Dictionary<string, invCodeParams>();
        
        /// <summary>
        /// Fills the four flags for a sales invoice code, loading the SaleTypes record on first use
        /// only. An unknown code is cached as all-false, so its invoices are skipped by every sales
        /// gather method, and a type record added later is not seen for the life of this instance.
        /// </summary>
        private void getSalesInvCodeParams(string invCode, out bool include, out bool isCredit, out bool isLianiki, out bool isVoid)
        {
            // The out parameters must be assigned on every path before the cache lookup, so they
            // are zeroed here and then overwritten from the cache entry.
            include = false;
            isCredit = false;
            isLianiki = false;
            isVoid = false;
            if (!salesInvCodeParamsCache.ContainsKey(invCode))
            {
                var par = new invCodeParams();
                SalesTypeArtablRec rec = (SalesTypeArtablRec)emDatabase.Artabl.SaleTypes.LoadRec(invCode);
                if (rec == null)
                {
                    par.include = false;
                    par.isCredit = false;
                    par.isLianiki = false;
                    par.isVoid = false;
                }
                else
                {
                    par.include = rec.MyfInfoInclude;
                    par.isCredit = rec.MyfInfoIsCredit;
                    par.isLianiki = rec.MyfInfoIsLianiki;
                    par.isVoid = rec.MyfInfoIsVoid;
                }
                // Safe to Add without a duplicate check, because this branch only runs when the
                // key is absent.
                salesInvCodeParamsCache.Add(invCode, par);
            }
            include = salesInvCodeParamsCache[invCode].include;
            isCredit = salesInvCodeParamsCache[invCode].isCredit;
            isLianiki = salesInvCodeParamsCache[invCode].isLianiki;
            isVoid = salesInvCodeParamsCache[invCode].isVoid;
        }

        private Dictionary<string, invCodeParams> purchasesInvCodeParamsCache = new Dictionary<string, invCodeParams>();

        /// <summary>
        /// Same lookup-and-cache logic as the sales version, but reading PurchTypes and filling
        /// purchasesInvCodeParamsCache, so the two caches never share entries.
        /// </summary>
        private void getPurchasesInvCodeParams(string invCode, out bool include, out bool isCredit, out bool isLianiki, out bool isVoid)
        {
            include = false;
            isCredit = false;
            isLianiki = false;
            isVoid = false;
            if (!purchasesInvCodeParamsCache.ContainsKey(invCode))
            {
                var par = new invCodeParams();
                PurchTypeArtablRec rec = (PurchTypeArtablRec)emDatabase.Artabl.PurchTypes.LoadRec(invCode);
                if (rec == null)
                {
                    par.include = false;
                    par.isCredit = false;
                    par.isLianiki = false;
                    par.isVoid = false;
                }
                else
                {
                    par.include = rec.MyfInfoInclude;
                    par.isCredit = rec.MyfInfoIsCredit;
                    par.isLianiki = rec.MyfInfoIsLianiki;
                    par.isVoid = rec.MyfInfoIsVoid;
                }
                purchasesInvCodeParamsCache.Add(invCode, par);
            }
            include = purchasesInvCodeParamsCache[invCode].include;
            isCredit = purchasesInvCodeParamsCache[invCode].isCredit;
            isLianiki = purchasesInvCodeParamsCache[invCode].isLianiki;
            isVoid = purchasesInvCodeParamsCache[invCode].isVoid;
        }
        
        /// <summary>
        /// Emits one RevenueInvoice per included sale that is not isLianiki, within the inclusive
        /// FromDate..ToDate range. Those isLianiki sales are left to gatherCashRegisters, so each
        /// included sale is counted in exactly one of the two methods.
        /// </summary>
        protected override void gatherRevenueInvoices(Package target)
        {
            string sqlCondition
                = "INVDTE >= " + emDatabase.Driver.FormatDate(parameters.FromDate)
                + " AND INVDTE <= " + emDatabase.Driver.FormatDate(parameters.ToDate);
            bool include;
            bool isCredit;
            bool isLianiki;
            bool isVoid;
            // Only the key fields are enumerated first, so the full sale record is loaded only for
            // codes whose flags pass the filter.
            foreach (PrimaryKey pk in emDatabase.Sales.LoadIdentities(sqlCondition, "COMPANY"))
            {
                // INVCODE is read from the primary key itself, which lets the type check happen
                // before LoadRec.
                getSalesInvCodeParams(Cv.ToString(pk["INVCODE"]), out include, out isCredit, out isLianiki, out isVoid);
                if (include && !isLianiki)
                {
                    SaleRec sale = (SaleRec)emDatabase.Sales.LoadRec(pk);
                    // A key that cannot be reloaded, or a missing customer, throws and aborts the
                    // whole gather instead of silently dropping the invoice.
                    if (sale == null)
                        throw new Exception("Δεν βρέθηκε η πώληση " + Cv.ToString(pk["INVCODE"]) + "-" + Cv.ToString(pk["SEIRA"]) + "-" + Cv.ToString(pk["INVNO"]));
                    CustomerRec customer = emDatabase.Customers.LoadRec(sale.CustNo);
                    if (customer == null)
                        throw new Exception("Δεν βρέθηκε ο πελάτης " + sale.CustNo + " από το παραστατικό " + sale.InvCode + "-" + sale.InvSeira + "-" +  sale.InvNo);
                    // Customers not flagged IncludeInKepyo are skipped without any check, so their
                    // AFM is validated only when they are actually reported.
                    if (customer.IncludeInKepyo)
                    {
                        assertAfm(customer.Afm, "Ο πελάτης " + customer.CustNo);
                        // Zero-value invoices are skipped. The test ignores the Parakrat amounts,
                        // so an invoice with SubsTotal 100, EpSubsTotal 0 and KenaSub 100 is
                        // dropped, while one with ParakratSub equal to its net is still reported
                        // with a zero amount.
                        if (sale.SubsTotal + sale.EpSubsTotal - sale.KenaSub != 0)
                        {
                            // Example: SubsTotal 100, EpSubsTotal 20, KenaSub 10, ParakratSub 5
                            // gives 105. Amounts stay unsigned here, and credit or void status
                            // travels only in the IsCredit and IsVoid flags.
                            Decimal cleanAmount = sale.SubsTotal + sale.EpSubsTotal - sale.KenaSub - sale.ParakratSub;
                            Decimal vatAmount = sale.TaxsTotal + sale.EpTaxsTotal - sale.KenaTax - sale.ParakratTax;

                            RevenueInvoice inv = new RevenueInvoice();
                            // Builds the id as the code followed by the series left-padded to 2
                            // digits and the number padded to 8. For example, code TP, series 1
                            // and number 345 give TP0100000345. PadLeft never truncates, so a
                            // 3-digit series yields a longer id.
                            inv.UniqueId = sale.InvCode + Cv.ToString(sale.InvSeira).PadLeft(2, '0') + Cv.ToString(sale.InvNo).PadLeft(8, '0');
                            inv.Date = sale.InvDate;
                            inv.Afm = customer.Afm;
                            inv.Company = customer.Company;
                            inv.AmountWithoutVat = cleanAmount;
                            inv.VatAmount = vatAmount;
                            inv.IsCredit = isCredit;
                            inv.IsVoid = isVoid;
							assertTwoDecimals(inv.AmountWithoutVat, "Η καθαρή αξία της πώλησης " + sale.InvCode + " " + sale.InvSeira + " " + sale.InvNo);
							assertTwoDecimals(inv.VatAmount, "Η αξία ΦΠΑ της πώλησης " + sale.InvCode + " " + sale.InvSeira + " " + sale.InvNo);
                            target.RevenueInvoices.Add(inv);
                            // The source row repeats the same net and VAT amounts as the invoice,
                            // so the detail listing adds up to the reported figures.
                            if (parameters.ShowInvoices)
                            {
                                target.RevenuesSources.Add(new TxnSource(
                                        QuarofenProgram.Em,
                                        sale.GetFriendlyIdentification(),
                                        sale.InvDate,
                                        sale.Company,
                                        cleanAmount,
                                        vatAmount
                                    ));
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds no data of its own from Em and relies on the Package to regroup what is already in
        /// it.
        /// </summary>
        protected override void gatherGroupedRevenues(Package target)
        {
            target.GroupRevenueInvoices();
        }
        
        /// <summary>
        /// Produces grouped cash-register lines from two inputs: a single unnamed line summing all
        /// included isLianiki sales, followed by one line per cash-register machine built from its
        /// monthly totals.
        /// </summary>
        protected override void gatherCashRegisters(Package target)
        {
            string sqlCondition
                = "INVDTE >= " + emDatabase.Driver.FormatDate(parameters.FromDate)
                + " AND INVDTE <= " + emDatabase.Driver.FormatDate(parameters.ToDate);
            bool include;
            bool isCredit;
            bool isLianiki;
            bool isVoid;
            // These accumulators are shared by both phases and reset before each machine. theDate
            // ends as the date of the last sale processed in enumeration order, which need not be
            // the latest date.
            Decimal cleanAmount = 0;
            Decimal vatAmount = 0;
            DateTime theDate = DateTime.MinValue;
            foreach (PrimaryKey pk in emDatabase.Sales.LoadIdentities(sqlCondition, "COMPANY"))
            {
                getSalesInvCodeParams(Cv.ToString(pk["INVCODE"]), out include, out isCredit, out isLianiki, out isVoid);
                if (include)
                {
                    if (isLianiki)
                    {
                        SaleRec sale = (SaleRec)emDatabase.Sales.LoadRec(pk);
                        if (sale == null)
                            throw new Exception("Δεν βρέθηκε η πώληση " + Cv.ToString(pk["INVCODE"]) + "-" + Cv.ToString(pk["SEIRA"]) + "-" + Cv.ToString(pk["INVNO"]));
                        CustomerRec customer = emDatabase.Customers.LoadRec(sale.CustNo);
                        if (customer == null)
                            throw new Exception("Δεν βρέθηκε ο πελάτης " + sale.CustNo + " από το παραστατικό " + sale.InvCode + "-" + sale.InvSeira + "-" + sale.InvNo);
                        if (customer.IncludeInKepyo)
                        {
                            // The sign is -1 for credit codes and is flipped again for void codes.
                            // A credit void therefore counts +1, and a void non-credit counts -1.
                            Int32 sign = (isCredit) ? -1 : 1;
                            if (isVoid)
                                sign *= -1;
                            // Unlike revenue invoices, the Kena and Parakrat amounts are not
                            // subtracted and there is no zero-value skip. Example: SubsTotal 50
                            // and EpSubsTotal 10 on a credit code add -60.
                            Decimal cleanAmount_inv = (sale.SubsTotal + sale.EpSubsTotal) * sign;
                            Decimal vatAmount_inv = (sale.TaxsTotal + sale.EpTaxsTotal) * sign;
							assertTwoDecimals(cleanAmount_inv, "Η καθαρή αξία της πώλησης " + sale.InvCode + " " + sale.InvSeira + " " + sale.InvNo);
							assertTwoDecimals(vatAmount_inv, "Η αξία ΦΠΑ της πώλησης " + sale.InvCode + " " + sale.InvSeira + " " + sale.InvNo);
                            cleanAmount += cleanAmount_inv;
                            vatAmount += vatAmount_inv;
                            theDate = sale.InvDate;
                            if (parameters.ShowInvoices)
                            {
                                target.CashRegSources.Add(new TxnSource(
                                        QuarofenProgram.Em,
                                        sale.GetFriendlyIdentification(),
                                        sale.InvDate,
                                        sale.Company,
                                        cleanAmount_inv,
                                        vatAmount_inv
                                    ));
                            }
                        }
                    }
                }
            }
            // The unnamed line (empty CashRegisterId) is added only when the signed sums are
            // non-zero, so credits that exactly cancel the sales produce no line.
            if (cleanAmount != 0 || vatAmount != 0)
            {
                GroupedCashRegister gr = new GroupedCashRegister();
                gr.CashRegisterId = String.Empty;
                gr.AmountWithoutVat = cleanAmount;
                gr.VatAmount = vatAmount;
                gr.Date = theDate;
                target.GroupedCashRegisters.Add(gr);
            }

            // Μηχανήματα
            foreach (CashRegArtablRec cashReg in emDatabase.Artabl.CashRegisters.LoadRecords())
            {
                // Machine totals are filtered by the month range rather than by dates, and they
                // are matched on the machine's PaCode.
                sqlCondition
                    = "CASHREG_CODE = " + emDatabase.Driver.FormatString(cashReg.PaCode)
                    + " AND MONTH >= " + emDatabase.Driver.FormatDecimal(parameters.FromMonth)
                    + " AND MONTH <= " + emDatabase.Driver.FormatDecimal(parameters.ToMonth);
                // The reset keeps the sales sums from the first phase, and each earlier machine's
                // sums, from leaking into this machine's line.
                cleanAmount = 0;
                vatAmount = 0;
                foreach (CashRegTotalsRec totals in emDatabase.CashRegTotals.LoadMany(sqlCondition))
                {
                    cleanAmount += totals.Sub;
                    vatAmount += totals.Tax;
                    if (parameters.ShowInvoices)
                    {
                        // Each totals row becomes its own source row, dated FromDate because the
                        // totals carry only a month.
                        target.CashRegSources.Add(new TxnSource(
                                QuarofenProgram.Em,
                                "Cash Reg. " + cashReg.PaCode,
                                parameters.FromDate,
                                "(πελάτης ταμειακής)",
                                totals.Sub,
                                totals.Tax
                            ));
                    }
                }
                // The line is keyed by the machine's TaxisNetNumber and dated ToDate. A machine
                // whose totals are all zero produces no line.
                if (cleanAmount != 0 || vatAmount != 0)
                {
                    GroupedCashRegister gr = new GroupedCashRegister();
                    gr.CashRegisterId = cashReg.TaxisNetNumber;
                    gr.AmountWithoutVat = cleanAmount;
                    gr.VatAmount = vatAmount;
                    gr.Date = parameters.ToDate;
                    target.GroupedCashRegisters.Add(gr);
                }
            }
        }
        
        /// <summary>
        /// Reports included purchases that are not isLianiki, one AddGroupedExpense call per
        /// purchase, carrying the vendor AFM. The zero-value skip and the amount formulas match
        /// those used for sales revenue invoices.
        /// </summary>
        protected override void gatherGroupedExpenses(Package target)
        {
            string sqlCondition
                = "INVDTE >= " + emDatabase.Driver.FormatDate(parameters.FromDate)
                + " AND INVDTE <= " + emDatabase.Driver.FormatDate(parameters.ToDate);
            bool include;
            bool isCredit;
            bool isLianiki;
            bool isVoid;
            foreach (PrimaryKey pk in emDatabase.Purchases.LoadIdentities(sqlCondition, "COMPANY"))
            {
                getPurchasesInvCodeParams(Cv.ToString(pk["INVCODE"]), out include, out isCredit, out isLianiki, out isVoid);
                if (include && !isLianiki)
                {
                    PurchRec purchase = (PurchRec)emDatabase.Purchases.LoadRec(pk);
                    if(purchase == null)
                        throw new Exception("Δεν βρέθηκε η αγορά " + Cv.ToString(pk["INVCODE"]) + "-" + Cv.ToString(pk["SEIRA"]) +  "-" +  Cv.ToString(pk["INVNO"]));
                    VendorRec vendor = emDatabase.Vendors.LoadRec(purchase.VendNo);
                    if (vendor == null)
                        throw new Exception("Δεν βρέθηκε ο προμηθευτής " + purchase.VendNo + " από το παραστατικό " + purchase.InvCode + "-" + purchase.InvSeira + "-" + purchase.InvNo);
                    if (vendor.IncludeInKepyo)
                    {
                        // The AFM is asserted only for vendors included in the report, after the
                        // vendor has been found.
                        assertAfm(vendor.Afm, "Ο προμηθευτής " + vendor.VendNo);
                        if (purchase.SubsTotal + purchase.EpSubsTotal - purchase.KenaSub != 0)
                        {
                            Decimal cleanAmount = purchase.SubsTotal + purchase.EpSubsTotal - purchase.KenaSub - purchase.ParakratSub;
                            Decimal vatAmount = purchase.TaxsTotal + purchase.EpTaxsTotal - purchase.KenaTax - purchase.ParakratTax;
							assertTwoDecimals(cleanAmount, "Η καθαρή αξία της αγοράς " + purchase.InvCode + " " + purchase.InvSeira + " " + purchase.InvNo);
							assertTwoDecimals(vatAmount, "Η αξία ΦΠΑ της αγοράς " + purchase.InvCode + " " + purchase.InvSeira + " " + purchase.InvNo);
                            // A void purchase is passed with isCredit inverted, so a void credit
                            // is reported as a non-credit. It also gets -1 in the final argument,
                            // the position the Gl source fills with a transaction count.
                            target.AddGroupedExpense(
                                	vendor.Afm, vendor.Company, isVoid ? !isCredit : isCredit,
                                    cleanAmount, vatAmount, vendor.NonObligedForKepyo, purchase.InvDate, isVoid ? -1 : 1
                                );
                            if (parameters.ShowInvoices)
                            {
                                target.ExpensesSources.Add(new TxnSource(
                                        QuarofenProgram.Em,
                                        purchase.GetFriendlyIdentification(),
                                        purchase.InvDate,
                                        purchase.Company,
                                        cleanAmount,
                                        vatAmount
                                    ));
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Sums included isLianiki purchases, signed the same way as the isLianiki sales, into the
        /// package's other-expenses totals instead of adding per-vendor lines.
        /// </summary>
        protected override void gatherOtherExpenses(Package target)
        {
            string sqlCondition
                = "INVDTE >= " + emDatabase.Driver.FormatDate(parameters.FromDate)
                + " AND INVDTE <= " + emDatabase.Driver.FormatDate(parameters.ToDate);
            bool include;
            bool isCredit;
            bool isLianiki;
            bool isVoid;
            foreach (PrimaryKey pk in emDatabase.Purchases.LoadIdentities(sqlCondition, "COMPANY"))
            {
                getPurchasesInvCodeParams(Cv.ToString(pk["INVCODE"]), out include, out isCredit, out isLianiki, out isVoid);
                if (include)
                {
                    if (isLianiki)
                    {
                        PurchRec purchase = (PurchRec)emDatabase.Purchases.LoadRec(pk);
                        if (purchase == null)
                            throw new Exception("Δεν βρέθηκε η αγορά " + Cv.ToString(pk["INVCODE"]) + "-" + Cv.ToString(pk["SEIRA"]) + "-" + Cv.ToString(pk["INVNO"]));
                        VendorRec vendor = emDatabase.Vendors.LoadRec(purchase.VendNo);
                        if (vendor == null)
                            throw new Exception("Δεν βρέθηκε ο προμηθευτής " + purchase.VendNo + " από το παραστατικό " + purchase.InvCode + "-" + purchase.InvSeira + "-" + purchase.InvNo);
                        if (vendor.IncludeInKepyo)
                        {
                            // A credit gives -1 and a void flips it again, so purchases on a
                            // credit void code add positively.
                            Int32 sign = (isCredit) ? -1 : 1;
                            if (isVoid)
                                sign *= -1;
                            Decimal cleanAmount = (purchase.SubsTotal + purchase.EpSubsTotal) * sign;
                            Decimal vatAmount = (purchase.TaxsTotal + purchase.EpTaxsTotal) * sign;
							assertTwoDecimals(cleanAmount, "Η καθαρή αξία της αγοράς " + purchase.InvCode + " " + purchase.InvSeira + " " + purchase.InvNo);
							assertTwoDecimals(vatAmount, "Η αξία ΦΠΑ της αγοράς " + purchase.InvCode + " " + purchase.InvSeira + " " + purchase.InvNo);
                            // The totals accumulate with +=, so amounts already in the package are
                            // kept. OtherExpensesDate ends as the date of the last purchase
                            // processed.
                            target.OtherExpensesAmountWithoutVat += cleanAmount;
                            target.OtherExpensesVatAmount += vatAmount;
                            target.OtherExpensesDate = purchase.InvDate;
                            if (parameters.ShowInvoices)
                            {
                                target.OtherExpensesSources.Add(new TxnSource(
                                        QuarofenProgram.Em,
                                        purchase.GetFriendlyIdentification(),
                                        purchase.InvDate,
                                        purchase.Company,
                                        cleanAmount,
                                        vatAmount
                                    ));
                            }
                        }
                    }
                }
            }
        }
    }
}
