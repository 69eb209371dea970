/*
 * Wraps one warranty row, with typed properties that read and write its columns by name. Print
 * sends the record to the print form with domain WAR and code 01, using company data and macros
 * built from the record. Before each insert and update, the record rebuilds a keyboard-neutral
 * search text from the item, description, customer code and customer company.
 */
using System;
using EvriRio;
using EvriRio.PrintForms;
using Em;

namespace Em
{
    public class WarrantyRec : Record
    {
        public WarrantyRec(Table table)
            : base(table)
        {
            // Clear runs on construction, so a record made by WarrantiesTable.Create starts with
            // its fields reset.
            this.Clear();
        }

        #region Fields
        /// <summary>
        /// Each property is a thin wrapper; its column string must match a field declared in
        /// WarrantiesTable.
        /// </summary>
        public string Item
        {
            get { return this.strField("ITEM"); }
            set { this.setField("ITEM", value); }
        }

        public string Descrip
        {
            get { return this.strField("DESCRIP"); }
            set { this.setField("DESCRIP", value); }
        }

        public string SerialNum
        {
            get { return this.strField("SN"); }
            set { this.setField("SN", value); }
        }

        /// <summary>
        /// Date columns go through dateField, and numeric columns such as SALE_SEIRA go through
        /// intField.
        /// </summary>
        public DateTime Start
        {
            get { return this.dateField("START"); }
            set { this.setField("START", value); }
        }

        public DateTime End
        {
            get { return this.dateField("END"); }
            set { this.setField("END", value); }
        }

        public string CustNo
        {
            get { return this.strField("CUSTNO"); }
            set { this.setField("CUSTNO", value); }
        }

        public string CustCompany
        {
            get { return this.strField("CUST_COMPANY"); }
            set { this.setField("CUST_COMPANY", value); }
        }

        public string CustAddress1
        {
            get { return this.strField("CUST_ADDRESS1"); }
            set { this.setField("CUST_ADDRESS1", value); }
        }

        public string CustAddress2
        {
            get { return this.strField("CUST_ADDRESS2"); }
            set { this.setField("CUST_ADDRESS2", value); }
        }

        public string CustCity
        {
            get { return this.strField("CUST_CITY"); }
            set { this.setField("CUST_CITY", value); }
        }

        public string CustZip
        {
            get { return this.strField("CUST_ZIP"); }
            set { this.setField("CUST_ZIP", value); }
        }

        public string CustPhone1
        {
            get { return this.strField("CUST_PHONE1"); }
            set { this.setField("CUST_PHONE1", value); }
        }

        public string CustPhone2
        {
            get { return this.strField("CUST_PHONE2"); }
            set { this.setField("CUST_PHONE2", value); }
        }

        public string SaleInvcode
        {
            get { return this.strField("SALE_INVCODE"); }
            set { this.setField("SALE_INVCODE", value); }
        }

        public int SaleSeira
        {
            get { return this.intField("SALE_SEIRA"); }
            set { this.setField("SALE_SEIRA", value); }
        }

        public int SaleInvNo
        {
            get { return this.intField("SALE_INVNO"); }
            set { this.setField("SALE_INVNO", value); }
        }

        public DateTime SaleInvDate
        {
            get { return this.dateField("SALE_INVDTE"); }
            set { this.setField("SALE_INVDTE", value); }
        }

        public string VendNo
        {
            get { return this.strField("VENDNO"); }
            set { this.setField("VENDNO", value); }
        }

        public string VendCompany
        {
            get { return this.strField("VEND_COMPANY"); }
            set { this.setField("VEND_COMPANY", value); }
        }

        public string PurchInvcode
        {
            get { return this.strField("PURCH_INVCODE"); }
            set { this.setField("PURCH_INVCODE", value); }
        }

        public int PurchSeira
        {
            get { return this.intField("PURCH_SEIRA"); }
            set { this.setField("PURCH_SEIRA", value); }
        }

        public int PurchInvNo
        {
            get { return this.intField("PURCH_INVNO"); }
            set { this.setField("PURCH_INVNO", value); }
        }

        public DateTime PurchInvDate
        {
            get { return this.dateField("PURCH_INVDTE"); }
            set { this.setField("PURCH_INVDTE", value); }
        }
        /// <summary>
        /// Any value set here is replaced by onBeforeInsert and onBeforeUpdate.
        /// </summary>
        public string KeyboardNeutralSearch
        {
            get { return this.strField("KB_NEUTRAL_SEARCH"); }
            set { this.setField("KB_NEUTRAL_SEARCH", value); }
        }
        public string Notes
        {
            get { return this.strField("NOTES"); }
            set { this.setField("NOTES", value); }
        }
        #endregion
        #region Print
        public void Print(bool ignoreErrors)
        {
            // With ignoreErrors set, a missing WAR/01 form ends the call silently; without it,
            // printing goes ahead regardless.
            if(ignoreErrors && !this.table.Database.Environment.RootTables.PrintForms.RecExists("WAR", "01"))
                return;

            ExecutorParams execParms=new ExecutorParams(this.table.Database.Environment.RootTables);
            // For item "A1" with serial number "S9", the job caption becomes "Εγγύηση A1 S9".
            execParms.JobCaption="Εγγύηση " + this.Item + " " + this.SerialNum;
            execParms.PrintFormDomain="WAR";
            execParms.PrintFormCode="01";
            execParms.PrinterName=this.table.Database.Environment.DefaultPrinter;
            // The cast requires this table's database to be an EmDatabase.
            CompanyData companyData=((EmDatabase) this.table.Database).CompanySettings.GetCompanyData();

            PrintFormMacros macros=new PrintFormMacros();
            // Macros come from this table and record only; the other inputs are passed as null or
            // default.
            EmPrintFormMacros.GeneratePrintFormMacros(macros, this.table,
                this, null, null, default(EvriRio.Gsis.TaxMachineType));

            Executor exec=new Executor();
            exec.PrintAsForm(execParms, companyData, macros, null);
        }
        #endregion

        #region BeforeInsert/Update events
        protected override void onBeforeInsert()
        {
            base.onBeforeInsert();
            // The text is joined with spaces before conversion: item "A1", description "Pump",
            // customer "C7" and company "North" give "A1 Pump C7 North".
            KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(Item+" "+Descrip+ " "+ CustNo+" "+CustCompany);
        }
        protected override void onBeforeUpdate()
        {
            base.onBeforeUpdate();
            // This formula is repeated from onBeforeInsert, so both must change together; existing
            // rows only pick up a change when they are saved again, as migrateKbNeutralSearch
            // does.
            KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(Item + " " + Descrip + " " + CustNo + " " + CustCompany);
        }
        #endregion

    }
}
