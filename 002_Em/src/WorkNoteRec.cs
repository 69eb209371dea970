/*
 * Represents one work-note header and ties it to its lines in the "workNoteItems" table. The lines
 * hooks name that table, build a filter on INVCODE, SEIRA and INVNO, and stamp those keys, the
 * date and a running line number onto each line. Recalculate first has every line recompute with
 * the header discount, then sums line amounts per VAT category 1 to 8 into SubTotal, TaxTotal,
 * DiscAmount and InvoiceAmount, so it covers only the lines currently in the Lines list. Before
 * each insert and update the record rebuilds its keyboard-neutral search column from item,
 * description, customer and company.
 */
using Em.Artabl;
using Em.Artabl.Records;
using EvriRio;

namespace Em {
    /// <summary>
    /// Φύλλο εργασίας
    /// </summary>
    public class WorkNoteRec : TransactionMasterRec {

        /// <summary>
        /// Δημιουργεί ένα καινούριο στιγμιότυπο της κλάσης
        /// </summary>
        public WorkNoteRec(Table table) : base(table) {
            Clear();
        }

        /// <summary>
        /// Ιδιότητα που επιστρέφει το Pin 
        /// </summary>
        public override Pin InvCodePin {
            get { return Pin.WorkNoteTypes; }
        }

        /// <summary>
        /// Ιδιότητα που επιστρέφει την ελληνική ονομασία του παραστατικού 
        /// </summary>
        public override string GreekCaptionSingular {
            get { return "Δελτίο Εργασίας"; }
        }

        /// <summary>
        /// Ιδιότητα που επιστρέφει την ελληνική ονομασία του παραστατικού σε πληθυντικό 
        /// </summary>
        public override string GreekCaptionPlural {
            get { return "Δελτία Εργασίας"; }
        }

        /// <summary>
        /// Ιδιότητα που επιστρέφει το πρόθεμα των ονομάτων των φορμών απο την οποία επηρεάζεται το παραστατικό 
        /// </summary>
        public override string PrintFormsPrefix {
            // The same "WNT" code appears in the PIN_CODE filter of the invcode relation that
            // WorkNotesTable declares.
            get { return "WNT"; }
        }

