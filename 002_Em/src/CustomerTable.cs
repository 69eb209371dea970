/*
 * Defines the customer record and the "arcust" table that stores it. The CustomerTable constructor
 * declares the schema: links to the "armast", "arcasr" and "axiogr" tables through CUSTNO, code
 * fields checked against Artabl.Pin lists, the columns, custom fields, indexes and lookup grid
 * columns. Create makes each row a CustomerRec. Before a code change, insert or delete,
 * CustomerRec asks the database whether other tables block it, and afterwards it passes the change
 * on to related tables through the database's cascade calls. It can also post itself to a bridge
 * and turn itself into, or fill itself from, a flat XML node. When the table structure is upgraded
 * past version 46, every row is loaded and re-saved through Update with KB_NEUTRAL_SEARCH.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.XML;

namespace Em
{
    /// <summary>
    /// One customer row: PersonRec fields plus the customer number, salesman and price-list code,
    /// with hooks that guard inserts, deletes and code changes.
    /// </summary>
    public class CustomerRec : PersonRec
    {
        public CustomerRec(Table table)
            : base(table)
        {
            // Records handed out by CustomerTable.Create start from the cleared state.
            this.Clear();
        }

        /// <summary>
        /// Unique primary key of the table (the "pk" index), stored as a string of up to 20
        /// characters.
        /// </summary>
        public string CustNo { get { return base.strField("CUSTNO"); } set { base.setField("CUSTNO", value); } }

        /// <summary>
        /// Maps the code inherited from PersonRec onto CUSTNO, so shared person code reads and
        /// writes the customer number.
        /// </summary>
        public override string PersonCode
        {
            get
            {
                return CustNo;
            }
            set
            {
                CustNo = value;
            }
        }

        /// <summary>
        /// Holds a code checked against the Artabl.Pin.Salesmen list through the SALESMN sub-table
        /// relation.
        /// </summary>
        public string SalesMan { get { return base.strField("SALESMN"); } set { base.setField("SALESMN", value); } }
        /// <summary>
        /// The PRICECODE column is one character wide.
        /// </summary>
        public string PriceCode { get { return base.strField("PRICECODE"); } set { base.setField("PRICECODE", value); } }

        /// <summary>
        /// Asks the database whether the current CustNo may change, and the database fills
        /// tableList with the tables that block it. On refusal msg lists their captions joined by
        /// ", ", so two blocking tables captioned A and B end in "(... A, B)", and the method
        /// returns false. When nothing blocks, it returns true and leaves msg as it was.
        /// </summary>
        public override bool CanChangeCode(ref string msg)
        {
            List<Table> tableList = new List<Table>();

            if (!table.Database.CanChangeCode(this, CustNo, tableList))
            {
                List<string> tableNames = tableList.ConvertAll(delegate(Table t) { return t.Caption; });
                msg = "Ο κωδικός δεν μπορεί να αλλάξει γιατί ο πελάτης έχει κινήσεις\r\n\r\n" +
                    "(Πίνακες " + String.Join(", ", tableNames) + ")";
                return false;
            }

            return true;
        }

        public override void ChangeCode(string newCode)
        {
            // The old code must be read before the assignment below, which replaces it with the
            // new one.
            string oldCode = this.CustNo;
            
            // Rewrites the table's own rows whose CUSTNO equals the old code, with both codes
            // quoted by the driver's FormatString.
            base.Table.MassUpdate("CUSTNO = " + this.table.Database.Driver.FormatString(newCode),
                "CUSTNO = " + this.table.Database.Driver.FormatString(oldCode));

            // Brings the in-memory record in line with the row just updated.
            this.CustNo = newCode;

            // Only after the customer row itself is updated are the related tables given the old
            // and new code to follow.
            table.Database.CascadeChangeCode(this, oldCode, newCode);
        }

        /// <summary>
        /// Runs before a new row is stored and stops the insert by throwing.
        /// </summary>
        protected override void onBeforeInsert()
        {
            // A code that is empty or only whitespace is refused, so "   " fails here.
            if (this.CustNo.Trim().Length == 0)
                throw new Exception("Ο κωδικός δεν μπορεί να είναι κενός");

            // The duplicate check uses the untrimmed CustNo. The cast needs this record to belong
            // to a CustomerTable.
            if (((CustomerTable)this.table).RecExists(this.CustNo))
                throw new Exception("Ο κωδικός αυτός υπάρχει ήδη");

            base.onBeforeInsert();
        }

        /// <summary>
        /// Runs before the row is removed. If the database reports tables that block the deletion,
        /// it throws with their captions, and base.onBeforeDelete is then never reached.
        /// </summary>
        protected override void onBeforeDelete()
        {
            List<Table> tableList = new List<Table>();
            if (!table.Database.CanDelete(this, CustNo, tableList))
            {
                List<string> tableNames = tableList.ConvertAll(delegate(Table t) { return t.Caption; });
                throw new Exception("Ο πελάτης δεν μπορεί να διαγραφεί γιατί έχει κινήσεις\r\n\r\n" +
                    "(Πίνακες " + String.Join(", ", tableNames) + ")");
            }

            base.onBeforeDelete();
        }

        /// <summary>
        /// After the row is gone, the database cascades the deletion by this customer's number, and
        /// then the base hook runs.
        /// </summary>
        protected override void onAfterDelete()
        {
            table.Database.CascadeDelete(this, this.CustNo);
            base.onAfterDelete();
        }

        /// <summary>
        /// Sends this change to BridgeManager. The arguments are the database's environment,
        /// company id and year, the table name, the customer number twice, a fixed caption, today's
        /// date, the company name and the record's ToFastText output. The database must be an
        /// EmDatabase, or the cast throws.
        /// </summary>
        public override void PostToBridge(EvriRio.BridgeChangeType changeType)
        {
            EmDatabase db = (EmDatabase)this.Table.Database;

            EvriRio.BridgeManager.PostChange(changeType,
                (EvriRio.QuarofenEnvironment)db.Environment, db.Company.Id, db.Year,
                this.Table.Name, this.CustNo,
                "Πελάτες", this.CustNo, DateTime.Today,
                this.Company,
                this.ToFastText());
        }

        /// <summary>
        /// Builds one empty element whose attributes carry the customer's fields, with mostly
        /// lower-case versions of the column names. Numeric values go through Cv.ToString, and the
        /// rest are copied as strings.
        /// </summary>
        public override EvriRio.XML.Node ToTabletXmlNode(string tagName)
        {
            EvriRio.XML.Node rec = new Node(tagName);
            rec.SetAttribute("custno", this.CustNo);
            rec.SetAttribute("company", base.Company);
            rec.SetAttribute("afm", base.Afm);
            rec.SetAttribute("doy", base.Doy);
            rec.SetAttribute("tax", base.Tax);
            rec.SetAttribute("job", base.Job);
            rec.SetAttribute("pterms", base.PaymentTerms);
            rec.SetAttribute("pricecode", this.PriceCode);
            rec.SetAttribute("salesmn", this.SalesMan);
            rec.SetAttribute("disc", Cv.ToString(base.Discount));
            rec.SetAttribute("apxrevsh", Cv.ToString(base.ApXrevsh));
            rec.SetAttribute("appistvsh", Cv.ToString(base.ApPistvsh));
            rec.SetAttribute("ypoloipo", Cv.ToString(base.Ypoloipo));
            rec.SetAttribute("blocked", base.Blocked);
            rec.SetAttribute("address1", base.Address1);
            rec.SetAttribute("address2", base.Address2);
            rec.SetAttribute("city", base.City);
            rec.SetAttribute("zip", base.Zip);
            rec.SetAttribute("contact1", base.Contact1);
            rec.SetAttribute("contact2", base.Contact2);
            rec.SetAttribute("title", base.Title);
            rec.SetAttribute("phone1", base.Phone1);
            rec.SetAttribute("phone2", base.Phone2);
            rec.SetAttribute("fax", base.Fax);
            rec.SetAttribute("email", base.Email);
            rec.SetAttribute("web_url", base.WebUrl);
            rec.SetAttribute("notes", base.Notes);
            // The element is written with attributes only and no child content.
            rec.EmptyElement = true;
            return rec;
        }

        /// <summary>
        /// Reads back the attributes written by ToTabletXmlNode, and a missing attribute becomes an
        /// empty string. The apxrevsh, appistvsh and ypoloipo attributes are not read, so those
        /// values stay as they are on this record.
        /// </summary>
        public override void FromTabletXmlNode(EvriRio.XML.Node node)
        {
            this.CustNo = node.GetAttribute("custno", String.Empty);
            base.Company = node.GetAttribute("company", String.Empty);
            base.Afm = node.GetAttribute("afm", String.Empty);
            base.Doy = node.GetAttribute("doy", String.Empty);
            base.Tax = node.GetAttribute("tax", String.Empty);
            base.Job = node.GetAttribute("job", String.Empty);
            base.PaymentTerms = node.GetAttribute("pterms", String.Empty);
            this.PriceCode = node.GetAttribute("pricecode", String.Empty);
            this.SalesMan = node.GetAttribute("salesmn", String.Empty);
            // The discount text is turned back into a number through Cv.ToDecimal.
            base.Discount = Cv.ToDecimal(node.GetAttribute("disc", String.Empty));
            base.Blocked = node.GetAttribute("blocked", String.Empty);
            base.Address1 = node.GetAttribute("address1", String.Empty);
            base.Address2 = node.GetAttribute("address2", String.Empty);
            base.City = node.GetAttribute("city", String.Empty);
            base.Zip = node.GetAttribute("zip", String.Empty);
            base.Contact1 = node.GetAttribute("contact1", String.Empty);
            base.Contact2 = node.GetAttribute("contact2", String.Empty);
            base.Title = node.GetAttribute("title", String.Empty);
            base.Phone1 = node.GetAttribute("phone1", String.Empty);
            base.Phone2 = node.GetAttribute("phone2", String.Empty);
            base.Fax = node.GetAttribute("fax", String.Empty);
            base.Email = node.GetAttribute("email", String.Empty);
            base.WebUrl= node.GetAttribute("web_url", String.Empty);
            base.Notes = node.GetAttribute("notes", String.Empty);
        }
    }

    /// <summary>
    /// Schema and lookups for the customer table "arcust", whose rows are CustomerRec objects.
    /// </summary>
    public class CustomerTable : EvriRio.Table
    {
        /// <summary>
        /// Declares the table's name, caption, relations, sub-table code lists, columns, custom
        /// fields, indexes and lookup columns. Each list is filled in the order written.
        /// </summary>
        public CustomerTable(DatabaseWithTables database)
            : base(database)
        {
            this.name = "arcust";
            this.caption = "Πελάτες";

            // Each relation names another table, an alias, a caption, an empty string and the
            // linking field CUSTNO. The second "armast" relation also passes "FOB".
            this.relations.Add(new EvriRio.Relation("armast", "txns_tim", "Πωλήσεις (Τιμ)", "", "CUSTNO"));
            this.relations.Add(new EvriRio.Relation("armast", "txns_fob", "Πωλήσεις (Αποστ)", "", "CUSTNO", "FOB"));
            this.relations.Add(new EvriRio.Relation("arcasr", "eis", "Εισπράξεις", "", "CUSTNO"));
            this.relations.Add(new EvriRio.Relation("axiogr", "axs", "Αξιόγραφα", "", "CUSTNO"));

            // Each relation pairs a code column of this table with an Artabl.Pin list of codes.
            this.subTableRelations.Add(new SubTableRelation("JOB", Artabl.Pin.Jobs));
            this.subTableRelations.Add(new SubTableRelation("PTERMS", Artabl.Pin.PaymentTerms));
            this.subTableRelations.Add(new SubTableRelation("TERR", Artabl.Pin.Territories));
            this.subTableRelations.Add(new SubTableRelation("SALESMN", Artabl.Pin.Salesmen));
            this.subTableRelations.Add(new SubTableRelation("DROM", Artabl.Pin.Dromologia));
            this.subTableRelations.Add(new SubTableRelation("FEATURE", Artabl.Pin.Features));
            this.subTableRelations.Add(new SubTableRelation("PRAKTOREIO", Artabl.Pin.Praktoreia));
            this.subTableRelations.Add(new SubTableRelation("GROUPCODE", Artabl.Pin.CustomerGroups));

            // Each entry gives the column name, caption, type and length, plus the number of
            // decimals for numeric columns.
            this.fields.Add("CUSTNO", "Κωδικός", FieldType.String, 20);
            this.fields.Add("COMMON_CODE", "Κωδικός ομαδοποίησης", FieldType.String, 18);
            this.fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250);
            this.fields.Add("AFMCNT", "Χώρα ΑΦΜ", FieldType.String, 3);
            this.fields.Add("AFM", "Α.Φ.Μ.", FieldType.String, 12);
            this.fields.Add("COMPANY", "Επωνυμία", FieldType.String, 100);
            this.fields.Add("JOB", "Επάγγελμα", FieldType.String, 4);
            this.fields.Add("ADDRESS1", "Διεύθυνση 1", FieldType.String, 100);
            this.fields.Add("ADDRESS2", "Διεύθυνση 2", FieldType.String, 100);
            this.fields.Add("STATCODE", "Προθ.Λογιστικής", FieldType.String, 15);
            this.fields.Add("BRIDGECODE", "Κωδ.Γέφυρας", FieldType.String, 15);
            this.fields.Add("CITY", "Πόλη", FieldType.String, 30);
            this.fields.Add("BLOCKED", "Μπλοκαρισμένος", FieldType.String, 1);
            this.fields.Add("TAX", "ΦΠΑ (Ν/Ο/Μ)", FieldType.String, 1);
            this.fields.Add("ZIP", "T.K.", FieldType.String, 10);
            this.fields.Add("GLLINK", "Δ.Ο.Υ.", FieldType.String, 30);
            this.fields.Add("CONTACT1", "Επικοινωνία", FieldType.String, 100);
            this.fields.Add("CONTACT2", "Επικοινωνία", FieldType.String, 100);
            this.fields.Add("TITLE", "Υπεύθυνος", FieldType.String, 100);
            this.fields.Add("PHONE1", "Τηλέφωνο 1", FieldType.String, 15);
            this.fields.Add("PHONE2", "Τηλέφωνο 2", FieldType.String, 15);
            this.fields.Add("FAX", "Fax", FieldType.String, 15);
            this.fields.Add("EMAIL", "Email", FieldType.String, 100);
            this.fields.Add("WEB_URL", "Web URL", FieldType.String, 250);
            this.fields.Add("CORRESPONDENCE", "Αλληλογραφία (N/O)", FieldType.String, 1);
            this.fields.Add("PTERMS", "Τρόπος πληρ.", FieldType.String, 4);
            this.fields.Add("PRICECODE", "Τιμοκατάλογος", FieldType.String, 1);
            this.fields.Add("TERR", "Περιοχή", FieldType.String, 4);
            this.fields.Add("COUNTRY", "Χώρα", FieldType.String, 4);
            this.fields.Add("SALESMN", "Πωλητής", FieldType.String, 4);
            // DISC is numeric with a width of 5 and 2 decimals.
            this.fields.Add("DISC", "Εκπτωση", FieldType.Numeric, 5, 2);
            this.fields.Add("DROM", "Δρομολόγιο", FieldType.String, 4);
            this.fields.Add("LIMIT", "Πλαφόν", FieldType.Numeric, 15, 2);
            this.fields.Add("GROUPCODE", "Ομάδα", FieldType.String, 4);
            this.fields.Add("VAT_EXEMPTION", "Απαλλαγή ΦΠΑ", FieldType.String, 10);
            this.fields.Add("FEATURE", "Χαρακτηρισμός", FieldType.String, 4);
            this.fields.Add("KEPYO", "Υποχρ.ΚΕΠΥΟ (Ν/Ο/1)", FieldType.String, 1);
            this.fields.Add("ZONH_OMD", "Ζώνη ομάδας", FieldType.String, 4);
            this.fields.Add("PRAKTOREIO", "Πρακτορείο", FieldType.String, 4);
            // NOTES is declared as a string of length 65536.
            this.fields.Add("NOTES", "Σχόλια", FieldType.String, 65536);
            this.fields.Add("CONTACT1_NAME", "Επαφή 1 Ονομα", FieldType.String, 15);
            this.fields.Add("CONTACT1_TITLE", "Επαφή 1 Θέση", FieldType.String, 15);
            this.fields.Add("CONTACT1_PHONE", "Επαφή 1 Τηλεφωνο", FieldType.String, 15);
            this.fields.Add("CONTACT1_EXTENSION", "Επαφή 1 Εσωτερικό", FieldType.String, 15);
            this.fields.Add("CONTACT1_EMAIL", "Επαφή 1 Email", FieldType.String, 40);
            this.fields.Add("CONTACT2_NAME", "Επαφή 2 Ονομα", FieldType.String, 15);
            this.fields.Add("CONTACT2_TITLE", "Επαφή 2 Θέση", FieldType.String, 15);
            this.fields.Add("CONTACT2_PHONE", "Επαφή 2 Τηλεφωνο", FieldType.String, 15);
            this.fields.Add("CONTACT2_EXTENSION", "Επαφή 2 Εσωτερικό", FieldType.String, 15);
            this.fields.Add("CONTACT2_EMAIL", "Επαφή 2 Email", FieldType.String, 40);
            this.fields.Add("CONTACT3_NAME", "Επαφή 3 Ονομα", FieldType.String, 15);
            this.fields.Add("CONTACT3_TITLE", "Επαφή 3 Θέση", FieldType.String, 15);
            this.fields.Add("CONTACT3_PHONE", "Επαφή 3 Τηλεφωνο", FieldType.String, 15);
            this.fields.Add("CONTACT3_EXTENSION", "Επαφή 3 Εσωτερικό", FieldType.String, 15);
            this.fields.Add("CONTACT3_EMAIL", "Επαφή 3 Email", FieldType.String, 40);
            this.fields.Add("CONTACT4_NAME", "Επαφή 4 Ονομα", FieldType.String, 15);
            this.fields.Add("CONTACT4_TITLE", "Επαφή 4 Θέση", FieldType.String, 15);
            this.fields.Add("CONTACT4_PHONE", "Επαφή 4 Τηλεφωνο", FieldType.String, 15);
            this.fields.Add("CONTACT4_EXTENSION", "Επαφή 4 Εσωτερικό", FieldType.String, 15);
            this.fields.Add("CONTACT4_EMAIL", "Επαφή 4 Email", FieldType.String, 40);
            this.fields.Add("CONTACT5_NAME", "Επαφή 5 Ονομα", FieldType.String, 15);
            this.fields.Add("CONTACT5_TITLE", "Επαφή 5 Θέση", FieldType.String, 15);
            this.fields.Add("CONTACT5_PHONE", "Επαφή 5 Τηλεφωνο", FieldType.String, 15);
            this.fields.Add("CONTACT5_EXTENSION", "Επαφή 5 Εσωτερικό", FieldType.String, 15);
            this.fields.Add("CONTACT5_EMAIL", "Επαφή 5 Email", FieldType.String, 40);
            this.fields.Add("BANKACNT1_IBAN", "IBAN", FieldType.String, 50);
            this.fields.Add("BANKACNT1_BIC", "BIC", FieldType.String, 12);
            this.fields.Add("BANKACNT1_BANK", "Κωδ. Τράπεζας", FieldType.String, 4);
            this.fields.Add("BANKACNT2_IBAN", "IBAN", FieldType.String, 50);
            this.fields.Add("BANKACNT2_BIC", "BIC", FieldType.String, 12);
            this.fields.Add("BANKACNT2_BANK", "Κωδ. Τράπεζας", FieldType.String, 4);
            this.fields.Add("ONOFFER", "Προσφορές", FieldType.Numeric, 15, 2);
            this.fields.Add("ONORDER", "Παραγγελίες", FieldType.Numeric, 15, 2);
            this.fields.Add("ONDELAP", "Δελτία αποστολής", FieldType.Numeric, 15, 2);
            this.fields.Add("YTDXONDR", "Χονδρική YTD", FieldType.Numeric, 15, 2);
            this.fields.Add("YTDLIAN", "Χονδρική YTD", FieldType.Numeric, 15, 2);
            // YPOLOIPA and ISTORIKO hold per-period data as single 360-character strings.
            this.fields.Add("YPOLOIPA", "Χρέωση-πίστωση ανά περίοδο", FieldType.String, 360);
            this.fields.Add("ISTORIKO", "Καθ.Τζίρος Φέτος-Πέρσυ ανά περίοδο", FieldType.String, 360);
            this.fields.Add("ENTERED", "Ημ/νία δημιουργίας", FieldType.Date, 10);
            this.fields.Add("LDATE", "Ημ/νία τελευταίας χρέωσης (πώλησης)", FieldType.Date, 10);
            this.fields.Add("LASTPAY", "Ημ/νία τελευταίας πίστωσης (είσπραξης)", FieldType.Date, 10);
            this.fields.Add("APXREVSH", "Χρέωση απογραφής", FieldType.Numeric, 15, 2);
            this.fields.Add("APPISTVSH", "Πίστωση απογραφής", FieldType.Numeric, 15, 2);
            this.fields.Add("YTDXR", "Χρέωση χρήσης", FieldType.Numeric, 15, 2);
            this.fields.Add("YTDPI", "Πίστωση χρήσης", FieldType.Numeric, 15, 2);
            this.fields.Add("YPOLOIPO", "Υπόλοιπο", FieldType.Numeric, 15, 2);
            this.fields.Add("YTDSLSXR", "ΚΕΠΥΟ: Αξία τιμολογίων", FieldType.Numeric, 15, 2);
            this.fields.Add("YTDSLSPI", "ΚΕΠΥΟ: Αξία πιστωτικών", FieldType.Numeric, 15, 2);
            this.fields.Add("YTDARTIM", "ΚΕΠΥΟ: Αρ. τιμολογίων", FieldType.Numeric, 10);
            this.fields.Add("YTDARPIS", "ΚΕΠΥΟ: Αρ. πιστωτικών", FieldType.Numeric, 10);

            // Custom fields are appended after all fixed columns, with the arguments 4, 2 and 2.
            Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

            // The "pk" index is unique on CUSTNO and backs RecExists and LoadRec. The k1 (COMPANY)
            // and k2 (AFM) indexes allow duplicates.
            this.indexes.Add("pk", new string[] { "CUSTNO" }, true);
            this.indexes.Add("k1", "COMPANY", false);
            this.indexes.Add("k2", "AFM", false);

            // COMPANY is the column named as the caption field.
            this.captionFieldNames = new string[] { "COMPANY" };

            // The lookup grid shows code, name, tax number and first phone, with widths of 15, 35,
            // 12 and 15, and is sorted by COMPANY.
            this.lookupColumns.Add(new QuarofenGridColumn("CUSTNO", "Κωδικός", 15, -1, HorizontalAlignment.Left, null));
            this.lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35, -1, HorizontalAlignment.Left, null));
            this.lookupColumns.Add(new QuarofenGridColumn("AFM", "Α.Φ.Μ.", 12, -1, HorizontalAlignment.Left, null));
            this.lookupColumns.Add(new QuarofenGridColumn("PHONE1", "Τηλέφωνο", 15, -1, HorizontalAlignment.Left, null));
            this.lookupOrder = "COMPANY";
        }

        /// <summary>
        /// Every row this table creates is a CustomerRec bound to this table.
        /// </summary>
        public override object Create()
        {
            return new CustomerRec(this);
        }

        /// <summary>
        /// Wraps the customer number in a CUSTNO primary key, and onBeforeInsert uses it to reject
        /// duplicates.
        /// </summary>
        public bool RecExists(string custNo)
        {
            return base.RecExists(new PrimaryKey("CUSTNO", custNo));
        }

        /// <summary>
        /// Loads by CUSTNO and casts the result to CustomerRec.
        /// </summary>
        public CustomerRec LoadRec(string custNo)
        {
            return (CustomerRec)base.LoadRec(new PrimaryKey("CUSTNO", custNo));
        }

        /// <summary>
        /// The base migration runs first. The KB_NEUTRAL_SEARCH step runs only when the upgrade
        /// crosses version 46: 45 to 47 runs it, but 46 to 47 and 40 to 45 do not.
        /// </summary>
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        {
            base.onAfterStructureMigration(existingVersion, targetVersion);

            if (existingVersion < 46 && targetVersion >= 46)
                migrateKbNeutralSearch();
        }

        /// <summary>
        /// Loads the key of every row, then loads each record one at a time and calls Update with
        /// KB_NEUTRAL_SEARCH. Each row costs one load and one update.
        /// </summary>
        private void migrateKbNeutralSearch()
        {
            foreach (PrimaryKey pk in base.LoadIdentities())
            {
                EvriRio.Record rec = base.LoadRec(pk);
                rec.Update("KB_NEUTRAL_SEARCH");
            }
        }
    }
}
