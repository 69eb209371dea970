/*
 * Rebuilds the stored balances from their component totals, in one transaction covering items,
 * customers and vendors in that order. Each record is loaded by its identity and its balance is
 * recomputed from opening and year-to-date figures. Only customers and vendors are updated by
 * naming the YPOLOIPO field. One counter spans all three loops for progress, and any exception
 * rolls back every change made so far.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Em;

namespace Management.Runnables
{
    class RecalculateYpoloipa : RunnableBase
    {
        Em.EmDatabase database;

        public RecalculateYpoloipa(QuarofenEnvironment environment)
            : base(environment)
        {
            this.caption = "Επανυπολογισμός υπολοίπων";
            this.description = "Η επιλογή αυτή επανυπολογίζει τα πεδία ΥΠΟΛΟΙΠΑ ΠΟΣΟΤΗΤΑΣ-ΑΞΙΑΣ\r\nμε βάση τα πεδία ΠΟΣΟΤΗΤΕΣ-ΑΞΙΕΣ ΕΙΣΑΓΩΓΩΝ-ΕΞΑΓΩΓΩΝ ΑΠΟΓΡΑΦΗΣ-ΧΡΗΣΗΣ για Αποθήκη,\r\nκαι με βάση ΧΡΕΩΣΗ-ΠΙΣΤΩΣΗ για Πελάτες και Προμηθευτές";
        }

        protected override void onRunBackground()
        {
            this.database = new EmDatabase(new EmEnvironment(this.environment), this.company.Id, this.year);
            this.database.OpenDatabase(false);

            int qItems = this.database.Items.Count(null);
            int qCustomers = this.database.Customers.Count(null);
            int qVendors = this.database.Vendors.Count(null);

            int i = 0;
            // The three counts are added so the percentage runs once across all three loops. With
            // 10 items, 5 customers and 5 vendors, the first customer reports 10*100/20 = 50%.
            int num = qItems + qCustomers + qVendors;
            if (num == 0) return;

            try
            {
                this.database.Driver.BeginTransaction();

                foreach (PrimaryKey id in this.database.Items.LoadIdentities(string.Empty, "ITEM"))
                {
                    string itemCode = (string)id["ITEM"];
                    worker.ReportProgress(i++ * 100 / num, "Είδος " + itemCode);

                    ItemRec item = this.database.Items.LoadRec(itemCode);
                    if (item == null) continue;

                    // Quantity balance is opening receipts minus opening issues plus this year's
                    // receipts minus this year's issues. For example, 10 - 2 + 5 - 3 = 10. The
                    // value fields are not recalculated here.
                    item.YpoloipoQty = item.ApEisQty - item.ApExQty + item.YtdEisQty - item.YtdExQty;
                    // Unlike the customer and vendor updates below, this call names no field.
                    item.Update();
                }

                foreach (PrimaryKey id in this.database.Customers.LoadIdentities(string.Empty, "CUSTNO"))
                {
                    string custNo = (string)id["CUSTNO"];
                    worker.ReportProgress(i++ * 100 / num, "Πελάτης " + custNo);

                    CustomerRec cust = this.database.Customers.LoadRec(custNo);
                    if (cust == null) continue;

                    // The account balance is opening debit minus opening credit plus year-to-date
                    // debit minus year-to-date credit. For example, 100 - 40 + 30 - 20 = 70. Only
                    // the YPOLOIPO column is written back.
                    cust.Ypoloipo = cust.ApXrevsh - cust.ApPistvsh + cust.YtdXr - cust.YtdPi;
                    cust.Update("YPOLOIPO");
                }

                foreach (PrimaryKey id in this.database.Vendors.LoadIdentities(string.Empty, "VENDNO"))
                {
                    string vendNo = (string)id["VENDNO"];
                    worker.ReportProgress(i++ * 100 / num, "Προμ. " + vendNo);

                    VendorRec vend = this.database.Vendors.LoadRec(vendNo);
                    if (vend == null) continue;

                    vend.Ypoloipo = vend.ApXrevsh - vend.ApPistvsh + vend.YtdXr - vend.YtdPi;
                    vend.Update("YPOLOIPO");
                }

                this.database.Driver.CommitTransaction();
            }
            catch (Exception ex) { this.database.Driver.RollbackTransaction(); throw ex; }
            this.database.CloseDatabase();
        }
    }
}