        public override string InvCode {
            get { return strField("INVCODE"); }
            set { setField("INVCODE", value); }
        }
        /// <summary>
        /// Several property names differ from their columns (InvSeira is SEIRA, InvDate is INVDTE,
        /// InstallationNo is INSTNO), and the SQL filter below uses the column names.
        /// </summary>
        public override int InvSeira {
            get { return intField("SEIRA"); }
            set { setField("SEIRA", value); }
        }
        public override int InvNo {
            get { return intField("INVNO"); }
            set { setField("INVNO", value); }
        }
        public override System.DateTime InvDate {
            get { return dateField("INVDTE"); }
            set { setField("INVDTE", value); }
        }
        public string CustNo {
            get { return strField("CUSTNO"); }
            set { setField("CUSTNO", value); }
        }
        public string Company {
            get { return strField("COMPANY"); }
            set { setField("COMPANY", value); }
        }
        public string InstallationNo {
            get { return strField("INSTNO"); }
            set { setField("INSTNO", value); }
        }
        public string Technician {
            get { return strField("TECHNICIAN"); }
            set { setField("TECHNICIAN", value); }
        }
        public string Dromologio {
            get { return strField("DROM"); }
            set { setField("DROM", value); }
        }
        public string ShipVia {
            get { return strField("SHIPVIA"); }
            set { setField("SHIPVIA", value); }
        }
        public System.DateTime AppointmentDate {
            get { return dateField("APPOINTMENT_DATE"); }
            set { setField("APPOINTMENT_DATE", value); }
        }
        public string AppointmentTime {
            get { return strField("APPOINTMENT_TIME"); }
            set { setField("APPOINTMENT_TIME", value); }
        }
        public string AppointmentLocation {
            get { return strField("APPOINTMENT_LOCATION"); }
            set { setField("APPOINTMENT_LOCATION", value); }
        }
        public string Item {
            get { return strField("ITEM"); }
            set { setField("ITEM", value); }
        }
        public string Descrip {
            get { return strField("DESCRIP"); }
            set { setField("DESCRIP", value); }
        }
        public string SerialNo {
            get { return strField("SERIALNO"); }
            set { setField("SERIALNO", value); }
        }
        public string NotesByCustomer {
            get { return strField("NOTES_BY_CUST"); }
            set { setField("NOTES_BY_CUST", value); }
        }
        public string NotesByTechnician {
            get { return strField("NOTES_BY_TECH"); }
            set { setField("NOTES_BY_TECH", value); }
        }
        public System.DateTime DateStarted {
            get { return dateField("DATE_STARTED"); }
            set { setField("DATE_STARTED", value); }
        }
        public System.DateTime DateCompleted {
            get { return dateField("DATE_COMPLETED"); }
            set { setField("DATE_COMPLETED", value); }
        }
        public string RelatedDppFKey {
            get { return strField("RELATED_DPP_FK"); }
            set { setField("RELATED_DPP_FK", value); }
        }
        public string RelatedTpyFKey {
            get { return strField("RELATED_TPY_FK"); }
            set { setField("RELATED_TPY_FK", value); }
        }
        public string RelatedDapFKey {
            get { return strField("RELATED_DAP_FK"); }
            set { setField("RELATED_DAP_FK", value); }
        }
        public string RelatedTdaFKey {
            get { return strField("RELATED_TDA_FK"); }
            set { setField("RELATED_TDA_FK", value); }
        }
        public string Completed {
            get { return strField("COMPLETED"); }
            set { setField("COMPLETED", value); }
        }
        public int PrnFlag {
            get { return intField("PRNFLAG"); }
            set { setField("PRNFLAG", value); }
        }
        public string PriceCode {
            get { return strField("PRICECODE"); }
            set { setField("PRICECODE", value); }
        }
        /// <summary>
        /// DiscPerCent and DiscAmount map to DISC and DISCSUM. Recalculate passes the first to each
        /// line as the percentage and writes the money discount into the second.
        /// </summary>
        public decimal DiscPerCent {
            get { return decField("DISC"); }
            set { setField("DISC", value); }
        }
        public string PoCode {
            get { return strField("PO_CODE"); }
            set { setField("PO_CODE", value); }
        }
        public int PoSeira {
            get { return intField("PO_SEIRA"); }
            set { setField("PO_SEIRA", value); }
        }
        public int PoNum {
            get { return intField("PO_NUM"); }
            set { setField("PO_NUM", value); }
        }
        public System.DateTime PoDate {
            get { return dateField("PO_DATE"); }
            set { setField("PO_DATE", value); }
        }
        public decimal DiscAmount {
            get { return decField("DISCSUM"); }
            set { setField("DISCSUM", value); }
        }
        public decimal SubTotal {
            get { return decField("SUBTOTAL"); }
            set { setField("SUBTOTAL", value); }
        }
        public decimal TaxTotal {
            get { return decField("TAXTOTAL"); }
            set { setField("TAXTOTAL", value); }
        }
        public decimal InvoiceAmount {
            get { return decField("INVAMT"); }
            set { setField("INVAMT", value); }
        }
        public string Notes {
            get { return strField("NOTES"); }
            set { setField("NOTES", value); }
        }

        /// <summary>
        /// Rewritten in onBeforeInsert and onBeforeUpdate, so a value set here by hand is replaced
        /// whenever those run.
        /// </summary>
        public string KeyboardNeutralSearch {
            get { return strField("KB_NEUTRAL_SEARCH"); }
            set { setField("KB_NEUTRAL_SEARCH", value); }
        }


        /// <summary>
        /// Επιστρέφει το όνομα του πίνακα των γραμμών του παραστατικού
        /// </summary>
        protected override string onGetLinesTableName() {
            return "workNoteItems";
        }

