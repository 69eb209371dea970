/*
 * Rebuilds the OLAP fact and dimension rows for one domain, sales ("PVL") or purchases ("AGR"),
 * chosen by forSales. Gather runs gatherBg in the background, which first deletes that domain's
 * old facts and dimensions in a committed transaction. It then opens each company-year database
 * that exists, keeps only document codes that post to a customer or vendor, and turns each
 * matching line into a FactsRec with signed amounts and derived date keys. Last, it reads the
 * distinct codes now stored in the facts and writes a caption row per code into the dimensions
 * table. Each company-year and the dimension pass commit separately, so a later failure leaves the
 * deletion and earlier company-years committed.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using EvriRio;
using System.Collections.Generic;

namespace Em.OLAP
{
    // Συλλέγει τα δεδομένα από την εκάστοτε εταιρία και ημερομηνία και τα αποθηκεύει στον πίνακα OLAP_FACTS.
    public class DataCollector
    {
        /// <summary>
        /// Target database that receives facts and dimensions; gatherDimensionsValues also uses it
        /// for every caption lookup.
        /// </summary>
        EmDatabase database;
        /// <summary>
        /// Every company id is paired with every year; pairs with no database are skipped.
        /// </summary>
        List<string> compIds;
        List<Year> years;
        /// <summary>
        /// Chooses sale or purchase tables, customer or vendor records, and the domain tag on every
        /// row written or deleted.
        /// </summary>
        bool forSales;

        /// <summary>
        /// Only stores the arguments; nothing is read or written until Gather runs.
        /// </summary>
        public DataCollector(EmDatabase database, List<string> compIds, List<Year> years, bool forSales)
        {
            this.database = database;
            this.compIds = compIds;
            this.years = years;
            this.forSales = forSales;
        }

        /// <summary>
        /// The work runs in gatherBg, which casts the sender to a BackgroundWorker for its progress
        /// reports.
        /// </summary>
        public void Gather(Form ownerForm)
        {
            Quest.Progress("Συλλογή δεδομένων OLAP", gatherBg, null, ownerForm);
        }

        /// <summary>
        /// The order matters: old rows go first so they are not mixed with new ones, and dimensions
        /// come after all facts because their captions are built from the distinct codes found in
        /// the new facts.
        /// </summary>
        void gatherBg(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker = (BackgroundWorker) sender;
            worker.ReportProgress(0, "Διαγραφή παλιών εγγραφών...");

            database.Driver.BeginTransaction();
            { 
                // Only rows of the current domain are removed, so a sales run leaves purchase rows
                // in place and vice versa.
                database.OlapFacts.MassDelete("DOMAIN = " + database.Driver.FormatString(forSales ? "PVL" : "AGR"));
                database.OlapDimensions.MassDelete("DOMAIN = " + database.Driver.FormatString(forSales ? "PVL" : "AGR"));
            }
            database.Driver.CommitTransaction();

            // Progress restarts from 0 for each company-year pair, because the percentage below
            // counts lines within one pair.
            foreach (string compId in compIds)
            {
                foreach (Year year in years)
                {
                    gatherDataFromCompanyYear(worker, database.Environment, compId, year);
                }
            }

            gatherDimensionsValues(worker);
        }

        /// <summary>
        /// Reads one company-year database and appends its facts to the target database. Without a
        /// database for the pair it returns before starting a transaction. On any exception the
        /// target transaction is rolled back and the exception raised again, and the finally block
        /// closes the source database whether or not an error occurred.
        /// </summary>
        void gatherDataFromCompanyYear(BackgroundWorker worker, EmEnvironment environment, string compId, Year year)
        {
            EmDatabase otherDatabase = new EmDatabase(environment, compId, year);
            if (!otherDatabase.DatabaseExists())
                return;

            database.Driver.BeginTransaction();
            try
            {
                worker.ReportProgress(0, "Ανοιγμα αρχείων");
                otherDatabase.OpenDatabase(false);

                worker.ReportProgress(0, "Φόρτωση συμπεριφορών");
                // Only document codes that post to a customer or vendor end up here. The lines
                // loaded below are limited to these codes, so lines of other document types never
                // become facts; with no such code there is nothing to load.
                Dictionary<string, invCodeBehaviour> invCodeBehaviours = gatherInvCodeBehaviours(otherDatabase);
                // One equality condition per qualifying code; SqlSyntax.Or joins them, so two
                // codes give two conditions matched by either.
                List<string> invCodeConditions = new List<string>();
                foreach (String invCode in invCodeBehaviours.Keys)
                    invCodeConditions.Add("INVCODE = " + database.Driver.FormatString(invCode));
                
                worker.ReportProgress(0, "Εύρεση εγγραφών, εταιρία " + compId + ", έτος " + year.Id);
                Table table = forSales ? (Table) otherDatabase.SaleLines : (Table) otherDatabase.PurchaseLines;
                // With no qualifying code the query is not run at all and an empty key list is
                // used, so no fact is written for this pair.
                List<PrimaryKey> pkeys = invCodeConditions.Count == 0 ? new List<PrimaryKey>() : table.LoadIdentities(SqlSyntax.Or(invCodeConditions), null);
                
                for (int i = 0; i < pkeys.Count; i++)
                {
                    worker.ReportProgress(i * 100 / pkeys.Count, "Συλλογή κινήσεων, εταιρία " + compId + ", έτος " + year.Id);

                    // A line whose record cannot be loaded is skipped.
                    SaleLinePurchLineBaseRec lineRec = (SaleLinePurchLineBaseRec) table.LoadRec(pkeys[i]);
                    if (lineRec != null)
                    {
                        // The lookup finds the code because the key query above was limited to the
                        // keys of this dictionary.
                        invCodeBehaviour invCodeBehaviour = invCodeBehaviours[lineRec.InvCode];
                        if (invCodeBehaviour != null)
                            includeTxnLine(otherDatabase, lineRec, invCodeBehaviour);
                    }
                }

                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                if (database.Driver != null)
                    database.Driver.RollbackTransaction();
                throw ex;
            }
            finally
            { 
                // Runs on success and on failure, so the source database is not left open.
                if (otherDatabase != null && otherDatabase.IsDatabaseOpen())
                    otherDatabase.CloseDatabase();
            }
        }

        /// <summary>
        /// Per-document-code rules: title, the sign that multiplies price, quantity and value, and
        /// whether the code counts as retail.
        /// </summary>
        class invCodeBehaviour
        {
            public string title;
            public int sign; // +1 ή -1
            public bool isLian; // αν false, είναι χονδρική
        }

        /// <summary>
        /// The parameter is the source company-year database, not the target field of the same
        /// name. A code qualifies when it posts to the customer (sales) or vendor (purchases) under
        /// either retail or wholesale. Retail wins: when its posting flag is set, isLian is true
        /// and the retail sign is used; otherwise the wholesale sign is used. For example, a code
        /// with both flags set gets isLian true and LianikiPostingSign.
        /// </summary>
        Dictionary<string, invCodeBehaviour> gatherInvCodeBehaviours(EmDatabase database)
        {
            Dictionary<string, invCodeBehaviour> result = new Dictionary<string, invCodeBehaviour>();

            foreach (ArtablRec rec in (forSales ? (SubTable) database.Artabl.SaleTypes : database.Artabl.PurchTypes).LoadRecords())
            {
                bool affectedCustomervendor, affectedLian;
                int sign;

                if (forSales)
                {
                    Em.Artabl.Records.SalesTypeArtablRec rec2 = (Em.Artabl.Records.SalesTypeArtablRec) rec;
                    affectedCustomervendor = rec2.LianikiPostingCustomer || rec2.XondrikiPostingCustomer;
                    affectedLian = rec2.LianikiPostingCustomer;
                    sign = rec2.LianikiPostingCustomer ? rec2.LianikiPostingSign : rec2.XondrikiPostingSign;
                }
                else
                {
                    Em.Artabl.Records.PurchTypeArtablRec rec2 = (Em.Artabl.Records.PurchTypeArtablRec) rec;
                    affectedCustomervendor = rec2.LianikiPostingVendor || rec2.XondrikiPostingVendor;
                    affectedLian = rec2.LianikiPostingVendor;
                    sign = rec2.LianikiPostingVendor ? rec2.LianikiPostingSign : rec2.XondrikiPostingSign;
                }

                if (affectedCustomervendor)
                {
                    invCodeBehaviour ib = new invCodeBehaviour();
                    ib.isLian = affectedLian;
                    ib.sign = sign;
                    ib.title = rec.PaDescr;
                    // Writing through the indexer means a repeated PaCode overwrites the earlier
                    // entry instead of throwing.
                    result[rec.PaCode] = ib;
                }
            }

            return result;
        }

        /// <summary>
        /// Cache of the last document header and person loaded, so consecutive lines of one
        /// document reuse them. The keys include company id and year, so a cached record is not
        /// reused across company-years even though this state lives for the whole run.
        /// </summary>
        SalePurchaseBaseRec lastMasterRec;
        string lastMasterKey;
        PersonRec lastPersonRec;
        string lastPersonKey;

        /// <summary>
        /// Writes one fact for a line, but only when its item, its document header and its customer
        /// or vendor can all be loaded; if any is missing the line is dropped without error. Header
        /// and person are looked up in the source database, while the fact goes into the target
        /// database's current transaction.
        /// </summary>
        void includeTxnLine(EmDatabase otherDatabase, SaleLinePurchLineBaseRec lineRec, invCodeBehaviour behaviour)
        {
            // Lazy load οι κεφαλίδες και τα πρόσωπα
            ItemRec itemRec = otherDatabase.Items.LoadRec(lineRec.Item);
            if (itemRec == null)
                return;

            // For example company 01, code A, series 1 and number 42 give "01-<year>-A-1-42".
            string masterKey = otherDatabase.Company.Id + "-" + otherDatabase.Year + "-" + lineRec.InvCode + "-" + lineRec.Seira + "-" + lineRec.InvNo;
            if (masterKey != lastMasterKey)
            {
                PrimaryKey pk = new PrimaryKey();
                pk["INVCODE"] = lineRec.InvCode;
                pk["SEIRA"] = lineRec.Seira;
                pk["INVNO"] = lineRec.InvNo;
                lastMasterRec = (SalePurchaseBaseRec) (forSales ? (Table) otherDatabase.Sales : (Table) otherDatabase.Purchases).LoadRec(pk);
                if (lastMasterRec == null)
                {
                    // Clearing the key makes the next line retry the load instead of reusing the
                    // null record under a matching key.
                    lastMasterKey = null;
                    return;
                }

                lastMasterKey = masterKey;
            }
            SalePurchaseBaseRec masterRec = lastMasterRec;

            string personField = forSales ? "CUSTNO" : "VENDNO";
            // The person comes from the line's own CUSTNO or VENDNO field, not from the header.
            string personKey = otherDatabase.Company.Id + "-" + otherDatabase.Year + "-" + Cv.ToString(lineRec[personField]);
            if (personKey != lastPersonKey)
            {
                PrimaryKey pk = new PrimaryKey();
                pk[personField] = lineRec[personField];
                lastPersonRec = (PersonRec) (forSales ? (Table) otherDatabase.Customers : (Table) otherDatabase.Vendors).LoadRec(pk);
                if (lastPersonRec == null)
                {
                    lastPersonKey = null;
                    return;
                }

                lastPersonKey = personKey;
            }
            PersonRec personRec = lastPersonRec;

            // Δημιούργησε το καινούριο FactsRec
            string domain = forSales ? "PVL" : "AGR";
            DateTime invDate = Cv.ToDateTime(lineRec["INVDTE"]);
            FactsRec factsRec = (FactsRec) database.OlapFacts.Create();
            factsRec.Domain = domain;
            factsRec.TxnCompanyId = otherDatabase.Company.Id;
            factsRec.TxnYearId = otherDatabase.Year.ToString();
            factsRec.TxnInvCode = lineRec.InvCode;
            factsRec.TxnSeira = lineRec.Seira;
            factsRec.TxnInvNo = lineRec.InvNo;
            factsRec.TxnLineNo = lineRec.LineNo;
            factsRec.DateYear = invDate.Year.ToString();
            // Months 1-3 give quarter 1, 4-6 give 2, and so on; month 8 gives (7 / 3) + 1 = 3,
            // stored as year + "-3", six characters, the length the quarter caption expects.
            int quarter = ((invDate.Month - 1) / 3) + 1;
            factsRec.DateQuarter = invDate.Year.ToString() + "-" + quarter;
            // Month is padded to two digits, e.g. August becomes year + "-08", seven characters.
            factsRec.DateMonth = invDate.Year.ToString() + "-" + invDate.Month.ToString().PadLeft(2, '0');
            // Plain seven-day blocks from 1 January: days 1-6 give week 1, day 7 gives week 2, day
            // 365 gives week 53. Padding keeps the value at seven characters.
            int week = invDate.DayOfYear / 7 + 1;
            factsRec.DateWeek = invDate.Year.ToString() + "-" + week.ToString().PadLeft(2, '0');
            // DayOfWeek counts Sunday as 0 through Saturday as 6, matching the fixed DATE_DOW rows
            // written later.
            factsRec.DateDow = ((int) invDate.DayOfWeek).ToString();
            factsRec.DateDate = Cv.ToString(invDate);
            factsRec.PersonCode = personRec.PersonCode;
            factsRec.PersonCommonCode = personRec.CommonCode;
            factsRec.PersonZip = personRec.Zip;
            factsRec.PersonJob = personRec.Job;
            factsRec.PersonTerr = personRec.Territory;
            factsRec.PersonDrom = personRec.Dromologio;
            // The person record's type follows forSales, so the cast picks the salesman for
            // customers and Antiprosopos for vendors.
            factsRec.PersonSalesMn = forSales ? ((CustomerRec) personRec).SalesMan : ((VendorRec) personRec).Antiprosopos;
            factsRec.PersonFeature = personRec.Feature;
            factsRec.PersonPraktoreio = personRec.Praktoreio;
            factsRec.PersonGroup = personRec.GroupCode;
            factsRec.ItemCode = itemRec.Item;
            factsRec.ItemCommonCode = itemRec.CommonCode;
            factsRec.ItemGroup = itemRec.Class;
            factsRec.ItemCategory = itemRec.Category;
            factsRec.ItemSupplier = itemRec.Supplier;
            factsRec.InvCode = masterRec.InvCode;
            // Stored as a Greek word rather than a code; no dimension row is written for this
            // field.
            factsRec.LianXondr = behaviour.isLian ? "Λιανική" : "Χονδρική";
            factsRec.PriceCode = masterRec.PriceCode;
            factsRec.Drom = masterRec.Dromologio;
            factsRec.ShipVia = masterRec.ShipVia;
            factsRec.Praktoreio = masterRec.Praktoreio;
            factsRec.SalesMan = masterRec.SalesMan;
            // For example sign -1 with quantity 3 and value 30 stores -3 and -30.
            factsRec.UnitPrice = lineRec.Price * behaviour.sign;
            factsRec.Qty = lineRec.Qty * behaviour.sign;
            factsRec.CleanValue = lineRec.ExtPrice * behaviour.sign;
            factsRec.Insert();
        }

        /// <summary>
        /// Returns the caption for a code; null or empty means no dimension row for that code.
        /// </summary>
        delegate string makeCaption(string code);

        /// <summary>
        /// Writes every dimension row in one transaction on the target database and rolls it back
        /// on error, leaving committed facts as they are. Captions come from the target database's
        /// tables, not from the source company-years. There are 22 progress steps against 23 ticks,
        /// so the last report is 21 * 100 / 23 = 91.
        /// </summary>
        void gatherDimensionsValues(BackgroundWorker worker)
        {
            int progress = 0;
            int ticks = 23;

            Table personsTable = forSales ? (Table) database.Customers : (Table) database.Vendors;
            string personsFieldName = forSales ? "CUSTNO" : "VENDNO";

            database.Driver.BeginTransaction();
            try
            {
                worker.ReportProgress(progress++ * 100 / ticks, "Τρίμηνα");
                resolveDimensionCaption("DATE_QUARTER", delegate (string dim)
                {
                    // Only the six-character form built in includeTxnLine is accepted; year + "-3"
                    // becomes year + " τριμ. 3".
                    if (dim.Length != 6)
                        return null;
                    return dim.Substring(0, 4) + " τριμ. " + dim.Substring(5, 1);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Μήνες");
                resolveDimensionCaption("DATE_MONTH", delegate (string dim)
                {
                    if (dim.Length != 7)
                        return null;
                    // Characters 6-7 give the month number, e.g. "08" gives 8, which indexes the
                    // months table to "Αυγ".
                    int month = Cv.ToInteger(QuarofenStr.SubStr(dim, 5, 2));
                    return months[month] + " " + dim.Substring(0, 4);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Εβδομάδες");
                resolveDimensionCaption("DATE_WEEK", delegate (string dim)
                {
                    if (dim.Length != 7)
                        return null;
                    int week = Cv.ToInteger(QuarofenStr.SubStr(dim, 5, 2));
                    // The week number loses its padding in the caption, e.g. "07" shows as 7.
                    return dim.Substring(0, 4) + " εβδ. " + week;
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Ημέρες εβδομάδας");
                // These seven rows are written directly, whether or not any fact has that weekday.
                insertDimension("DATE_DOW", "0", "Κυριακή");
                insertDimension("DATE_DOW", "1", "Δευτέρα");
                insertDimension("DATE_DOW", "2", "Τρίτη");
                insertDimension("DATE_DOW", "3", "Τετάρτη");
                insertDimension("DATE_DOW", "4", "Πέμπτη");
                insertDimension("DATE_DOW", "5", "Παρασκευή");
                insertDimension("DATE_DOW", "6", "Σάββατο");

                worker.ReportProgress(progress++ * 100 / ticks, "Επωνυμίες");
                resolveDimensionCaption("PERSON_CODE", delegate (string dim)
                {
                    if (dim.Length == 0)
                        return null;
                    // Looks the code up among the target database's customers or vendors; an
                    // unknown code gives no row.
                    PersonRec personRec = (PersonRec) personsTable.LoadRec(new PrimaryKey(personsFieldName, dim));
                    return personRec == null ? null : personRec.Company;
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Επαγγέλματα");
                resolveDimensionCaption("PERSON_JOB", delegate (string dim)
                {
                    return database.Artabl.Jobs.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Περιοχές");
                resolveDimensionCaption("PERSON_TERR", delegate (string dim)
                {
                    return database.Artabl.Territories.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Δρομολόγια");
                resolveDimensionCaption("PERSON_DROM", delegate (string dim)
                {
                    return database.Artabl.Dromologia.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Πωλητές");
                resolveDimensionCaption("PERSON_SALESMN", delegate (string dim)
                {
                    return (forSales ? database.Artabl.Salesmen : (SubTable)database.Artabl.Antiprosopoi).GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Χαρακτηρισμοί");
                resolveDimensionCaption("PERSON_FEATURE", delegate (string dim)
                {
                    return database.Artabl.Features.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Πρακτορεία");
                resolveDimensionCaption("PERSON_PRAKTOREIO", delegate (string dim)
                {
                    return database.Artabl.Praktoreia.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Ομάδες προσώπων");
                resolveDimensionCaption("PERSON_GROUP", delegate (string dim)
                {
                    return (forSales ? database.Artabl.CustomerGroups : (SubTable)database.Artabl.VendorGroups).GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Περιγραφές ειδών");
                resolveDimensionCaption("ITEM_CODE", delegate (string dim)
                {
                    if (dim.Length == 0)
                        return null;
                    ItemRec rec = (ItemRec) ((Table) database.Items).LoadRec(new PrimaryKey("ITEM", dim));
                    return rec == null ? null : rec.Descrip;
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Ομάδες ειδών");
                resolveDimensionCaption("ITEM_GROUP", delegate (string dim)
                {
                    return database.Artabl.ItemClasses.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Κατηγορίες ειδών");
                resolveDimensionCaption("ITEM_CATEGORY", delegate (string dim)
                {
                    return database.Artabl.ItemCategories.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Προμηθευτές ειδών");
                resolveDimensionCaption("ITEM_SUPPLIER", delegate (string dim)
                {
                    if (dim.Length == 0)
                        return null;
                    VendorRec rec = (VendorRec) ((Table) database.Vendors).LoadRec(new PrimaryKey("VENDNO", dim));
                    return rec == null ? null : rec.Company;
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Παραστατικά");
                resolveDimensionCaption("INVCODE", delegate (string dim)
                {
                    return (forSales ? database.Artabl.SaleTypes : (SubTable)database.Artabl.PurchTypes).GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Τιμοκατάλογοι");
                resolveDimensionCaption("PRICECODE", delegate (string dim)
                {
                    // Codes "0" and "9" get fixed captions; any other code is appended to the word
                    // for price list.
                    return dim.Length == 0 ? "Χωρίς τιμοκατάλογο" : (dim == "0" ?  "Χωρίς τιμοκατάλογο" : (dim == "9" ? "Τιμοκατάλογος επιπέδων" : "Τιμοκατάλογος " + dim));
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Δρομολόγια");
                resolveDimensionCaption("DROM", delegate (string dim)
                {
                    return database.Artabl.Dromologia.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Μεταφ. μέσα");
                resolveDimensionCaption("SHIPVIA", delegate (string dim)
                {
                    return database.Artabl.ShippingMeans.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Πρακτορεία");
                resolveDimensionCaption("PRAKTOREIO", delegate (string dim)
                {
                    return database.Artabl.Praktoreia.GetDescription(dim);
                });

                worker.ReportProgress(progress++ * 100 / ticks, "Πωλητές");
                resolveDimensionCaption("SALESMN", delegate (string dim)
                {
                    return (forSales ? database.Artabl.Salesmen : (SubTable)database.Artabl.Antiprosopoi).GetDescription(dim);
                });

                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Discards all dimension rows of this pass; the facts committed earlier stay.
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// Loads the distinct values of one facts column within the current domain and writes one
        /// dimension row per value. Empty codes and codes whose caption is null or empty are
        /// skipped, and because values are distinct each code is written once per column.
        /// </summary>
        void resolveDimensionCaption(string factsFieldName, makeCaption makeCaption)
        {
            List<FactsRec> list = new List<FactsRec>();
            database.OlapFacts.LoadMany("DOMAIN = " + database.Driver.FormatString(forSales ? "PVL" : "AGR"), null, "DISTINCT(" + factsFieldName + ")", list, 0);

            foreach (FactsRec rec in list)
            {
                string codeValue = Cv.ToString(rec[factsFieldName]);
                if (codeValue.Length == 0)
                    continue;

                string caption = makeCaption(codeValue);
                if (caption == null || caption.Length == 0)
                    continue;

                insertDimension(factsFieldName, codeValue, caption);
            }
        }

        /// <summary>
        /// Index 0 is blank so the month number 1-12 can index the table directly.
        /// </summary>
        static string[] months = { "", "Ιαν", "Φεβ", "Μαρ", "Απρ", "Μαϊ", "Ιουν", "Ιουλ", "Αυγ", "Σεπ", "Οκτ", "Νοε", "Δεκ" };

        /// <summary>
        /// Silently ignores an empty code or caption. Every row is tagged with the current domain,
        /// so the next run's delete by domain removes it.
        /// </summary>
        void insertDimension(string type, string code, string caption)
        {
            if (code == null || code.Length == 0 || caption == null || caption.Length == 0)
                return;

            DimensionRec rec = (DimensionRec) database.OlapDimensions.Create();
            rec.Domain = forSales ? "PVL" : "AGR";
            rec.Type = type;
            rec.Value = code;
            rec.Caption = caption;
            rec.Insert();
        }
    }
}
