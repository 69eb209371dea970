/*
 * Vendor record that exposes VENDNO as the person code. Before a code change or a delete, it asks
 * the database whether other tables still refer to the vendor. When they do, it reports their
 * captions and stops. Otherwise it carries the operation out and cascades it to the dependent
 * tables. Inserts reject a blank or duplicate code, and PostToBridge forwards changes through
 * BridgeManager.
 */
using EvriRio;
using System;
using System.Collections.Generic;
namespace Em
{
    public class VendorRec : PersonRec
    {
        public VendorRec(Table table) : base(table)
        {
            Clear();
        }
        public string VendNo { get { return strField("VENDNO"); } set { setField("VENDNO", value); } }
        public override string PersonCode
        {
            get
            {
                return VendNo;
            }
            set
            {
                VendNo = value;
            }
        }
        public string Antiprosopos { get { return strField("ANTIPR"); } set { setField("ANTIPR", value); } }
        public string PrPlhr { get { return strField("PRPLHR"); } set { setField("PRPLHR", value); } }
        /// <summary>
        /// On refusal, the database fills the tables list with the tables that block the change.
        /// Their captions are joined into msg, and false is returned.
        /// </summary>
        public override bool CanChangeCode(ref string msg)
        {
            List<Table> tables = new List<Table>();
            if (!table.Database.CanChangeCode(this, VendNo, tables))
            {
                List<string> tableNames = tables.ConvertAll(t => t.Caption);
                msg = $"Ο κωδικός δεν μπορεί να αλλάξει γιατί ο προμηθευτής έχει κινήσεις\r\n\r\n(Πίνακες {String.Join(", ", tableNames)})";
                return false;
            }
            return true;
        }
        public override void ChangeCode(string newCode)
        {
            string oldCode = VendNo;
            // VENDNO is rewritten for every matching row, using the driver to format both codes as
            // literals. The in-memory code is then updated to match, and after that the old and
            // new codes are cascaded to the dependent tables.
            Table.MassUpdate($"VENDNO = {table.Database.Driver.FormatString(newCode)}", $"VENDNO = {table.Database.Driver.FormatString(oldCode)}");
            VendNo = newCode;
            table.Database.CascadeChangeCode(this, oldCode, newCode);
        }
        protected override void onBeforeInsert()
        {
            // The code is trimmed first, so a code made only of spaces counts as empty. The base
            // insert logic runs only once both checks have passed.
            if (VendNo.Trim().Length == 0)
                throw new Exception("Ο κωδικός δεν μπορεί να είναι κενός");
            if (((VendorTable)table).RecExists(VendNo))
                throw new Exception("Ο κωδικός αυτός υπάρχει ήδη");
            base.onBeforeInsert();
        }
        protected override void onBeforeDelete()
        {
            List<Table> tables = new List<Table>();
            // Throwing here aborts the delete and lists the tables that still hold references to
            // the vendor.
            if (!table.Database.CanDelete(this, VendNo, tables))
            {
                List<string> tableNames = tables.ConvertAll(t => t.Caption);
                throw new Exception($"Ο προμηθευτής δεν μπορεί να διαγραφεί γιατί έχει κινήσεις\r\n\r\n(Πίνακες {String.Join(", ", tableNames)})");
            }
            base.onBeforeDelete();
        }
        protected override void onAfterDelete()
        {
            // Dependent rows are cascaded only after the vendor row itself has been deleted.
            table.Database.CascadeDelete(this, VendNo);
            base.onAfterDelete();
        }
        public override void PostToBridge(BridgeChangeType changeType)
        {
            var db = (EmDatabase)Table.Database;
            EvriRio.BridgeManager.PostChange(changeType, db.Environment, db.Company.Id, db.Year, Table.Name, VendNo, "Προμηθευτές", VendNo, DateTime.Today, Company, ToFastText());
        }
    }
}
