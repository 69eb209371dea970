/*
 * Prints, for one transaction domain, each matching document's header line followed by its detail
 * lines sorted by APXVROS, shelf and item. The constructor picks the master table from the domain,
 * and Prepare stores the criteria. onRun then loads the matching document identities and prints
 * every document in turn. printDetailLines adds a SHELF value taken from the item records to each
 * line, caching shelves per item code for as long as the report instance lives.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

using Em.Artabl.Records;

namespace Em
{
    /// <summary>
    /// Prints a list of stock movements, eg pick list for sales
    /// </summary>
    class PickListReport : EmReportBase
    {
        /// <summary>
        /// Extends the standard transaction criteria with a page-break option; the domain is
        /// appended both to the caption and to the key, so each domain gets a distinct key.
        /// </summary>
        public class Criteria: BaseCriteriaTransactions
        {
            public Criteria(EmDatabase database, TransactionDomain domain, string caption)
                : base(database, domain, caption+" - "+QuarofenStr.GetEnumDescription(domain), "pickList" + domain.ToString())
            {
                init();
            }

            void init()
            {
                criteria.Add(new GapCriterio());
                criteria.Add(new BooleanCriterio("Νέα σελίδα ανά παραστατικό", "NewPagePerInvoice", false));
            }

            /// <summary>
            /// Read-only; the value is set only through the boolean criterion registered in init.
            /// </summary>
            public bool NewPagePerInvoice
            {
                get { return Cv.ToBool(this["NewPagePerInvoice"]); }
            }
        }

        private TransactionDomain domain;
        /// <summary>
        /// Table from which document identities and records are loaded; it is chosen once from the
        /// domain in the constructor.
        /// </summary>
        private Table masterTable;

        private string linesTableName = string.Empty;

        /// <summary>
        /// Only Sales shows the customer column and only Purchases the vendor column; for the other
        /// two domains the code and name columns are left out of both the header and the master
        /// lines.
        /// </summary>
        private bool showCustomer;
        private bool showVendor;

        private Criteria criteria;
        /// <summary>
        /// Cache from item code to shelf; it lives on the report instance, so each item is loaded
        /// at most once across all printed documents, and items that fail to load are cached as an
        /// empty shelf.
        /// </summary>
        private Dictionary<string, string> shelvesByItemCode = new Dictionary<string,string>();

        public PickListReport(EmDatabase database, TransactionDomain domain)
            : base(database)
        {
            this.domain = domain;

            this.Caption = "Pick List - Put Away List";
            FontSize = 11;
            masterTable = null;
            // Any domain other than these four throws, so masterTable is always set once
            // construction succeeds.
            if (domain == TransactionDomain.Sales)
            {
                masterTable = database.Sales;
            }
            else if (domain == TransactionDomain.Purchases)
            {
                masterTable = database.Purchases;
            }
            else if (domain == TransactionDomain.Diakinisi)
            {
                masterTable = database.Diakinisi;
            }
            else if (domain == TransactionDomain.Paragogi)
            {
                masterTable = database.Paragogi;
            }
            else
                throw (new Exception("Unknown domain " + domain));

            showCustomer = domain == TransactionDomain.Sales;
            showVendor = domain == TransactionDomain.Purchases;
        }

        public override BaseCriteria CreateCriteria()
        {
            return new Criteria(database, domain, this.Caption);
        }

        public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
        {
            if (!(criteria is Criteria))
                throw (new ArgumentException("Criteria is wrong type"));
            this.criteria = (Criteria)criteria;
            return true;
        }

        protected override void onRun(IReportPaginator paginator)
        {
            // Document identities come from the criteria's filter and order; each document and its
            // lines are loaded inside the loop.
            List<PrimaryKey> recordIds = masterTable.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());

            for (int i = 0; i < recordIds.Count; i++)
            {
                // Cancelling returns without calling ReportFinished.
                if (paginator.Canceled)
                    return;

                paginator.NotifyProgress(i * 100 / recordIds.Count);

                TransactionMasterRec masterRec = (TransactionMasterRec)masterTable.LoadRec(recordIds[i]);
                if (masterRec == null)
                    continue;

                printMasterRec(masterRec, paginator);
                printDetailLines(masterRec, paginator);

                // With the option on, each document ends its page, so the next one starts on a new
                // page.
                if (criteria.NewPagePerInvoice)
                    paginator.PageFinished();
            }

            paginator.ReportFinished();
        }

        protected override void onHeaderNeeded(IReportPaginator paginator)
        {
            standardPageHeader(paginator);

            paginator.AddString("Παραστατικό", 15, HorizontalAlignment.Left);
            paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
            // This is the same condition printMasterRec uses, so the master header and the master
            // lines keep the same columns.
            if (showCustomer || showVendor)
            {
                paginator.AddString("Συμβ/νος", 10, HorizontalAlignment.Left);
                paginator.AddString("Επωνυμία", 30, HorizontalAlignment.Left);
            }
            paginator.LineFinished();

            paginator.AddString("Χώρος", 5, HorizontalAlignment.Left);
            paginator.AddString("Ράφι", 12, HorizontalAlignment.Left);
            paginator.AddString("Είδος", 18, HorizontalAlignment.Left);
            paginator.AddString("Περιγραφή", 35, HorizontalAlignment.Left);
            // The lot column appears only when both the license and the flag allow it;
            // printDetailLines tests the same condition so that detail cells stay aligned with
            // this header.
            if (database.Environment.License.Special_ItemLots && database.Environment.Flags.IsOn(EmFlags.ShowLotColumns))
                paginator.AddString("Παρτίδα", 18, HorizontalAlignment.Left);
            paginator.AddString("Ποσότητα", 12, HorizontalAlignment.Right);
            paginator.LineFinished();

            paginator.SeparatorLine(false);
        }

        private void printMasterRec(TransactionMasterRec rec, IReportPaginator paginator)
        {
            paginator.AddString(rec.GetFriendlyIdentification(), 15, HorizontalAlignment.Left);
            paginator.AddDate(rec.InvDate, 8);
            if (showCustomer)
                paginator.AddString(Cv.ToString(rec["CUSTNO"]), 10, HorizontalAlignment.Left);
            if (showVendor)
                paginator.AddString(Cv.ToString(rec["VENDNO"]), 10, HorizontalAlignment.Left);
            if (showCustomer || showVendor)
                paginator.AddString(Cv.ToString(rec["COMPANY"]), 30, HorizontalAlignment.Left);
            paginator.LineFinished(rec);
        }

        private void printDetailLines(TransactionMasterRec masterRec, IReportPaginator paginator)
        {
            // The lines are loaded before the related list is read, enriched and sorted.
            masterRec.LoadLines();

            ModelList linesList = masterRec.RelatedModelList("Lines");

            //Add a SHELF column to the detail lines; each line has its item's shelf filled in
            foreach (ModelBase line in linesList)
            {
                string itemCode = Cv.ToString(line["ITEM"]);
                if (!shelvesByItemCode.ContainsKey(itemCode))
                {
                    ItemRec itemRec = database.Items.LoadRec(itemCode);
                    shelvesByItemCode[itemCode] = itemRec == null ? string.Empty : itemRec.Shelf;
                }
                // SHELF is written onto the line record itself, so the comparer and the print loop
                // read it like any other field.
                line["SHELF"] = shelvesByItemCode[itemCode];
            }

            // Sorting runs only after every line has a SHELF value, because the comparer uses it
            // as its second key.
            linesList.Sort(new ItemApxShelfComparer());

            paginator.SeparatorLine(false);

            foreach (Record record in linesList)
            {
                paginator.AddString(Cv.ToString(record["APXVROS"]), 5, HorizontalAlignment.Left);
                paginator.AddString(Cv.ToString(record["SHELF"]), 12, HorizontalAlignment.Left);
                paginator.AddString(Cv.ToString(record["ITEM"]), 18, HorizontalAlignment.Left);
                paginator.AddString(Cv.ToString(record["DESCRIP"]), 35, HorizontalAlignment.Left);
                if (database.Environment.License.Special_ItemLots && database.Environment.Flags.IsOn(EmFlags.ShowLotColumns))
                    paginator.AddString(Cv.ToString(record["LOT_ID"]), 18, HorizontalAlignment.Left);
                paginator.AddDecimal(Cv.ToDecimal(record["QTY"]), 12, 3);
                paginator.LineFinished(record);
            }

            paginator.SeparatorLine(false);
        }

        /// <summary>
        /// Orders lines by APXVROS, then SHELF, then ITEM, each compared as text with
        /// string.Compare, so numeric-looking values sort by characters: "10" comes before "9".
        /// </summary>
        protected class ItemApxShelfComparer : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                Record xx = (Record)x;
                Record yy = (Record)y;

                string fieldName = "APXVROS";
                int result = string.Compare(Cv.ToString(xx[fieldName]), Cv.ToString(yy[fieldName]));
                if (result != 0)
                    return result;

                fieldName = "SHELF";
                result = string.Compare(Cv.ToString(xx[fieldName]), Cv.ToString(yy[fieldName]));
                if (result != 0)
                    return result;

                fieldName = "ITEM";
                result = string.Compare(Cv.ToString(xx[fieldName]), Cv.ToString(yy[fieldName]));

                return result;
            }
        }
    }
}
