/*
 * Provides an edit screen for entry templates, either revenue or expense depending on the revenues
 * flag passed to the constructor, by overriding StatefulModelForm's clear, load, insert, update,
 * delete and screen-drawing hooks around one template record returned from IModel. The header
 * fields choose an invoice type from a subtable and a customer or vendor, and that person's code
 * and company are copied into the template. The invoice type's PaPar01 and PaPar02 flags decide
 * whether the person code can be edited and whether grid lines need a person. Grid cell validators
 * fill in each line's VAT category, category and amounts, and recalculateTotals sums the lines
 * into EPSUB, EPTAX and INVAMT. Saving recalculates the lines and flattens them into template
 * fields with LinesToFields inside a driver transaction; loading rebuilds them with FieldsToLines.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Strategies;
using Em;

namespace Sx
{
    public class EntryTemplatesForm : StatefulModelForm
    {
        /// <summary>
        /// Source of every table, subtable, transaction and working-date setting used here.
        /// </summary>
        SxDatabase database;
        /// <summary>
        /// Chooses between the two variants throughout: revenue uses DOMAIN 'ESO', sxcust, CUSTNO
        /// and the revenue subtables; expense uses 'EXO', sxvend, VENDNO and the expense subtables.
        /// </summary>
        bool revenues;
        /// <summary>
        /// The single record edited by the form; its "Lines" list holds the grid rows until
        /// LinesToFields copies them into fields on save.
        /// </summary>
        EntryTemplateRec templateRec;
        /// <summary>
        /// Selected invoice-type subtable record; invCodeHandler sets it to null when the code is
        /// blanked, so readers test for null before using its flags.
        /// </summary>
        SxtablRec invCodeRec;
        /// <summary>
        /// Grid instance; it is reassigned by both onDoRecordGets and onDoRecordShows.
        /// </summary>
        QuarofenGrid grid;
        QuarofenGridColumnCollection gridColumns;
        /// <summary>
        /// Stays null until onDoRecordGets first runs, which is why updatePersonAllowEdit checks
        /// it.
        /// </summary>
        QuarofenTextBox txtPersonCode;
        Table personsTable;
        /// <summary>
        /// Scratch record for the customer or vendor currently looked up; its code and COMPANY are
        /// copied into templateRec by personRecToEntryRec.
        /// </summary>
        Record personRec;
        /// <summary>
        /// Key field of the person table, so one set of handlers serves both customers and vendors.
        /// </summary>
        string personCodeFieldName;

        public EntryTemplatesForm(SxDatabase database, bool revenues)
        {
            // The order of the constructor matters: templateRec, personRec and invCodeRec must
            // exist before onClearRec runs, and gridColumns must be built before onDoRecordGets
            // passes it to Grid.
            this.database = database;
            this.revenues = revenues;

            // The caption reads "Entry templates" followed by "of revenues" or "of expenses".
            this.Caption = "Πρότυπα εγγραφών " + (revenues ? "Εσόδων" : "Εξόδων");
            requireF10forReads = true;
            validateReadsCancelation = true;

            // filter by domain
            this.permanentTableFilter = revenues ? "DOMAIN = 'ESO'" : "DOMAIN = 'EXO'";

            templateRec = (EntryTemplateRec)database.EntryTemplates.Create();
            // The Lines list is attached before anything else reads RelatedModelList("Lines") on
            // this record.
            templateRec["Lines"] = new ModelList();

            // set the person code field name to CUSTNO/VENDNO
            personCodeFieldName = revenues ? "CUSTNO" : "VENDNO";

            // record from the person table
            this.personsTable = database.GetTable(revenues ? "sxcust" : "sxvend");
            // The person table can only be chosen at run time, so the record is created through
            // the Table and cast.
            personRec = (Record)this.personsTable.Create();

            // record for the invoice code subtable
            invCodeRec = (SxtablRec)database.Sxtabl.Create();

            // draw the screen
            this.onDrawScreen();

            // grid columns
            prepareGridColumns();

            // Starts the form from a blank template with the default SEIRA and TXNS_COUNT values.
            this.onClearRec();
        }

        protected override void OnShown(EventArgs e)
        {
            // The screen layout is drawn a second time once the form is visible.
            this.onDrawScreen();
        }

        /// <summary>
        /// Column order fixes the indexes the grid events depend on: 0 TAXCODE, 1 TAX_PC, 2
        /// CATEGORY, 3 CAT_TITLE, 4 SUB, 5 TAX, 6 TOTAL.
        /// </summary>
        private void prepareGridColumns()
        {
            gridColumns = new QuarofenGridColumnCollection();

            gridColumns.Add(new QuarofenGridColumn("TAXCODE", "Κατ. ΦΠΑ", 7, taxCodeValid));
            gridColumns.Add(new QuarofenGridColumn("TAX_PC", "ΦΠΑ %", 7, taxPercentValid));
            gridColumns.Add(new QuarofenGridColumn("CATEGORY", "Κατ.", 4, categoryValid));
            gridColumns.Add(new QuarofenGridColumn("CAT_TITLE", "Τίτλος", 15, categoryTitleValid));
            // The three amount columns show 2 decimals and are right-aligned.
            gridColumns.Add(new QuarofenGridColumn("SUB", "Καθαρή αξία", 15, 2, HorizontalAlignment.Right, subValid));
            gridColumns.Add(new QuarofenGridColumn("TAX", "Αξία ΦΠΑ", 15, 2, HorizontalAlignment.Right, taxValid));
            gridColumns.Add(new QuarofenGridColumn("TOTAL", "Σύνολο", 15, 2, HorizontalAlignment.Right, totalValid));
        }

        // required component
        public override IModel IModel
        {
            // The form's fields and grid are read from and written to this template record.
            get
            {
                return this.templateRec;
            }
        }

        /// <summary>
        /// Copies the lookup result into the template; when personRec is cleared, this blanks the
        /// template's PersonNo and Company.
        /// </summary>
        private void personRecToEntryRec()
        {
            this.templateRec.PersonNo = Cv.ToString(this.personRec[personCodeFieldName]);
            this.templateRec.Company = Cv.ToString(this.personRec["COMPANY"]);
        }

        #region event handlers

        /// <summary>
        /// Accepts a template code only while inserting. A non-empty entry that differs from the
        /// template's PersonNo is replaced by NextCodeStrategy's generated code, and a code that
        /// already exists is rejected with a message. In any other state the handler returns false,
        /// and the field is also made read-only outside insert mode.
        /// </summary>
        private bool codeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // in add mode generate next code
            if (this.state == ModelFormState.Inserting)
            {
                if (text.Length == 0) return false;
                if (text != this.templateRec.PersonNo)
                {
                    NextCodeStrategy strategy = new NextCodeStrategy(this.database.EntryTemplates, "CODE", text, null);
                    text = strategy.GetNextCode();
                }

                if (database.EntryTemplates.RecExists(new PrimaryKey("CODE", text)))
                {
                    Quest.Inform("Ο κωδικός υπάρχει ήδη", ownerForm, null);
                    return false;
                }

                return true;
            }
            return false;
        }

        private bool descripHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // A description is required; an empty entry keeps the cursor on the field.
            return (text.Length > 0);
        }

        private bool invCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Blanking the invoice type is allowed; it drops invCodeRec, clears the shown
            // description and locks the person code again.
            if (text.Length == 0)
            {
                invCodeRec = null;
                templateRec["INVCODE-DESCR"] = string.Empty;
                updatePersonAllowEdit();
                return true;
            }

            SubTable table = this.revenues ? database.Sxtabl.RevenueTypes : database.Sxtabl.ExpenseTypes;

            // UserLookup returns the chosen revenue or expense type, or null if none was picked,
            // in which case the entry is rejected.
            invCodeRec = (SxtablRec)table.UserLookup(text, string.Empty, this);
            if (invCodeRec == null) return false;

            // The field is normalized to the stored code, and the description appears beside it.
            text = invCodeRec.PaCode;
            templateRec["INVCODE-DESCR"] = invCodeRec.PaDescr;
            updatePersonAllowEdit();

            return true;
        }

        private bool seiraHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return true;
        }

        private bool invNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return true;
        }

        private bool personCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // An empty person code clears the selected person and blanks PersonNo and Company in
            // the template.
            if (text.Length == 0)
            {
                personRec.Clear();
                this.personRecToEntryRec();
                return true;
            }

            // Looks up a person by code, possibly through user interaction; a null key means
            // nothing was chosen and the entry is refused.
            PrimaryKey result = SearchStrategy.SearchingFor(personRec.Table, personCodeFieldName, text, this);
            if (result == null) return false;
            personRec.LoadRec(result);

            this.personRecToEntryRec();

            // The field shows the stored code, which may differ from what was typed.
            text = Cv.ToString(this.personRec[personCodeFieldName]);

            return true;
        }

        private bool companyHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // When an invoice type is set and its PaPar02 flag is not Yes, the company is taken as
            // free text with no person lookup.
            if (invCodeRec != null && !QuarofenStr.Yes(invCodeRec.PaPar02, 0))
            {
                return true;
            }

            if (text.Length == 0)
            {
                personRec.Clear();
                this.personRecToEntryRec();
                return true;
            }

            // we check whether someone else calculated the person code
            if (Cv.ToString(this.personRec[personCodeFieldName]).Length > 0) return true;

            // With no person code chosen yet, the typed company name is searched for in the person
            // table and the match is loaded into personRec.
            PrimaryKey result = SearchStrategy.SearchingFor(personRec.Table, "COMPANY", text, this);
            if (result == null) return false;
            personRec.LoadRec(result);

            this.personRecToEntryRec();

            text = Cv.ToString(this.personRec["COMPANY"]);
            return true;
        }

        private bool afmHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // α) Σε ένα σενάριο Εσόδου, θα βάζει το Α.Φ.Μ. και θα κάνει Tab,
            // α) In an Income scenario, you will enter the A.F.M. and do a Tab
            if (text.Length == 0)
            {
                // The tax ID is optional, so an empty value is accepted without changing anything.
                return true;
            }

            // we check whether someone else calculated the person code
            if (Cv.ToString(this.personRec[personCodeFieldName]).Length > 0) return true;

            // Same pattern as companyHandler, but the search is by the AFM field and the text is
            // normalized to the matched AFM.
            PrimaryKey result = SearchStrategy.SearchingFor(personRec.Table, "AFM", text, this);
            if (result == null) return false;
            personRec.LoadRec(result);

            this.personRecToEntryRec();

            text = Cv.ToString(this.personRec["AFM"]);
            return true;
        }

        private bool invDateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // A result of DateTime.MinValue is treated as an unreadable date.
            DateTime d = Cv.ToDateTime(text);
            if (d == DateTime.MinValue) return false;

            // The date must fall inside the database's current year and pass SxLogic's entry
            // check; if the check fails, the reason it returns is shown.
            if (!database.Year.Contains(d))
            {
                Quest.Inform("Ημερομηνία εκτός χρήσης", this, null);
                return false;
            }

            string reason = string.Empty;
            if (!SxLogic.CheckTxnEntryAllowed(database, d, ref reason))
            {
                Quest.Inform(reason, this, null);
                return false;
            }

            text = Cv.ToString(d);
            // As a side effect, an accepted date becomes the environment's working date.
            database.Environment.WorkingDate = d;

            return true;
        }

        private bool cashRegValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Validates the cash register code against its subtable and writes the matching
            // description into the bound object's CASHREG-DESCR.
            return database.Sxtabl.CashRegisters.UserLookupValidate(ref text, boundObj, "CASHREG-DESCR", true, ownerForm);
        }

        private bool taxCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // boundObj is the grid row being edited, so every value is written to that line and
            // not to the header.
            IModel lineRec = boundObj as IModel;

            // Before a line can be edited, an invoice type is required, and a person as well when
            // the type's PaPar02 flag is Yes.
            if (!isPersonSelected()) // also if invcode.PaPar02 = 1
            {
                return false;
            }

            // A single digit 1 to 8 is taken as a VAT category directly; anything else opens the
            // lookup and keeps only the second character of the chosen code.
            if (text.Length != 1 || !QuarofenStr.CharClass(text, "12345678"))
            {
                SxtablRec taxRec = (SxtablRec)database.Sxtabl.FpaCategories.UserLookup(text, this);
                if (taxRec == null) return false;

                text = QuarofenStr.SubStr(taxRec.PaCode, 1, 1);
            }

            lineRec["TAXCODE"] = text;
            // The tax percentage is derived from the category, and GetPercentageOrZero returns 0
            // for a category it does not recognize.
            lineRec["TAX_PC"] = database.VatCategories.GetPercentageOrZero(text);

            recalculateLine(lineRec);

            return true;
        }

        private bool taxPercentValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Shows the invoice-type and person messages if they apply, and always returns false,
            // so a typed percentage is never accepted; TAX_PC is set only through taxCodeValid.
            this.isPersonSelected();
            return false;
        }

        private bool subValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            IModel lineRec = boundObj as IModel;

            if (!isPersonSelected()) // also if invcode.PaPar02 = 1
            {
                return false;
            }

            decimal subamt = Cv.ToDecimal(text);
            text = Cv.ToString(subamt);
            // A missing VAT category only triggers a warning; the net amount is still stored and
            // the line is then computed with whatever TAX_PC it holds, possibly 0.
            lineRec["SUB"] = subamt;

            if (Cv.ToString(lineRec["TAXCODE"]).Length == 0)
            {
                Quest.Inform("Πρέπει να ορίσετε κατηγορία Φ.Π.Α.", this, null);
            }

            decimal taxpc = Cv.ToDecimal(lineRec["TAX_PC"]);
            // Entering a net amount always recomputes TAX and TOTAL from it, which overwrites a
            // tax typed earlier. For example, a net of 100.00 with a computed tax of 24.00 stores
            // TAX 24.00 and TOTAL 124.00.
            decimal taxamt = QuarofenMath.Round(QuarofenMath.GetVatFromClean(subamt, taxpc), 2);
            lineRec["TAX"] = taxamt;
            lineRec["TOTAL"] = subamt + taxamt;

            recalculateLine(lineRec);
            
            return true;
        }

        private bool taxValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            IModel lineRec = boundObj as IModel;

            if (!isPersonSelected()) // also if invcode.PaPar02 = 1
            {
                return false;
            }

            // A typed tax amount is stored as it is; SUB and TOTAL are left unchanged.
            decimal taxamt = Cv.ToDecimal(text);
            text = Cv.ToString(taxamt);
            lineRec["TAX"] = taxamt;
            recalculateLine(lineRec);

            return true;
        }

        private bool totalValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            IModel lineRec = boundObj as IModel;

            if (!isPersonSelected()) // also if invcode.PaPar02 = 1
            {
                return false;
            }

            // A typed total is stored as it is; SUB and TAX are not derived back from it.
            decimal totalamt = Cv.ToDecimal(text);
            text = Cv.ToString(totalamt);
            lineRec["TOTAL"] = totalamt;
            recalculateLine(lineRec);

            return true;
        }

        private bool categoryValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (!isPersonSelected()) // also if invcode.PaPar02 = 1
            {
                return false;
            }

            // INVCODE is a 2-character field, so any other length is treated as no invoice type.
            if (Cv.ToString(templateRec["INVCODE"]).Length != 2) // check if INVCODE is selected
            {
                Quest.Inform("Πρέπει να ορίσετε παραστατικό", this, null);
                return false;
            }

            SubTable table = this.revenues ? database.Sxtabl.RevenueCategories : database.Sxtabl.ExpenseCategories;
            // The lookup depends on the revenues flag, and the chosen category's description is
            // written to the line's CAT_TITLE.
            return table.UserLookupValidate(ref text, boundObj, "CAT_TITLE", false, this);
        }

        private bool categoryTitleValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Like taxPercentValid, this always returns false, so the title cannot be typed and is
            // filled only by the category lookup.
            this.isPersonSelected();
            return false;
        }

        #endregion event handlers

        #region grid events

        private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            // Cells can be edited only while inserting or editing, and the derived columns 1
            // (TAX_PC) and 3 (CAT_TITLE) are never opened for editing.
            if (state != ModelFormState.Editing && state != ModelFormState.Inserting)
            {
                return false;
            }

            if (sender.CurrentColNo == 1) return false;
            if (sender.CurrentColNo == 3) return false;

            return true;
        }

        private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            // Totals are refreshed after every cell edit, so the bottom figures follow each change
            // to a line.
            recalculateTotals();

            int col = sender.CurrentColNo;

            // Cursor movement steps over the read-only derived column: from column 0 to column 2,
            // from column 2 to column 4, and from column 3 to the first cell of the next row.
            if (col == 0) // Κατ. ΦΠΑ
            {
                sender.GoRight(); // skip ΦΠΑ % and go to the category
                sender.GoRight();
            }
            else if (col == 2) // Κατηγορία
            {
                sender.GoRight(); // skip the title and go to the net value
                sender.GoRight();
            }
            else if (col == 3) // Τίτλος
            {
                sender.GoHome(); // go at the beginning of the next line
                sender.GoDown(1);
            }
            else
            {
                sender.GoRightOrNewLine();
            }

            return true;
        }

        private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm)
        {
            // Totals are recalculated after a row is deleted so the removed amounts drop out of
            // them.
            recalculateTotals();
            return true;
        }

        #endregion grid events

        #region helper methods

        // recalculate derived lineRec fields based on given fields
        private void recalculateLine(IModel lineRec)
        {
            // Tax is filled in only when SUB and TAX_PC are both non-zero and TAX is still 0, so a
            // tax typed by hand is kept. TOTAL is never changed here.
            decimal subAmt = Cv.ToDecimal(lineRec["SUB"]);
            decimal taxPercent = Cv.ToDecimal(lineRec["TAX_PC"]);
            decimal taxAmt = Cv.ToDecimal(lineRec["TAX"]);

            if (subAmt != 0 && taxPercent != 0 && taxAmt == 0)
            {
                taxAmt = QuarofenMath.Round(QuarofenMath.GetVatFromClean(subAmt, taxPercent), 2);
                // The computed tax is stored as a string, not as a decimal.
                lineRec["TAX"] = Cv.ToString(taxAmt);
            }
        }

        // recalculate all lines
        private void recalculateAllLines()
        {
            // Runs before each save and after loading, so lines whose tax was never computed get
            // one.
            ModelList lines = (ModelList)templateRec.RelatedModelList("Lines");
            foreach (IModel lineRec in lines)
            {
                recalculateLine(lineRec);
            }
        }

        // recalculate bottom totals
        // the view must implement these fields as CalcFields
        private void recalculateTotals()
        {
            ModelList lines = (ModelList)templateRec.RelatedModelList("Lines");

            // For example, two lines with SUB 100 and 50 and TAX 24 and 12 give EPSUB 150, EPTAX
            // 36 and INVAMT 186. Line TOTAL values are not used.
            templateRec["EPSUB"] = lines.SumOf("SUB");
            templateRec["EPTAX"] = lines.SumOf("TAX");
            templateRec["INVAMT"] = Cv.ToDecimal(templateRec["EPSUB"]) +
                                    Cv.ToDecimal(templateRec["EPTAX"]);
        }

        // validate invoice code and person code
        private bool isPersonSelected()
        {
            // Both invCodeRec and INVCODE are checked, because either one can be empty after
            // clearing or a failed load.
            if (invCodeRec == null || Cv.ToString(templateRec["INVCODE"]).Length == 0)
            {
                Quest.Inform("Πρέπει να ορίσετε παραστατικό", this, null);
                return false;
            }

            // Only invoice types whose PaPar02 flag is Yes require a customer or vendor.
            if (!QuarofenStr.Yes(invCodeRec.PaPar02)) return true;

            if (personRec == null || Cv.ToString(personRec[personCodeFieldName]).Length == 0)
            {
                // The message asks for a customer or for a supplier, depending on the revenues
                // flag.
                Quest.Inform("Πρέπει να ορίσετε " + (revenues ? "πελάτη" : "προμηθευτή"), this, null);
                return false;
            }

            return true;
        }
        #endregion helper methods

        #region Implementation of virtual/abstract members declared in QuarofenModelForm

        protected override void onClearRec()
        {
            // invCodeRec may be null after the invoice code has been blanked, so it is recreated
            // before Clear is called.
            if (invCodeRec == null) invCodeRec = (SxtablRec)database.Sxtabl.Create();
            invCodeRec.Clear();
            templateRec.Clear();
            personRec.Clear();

            // New templates start with SEIRA 1 and TXNS_COUNT 1, and the display-only description
            // fields are blank.
            templateRec["SEIRA"] = 1;
            templateRec["INVCODE-DESCR"] = string.Empty;
            templateRec["TXNS_COUNT"] = 1;
            templateRec["CASHREG-DESCR"] = string.Empty;

            // clear the one-to-many Lines relationship
            templateRec.RelatedModelList("Lines").Clear();
        }

        protected override void onLoadRec(PrimaryKey idValues)
        {
            // A key that does not load raises an exception with the message "record not found",
            // which stops the load.
            if (!templateRec.LoadRec(idValues))
            {
                throw new Exception("Η εγγραφή δεν βρέθηκε!");
            }

            // Rebuilds the grid rows from the record's flat fields; LinesToFields reverses this on
            // save.
            templateRec.FieldsToLines(((ModelList)templateRec.RelatedModelList("Lines")));

            // retrieve additional subtable descriptions
            SubTable table = this.revenues ? database.Sxtabl.RevenueTypes : database.Sxtabl.ExpenseTypes;
            // invCodeRec must be reloaded too, because isPersonSelected and updatePersonAllowEdit
            // read its flags.
            invCodeRec = (SxtablRec)table.LoadRec(Cv.ToString(templateRec["INVCODE"]));
            templateRec["INVCODE-DESCR"] = table.GetDescription(Cv.ToString(templateRec["INVCODE"]));

            // retrieve cashreg descr
            templateRec["CASHREG-DESCR"] = database.Sxtabl.CashRegisters.GetDescription(Cv.ToString(templateRec["CASHREG"]));

            // retrieve person record
            if (Cv.ToString(templateRec["PERSNO"]).Trim().Length == 0)
            {
                // With no person code, only the stored company name is kept; personRecToEntryRec
                // below copies it back along with the empty code.
                personRec.Clear();
                personRec["COMPANY"] = Cv.ToString(templateRec["COMPANY"]);
            }
            else
            {
                PrimaryKey pkey = new PrimaryKey(personCodeFieldName, templateRec["PERSNO"]);
                // If the stored person no longer exists, the user is told and personRec is
                // cleared, so PersonNo and Company are blanked in the template.
                if (!personRec.LoadRec(pkey))
                {
                    string person = revenues ? "πελάτης" : "προμηθευτής";
                    Quest.Inform("Ο " + person + " \"" + Cv.ToString(templateRec["PERSNO"]) + "\" δεν βρέθηκε!", this, null);
                    personRec.Clear();
                }
            }

            this.personRecToEntryRec();

            // recalculate all lines, just in case (there might be an inconsistency in the database)
            recalculateAllLines();
            // Totals are recomputed from the lines instead of being trusted from the stored
            // record.
            recalculateTotals();
        }

        protected override void onInsertRec()
        {
            // Recalculation, flattening and insert happen in one driver transaction; any exception
            // rolls it back and is rethrown to the caller.
            this.database.Driver.BeginTransaction();
            try
            {
                // prepare lines myself, just in case (futureproofing!!!)
                this.recalculateAllLines();
                this.recalculateTotals();

                ModelList linesList = (ModelList)templateRec.RelatedModelList("Lines");
                // The grid lines exist only in the ModelList, so they must be copied into the
                // record's fields before Insert writes it.
                templateRec.LinesToFields(linesList);
                // Domain is set to match permanentTableFilter, so the new template appears in this
                // form's browse list.
                templateRec.Domain = revenues ? "ESO" : "EXO";

                templateRec.Insert();

                this.database.Driver.CommitTransaction();
            }
            catch (Exception e)
            {
                this.database.Driver.RollbackTransaction();
                throw e;
            }
        }

        protected override void onUpdateRec()
        {
            // Same sequence as onInsertRec except that Domain is not changed; a template keeps its
            // revenue or expense domain.
            database.Driver.BeginTransaction();
            try
            {
                // prepare lines myself, just in case
                recalculateAllLines();
                recalculateTotals();

                ModelList linesList = (ModelList)templateRec.RelatedModelList("Lines");
                templateRec.LinesToFields(linesList);

                templateRec.Update();

                database.Driver.CommitTransaction();
            }
            catch (Exception e)
            {
                database.Driver.RollbackTransaction();
                throw e;
            }
        }

        protected override void onDeleteRec()
        {
            database.Driver.BeginTransaction();
            try
            {
                // Only the template record is deleted, inside a transaction that is rolled back
                // and rethrown on failure.
                templateRec.Delete();
                database.Driver.CommitTransaction();
            }
            catch (Exception e)
            {
                database.Driver.RollbackTransaction();
                throw e;
            }
        }

        // δημιουργία της φόρμας
        protected override void onDrawScreen()
        {
            // The static labels here line up with the row and column positions used by
            // onDoRecordGets and onDoRecordShows.
            this.SetSize(21, 100);
            
            // heading 1
            Say(1, 1, "Κωδικός");
            Say(2, 1, "Περιγραφή");
            Line(3, 1, 100);

            // heading 2
            Say(4, 1, "Κωδικός");
            Say(5, 1, "Σειρά");
            Say(6, 1, "Αριθμός");
            // Only expenses have the supplier sequence number label and the VPNUM field.
            if (!this.revenues)
            {
                Say(6, 32, "Α/Α Προμ");
            }

            Say(5, 60, "Ημ/νία");
            Say(7, 60, "Πλήθος στοιχ.");
            Say(8, 60, "Ταμειακή");

            Say(7, 1, "Κωδ." + (this.revenues ? "πελάτη" : "προμ."));
            Say(8, 1, "Επωνυμία");
            Line(9, 1, 100);
            
            // grid
            Line(20, 1, 100);
            
            // bottom totals
            Say(21, 1, "Σύνολα");
        }

        protected override void onDoRecordGets(ModelFormState state)
        {
            // CODE can be edited only when inserting, so an existing template keeps its key.
            QuarofenTextBox c = Get(1, 12, 10, "CODE", codeHandler);
            Get(2, 12, 30, "DESCRIP", descripHandler);

            c.AllowEdit = (state == ModelFormState.Inserting);

            Get(4, 12, 2, "INVCODE", invCodeHandler);
            Show(4, 16, 30, "INVCODE-DESCR");
            
            Get(5, 12, 2, "SEIRA", seiraHandler);
            Get(6, 12, 16, "INVNO", invNoHandler);

            if (!this.revenues)
            {
                Get(6, 42, 12, "VPNUM", -1, HorizontalAlignment.Left, null);
            }

            // The field is kept so that updatePersonAllowEdit can enable or disable it when the
            // invoice type changes.
            txtPersonCode = Get(7, 12, 10, "PERSNO", personCodeHandler);
            Get(8, 12, 35, "COMPANY", companyHandler);

            // Applies the lock rule for the current state and invoice type as soon as the person
            // field exists.
            this.updatePersonAllowEdit();
            
            // INVDTE is only shown on this form, not edited.
            Show(5, 73, 10, "INVDTE");
            Get(7, 73, 8, "TXNS_COUNT", 0, HorizontalAlignment.Right);
            Get(8, 73, 2, "CASHREG", cashRegValidator);
            Show(8, 77, 20, "CASHREG-DESCR");

            // The grid can be written only in insert or edit mode, and the event handlers are
            // attached each time the editable layout is built.
            grid = base.Grid(10, 1, 10, 100, "Lines", gridColumns, this.database.EntryTemplates);
            grid.ReadWrite = (state == ModelFormState.Inserting || state == ModelFormState.Editing);

            grid.BeforeEdit += grid_BeforeEdit;
            grid.AfterEdit += grid_AfterEdit;
            grid.AfterDelete += grid_AfterDelete;

            Show(21, 46, 15, "EPSUB", 2);
            Show(21, 64, 15, "EPTAX", 2);
            Show(21, 82, 15, "INVAMT", 2);
        }

        // can be null during initialization!!!
        private void updatePersonAllowEdit()
        {
            // When txtPersonCode is null, the call does nothing; this happens when it runs before
            // onDoRecordGets, for example from invCodeHandler during setup.
            if (txtPersonCode != null)
            {
                // disable person code edit, if PaPar01 = 0, too.
                txtPersonCode.AllowEdit = (state == ModelFormState.Inserting || state == ModelFormState.Editing) && invCodeRec != null && QuarofenStr.Yes(invCodeRec.PaPar01, 2);
            }
        }

        protected override void onDoRecordShows()
        {
            // Read-only view that mirrors the positions and widths of onDoRecordGets, with the
            // grid locked.
            Show(1, 12, 10, "CODE");
            Show(2, 12, 30, "DESCRIP");

            Show(4, 12, 2, "INVCODE");
            Show(4, 16, 30, "INVCODE-DESCR");

            Show(5, 12, 2, "SEIRA");
            Show(6, 12, 16, "INVNO");
            Show(7, 12, 10, "PERSNO");
            Show(8, 12, 35, "COMPANY");

            if (!this.revenues)
            {
                Show(6, 42, 12, "VPNUM");
            }

            Show(5, 73, 10, "INVDTE");
            Show(7, 73, 8, "TXNS_COUNT", 0);
            Show(8, 73, 2, "CASHREG");
            Show(8, 77, 20, "CASHREG-DESCR");

            // Grid
            grid = Grid(10, 1, 10, 100, "Lines", gridColumns, this.database.EntryTemplates);
            grid.ReadOnly = true;

            // Bottom Totals
            Show(21, 46, 15, "EPSUB", 2);
            Show(21, 64, 15, "EPTAX", 2);
            Show(21, 82, 15, "INVAMT", 2);
        }
        #endregion Implementation of virtual/abstract members declared in QuarofenModelForm
    }
}