        /// <summary>
        /// Επιστρέφει το φίλτρο που παίρνει τις γραμμές του παραστατικού
        /// </summary>
        protected override string onGetLinesFilter() {
            // Only INVCODE goes through the driver's FormatString, while SEIRA and INVNO are ints
            // appended as digits. For InvCode "AB", series 1 and number 25 this gives INVCODE =
            // <formatted "AB"> AND SEIRA = 1 AND INVNO = 25.
            return "INVCODE = " + table.Database.Driver.FormatString(this.InvCode)
                + " AND SEIRA = " + this.InvSeira
                + " AND INVNO = " + this.InvNo;
        }

        /// <summary>
        /// Ενημερώνει τα κληρονομούμενα πεδία στις γραμμές προς εισαγωγή
        /// </summary>
        /// <param name="rec">Εγγραφή γραμμής</param>
        protected override void onSetLineInheritedFields(Record rec, int lineNo) {
            // The cast throws InvalidCastException for any line that is not a WorkNoteItemRec. The
            // header's key and date are copied onto the line, and lineNo comes from the caller;
            // MasterDetailMasterRec.InsertLines passes 1, 2, 3 in list order.
            var line = (WorkNoteItemRec)rec;
            line.InvCode = this.InvCode;
            line.Seira = this.InvSeira;
            line.InvNo = this.InvNo;
            line.LineNo = lineNo;
            line.InvDate = this.InvDate;
        }

        /// <summary>
        /// Επιστρέφει τη σχετική εγγραφή invcode
        /// </summary>
        public WorkNoteTypeArtablRec RelatedInvCode {
            // Resolved through the "invcode" relation in WorkNotesTable, which matches INVCODE to
            // PA_CODE among artabl rows with PIN_CODE='WNT'.
            get { return (WorkNoteTypeArtablRec)this.getRelatedModel("invcode"); }
        }

        public CustomerRec RelatedCustomer {
            get { return (CustomerRec)this.getRelatedModel("cust"); }
        }

        /// <summary>
        /// Επιστρέφει ένα όνομα διαφορετικό από το αναγνωριστικό της εγγραφής, που είναι 
        /// πιο φιλικό με τον τελικό χρήστη
        /// </summary>
        public override string GetFriendlyIdentification() {
            var result = string.Empty;

            // The abbreviation is used only when the related record exists and its trimmed
            // abbreviation is non-empty; otherwise the raw InvCode is used. For abbreviation "WN",
            // series 2 and number 57 the result is "WN ", then GetSeiraStr(2), a hyphen and 57.
            if (RelatedInvCode != null && RelatedInvCode.Abbreviation.Trim().Length > 0)
                result += RelatedInvCode.Abbreviation.Trim();
            else
                result += InvCode;

            result += " " + EmLogic.GetSeiraStr(InvSeira) + "-" + InvNo;

            return result;
        }


        /// <summary>
        /// Επαναϋπολογίζει όλα τα πεδία του
        /// </summary>
        public void Recalculate() {
            // Every line recalculates with the header's discount percentage before any total is
            // read, so the ExtPrice values summed below are the ones that call leaves.
            foreach (WorkNoteItemRec line in this.RelatedModelList("Lines"))
                line.Recalculate(DiscPerCent);

            var database = (EmDatabase)table.Database;
            var artablRec = (ArtablRec)database.Artabl.WorkNoteTypes.LoadRec(InvCode);

            // There is one slot per VAT category, at index category minus 1. Ordinary bases,
            // Epivar-type bases and FPA-type amounts are kept apart because they feed different
            // totals.
            var validCodes = new char[] { '1', '2', '3', '4', '5', '6', '7', '8' };
            var taxableBases = new decimal[8];
            var taxableBasesFpa = new decimal[8];
            var taxableBasesEpivar = new decimal[8];
            var taxes = new decimal[8];

            decimal d = 0;
            foreach (WorkNoteItemRec li in this.RelatedModelList("Lines")) {
                var code = EvriRio.Cv.ToString(li["TAXCODE"]);

                // A line is skipped entirely, adding to no total or discount and getting no
                // LineVatAmount, if its trimmed TAXCODE is not one character, contains none of '1'
                // to '8', or names an item that cannot be loaded.
                if (code.Trim().Length != 1)
                    continue;

                if (code.IndexOfAny(validCodes) == -1)
                    continue;

                var item = database.Items.LoadRec(li.Item);

                if (item == null)
                    continue;

                var percentage = database.VatCategories.GetPercentageOrZero(code);
                // After the checks above, code is one digit from 1 to 8, so i runs from 0 to 7;
                // for example, "3" gives slot 2.
                var i = int.Parse(code) - 1;


                // FPA-type items put their ExtPrice straight into the FPA slot. That slot later
                // also receives the VAT on ordinary bases and feeds TaxTotal, so such amounts
                // count as tax, not net value.
                if (item.ItemType == ItemType.FPA)
                    taxableBasesFpa[i] += li.ExtPrice;
                else if (item.ItemType == ItemType.Epivar)
                    taxableBasesEpivar[i] += li.ExtPrice;
                else
                    taxableBases[i] += li.ExtPrice;

                // The line VAT uses the category of li.TaxCode, not the trimmed code, and is
                // stored on the line only; the totals below take VAT per category instead.
                var lineVatAmount = QuarofenMath.GetVatFromClean(li.ExtPrice, database.VatCategories.GetPercentageOrZero(li.TaxCode));
                li.LineVatAmount = lineVatAmount;

                // The discount is the gap between list value and ExtPrice: Qty 2 at Price 10 with
                // ExtPrice 18 adds 2.
                d += (li.Qty * li.Price) - (li.ExtPrice);
            }

            decimal tempSubTotal = 0;
            decimal tempTaxTotal = 0;

            for (int i = 0; i < 8; i++) {
                var code = (i + 1).ToString();
                var decVatPercent = database.VatCategories.GetPercentageOrZero(code);

                // Bases are rounded to 2 decimals per category before VAT is taken from them, so
                // VAT comes from each category's rounded sum.
                taxableBases[i] = QuarofenMath.Round(taxableBases[i], 2);
                taxableBasesEpivar[i] = QuarofenMath.Round(taxableBasesEpivar[i], 2);

                // If category 2's percentage yields 24 of VAT on a base of 100, and that category
                // has 5 of FPA-type amounts, slot 1 ends with base 100 and FPA 29.
                taxableBasesFpa[i] += QuarofenMath.GetVatFromClean(taxableBases[i], decVatPercent);
                taxes[i] += QuarofenMath.GetVatFromClean(taxableBasesEpivar[i], decVatPercent);

                taxableBasesFpa[i] = QuarofenMath.Round(taxableBasesFpa[i], 2);
                taxes[i] = QuarofenMath.Round(taxes[i], 2);

                // SubTotal adds the ordinary and Epivar bases, and TaxTotal adds the FPA slot and
                // the Epivar VAT; in the example that gives 100 and 29.
                tempSubTotal += taxableBases[i] + taxableBasesEpivar[i];
                tempTaxTotal += taxableBasesFpa[i] + taxes[i];
            }

            SubTotal = tempSubTotal;
            TaxTotal = tempTaxTotal;
            DiscAmount = d;
            // InvoiceAmount (INVAMT) is the sum of the two rounded totals, 129 in the example,
            // while DiscAmount keeps the unrounded sum of line gaps.
            InvoiceAmount = tempSubTotal + tempTaxTotal;
        }


        protected override void onBeforeInsert() {
            base.onBeforeInsert();
            // The four values are joined with single spaces before conversion, so the column
            // reflects them as they stand at save time.
            this.KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(this.Item + " " + this.Descrip + " " + this.CustNo + " " + this.Company);
        }

        protected override void onBeforeUpdate() {
            base.onBeforeUpdate();
            this.KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(this.Item + " " + this.Descrip + " " + this.CustNo + " " + this.Company);
        }
    }
}
