/*
 * Drives a data-entry form for revenue or expense documents, chosen by the revenues flag, which
 * picks the entries table, the customer or vendor table and the person code field. Header handlers
 * validate the document code, series, number, date, person and cash register as each field is
 * left, filling description fields and proposing numbers. Grid validators keep each line's net,
 * VAT and total in step, and every grid edit or delete recomputes the header totals. The record
 * loaded from storage is kept in originalEntryRec, so that update and delete can reverse its
 * postings inside one driver transaction before the edited record is posted.
 */
using EvriRio;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Sx
{
    /// <summary>
    /// Everything is bound to entryRec through the IModel property, and the form state (Inserting,
    /// Editing and others) decides which handlers act and which controls are editable.
    /// </summary>
    public class EntriesForm : EvriRio.StatefulModelForm
    {
        /// <summary>
        /// Supplies the tables, lookups, driver transactions and environment (working date,
        /// license) used throughout.
        /// </summary>
        private Sx.SxDatabase database;
        /// <summary>
        /// True for revenues and false for expenses; it switches table names, person field, lookup
        /// tables, captions and the typed record casts.
        /// </summary>
        private bool revenues;
        private Table entriesTable;
        /// <summary>
        /// The record being edited; its Lines list holds the grid rows, which are flattened into
        /// fields on save and expanded back on load.
        /// </summary>
        private EntryBaseRec entryRec;
        /// <summary>
        /// Copy of the stored record as last loaded, used by update and delete to reverse old
        /// postings and remove the old row.
        /// </summary>
        private EntryBaseRec originalEntryRec;
        private Table personsTable;
        private Record personRec;
        /// <summary>
        /// CUSTNO for revenues, VENDNO for expenses; used as the key when searching, loading and
        /// copying the person.
        /// </summary>
        private string personCodeFieldName;
        /// <summary>
        /// The chosen document type record; its PaPar flags decide whether a person is required and
        /// whether the person code can be edited, and null means no type is set.
        /// </summary>
        private SxtablRec invCodeRec;

        private QuarofenGrid grid;
        private QuarofenGridColumnCollection gridColumns;
        private QuarofenTextBox txtPersonCode;

        public EntriesForm(SxDatabase database, bool revenues)
        {
            this.database = database;
            this.revenues = revenues;

            this.Caption = "Αρχείο " + (revenues ? "Εσόδων" : "Εξόδων");

            // Base form settings that control how reads are confirmed and canceled.
            this.requireF10forReads = true;
            this.validateReadsCancelation = true;
            this.entriesTable = database.GetTable(revenues ? "recinp" : "recout");
            this.entryRec = (EntryBaseRec)entriesTable.Create();
            // Both records get an empty ModelList under Lines, which the grid and the totals read
            // through RelatedModelList.
            this.entryRec["Lines"] = new ModelList();

            this.originalEntryRec = (EntryBaseRec)entriesTable.Create();
            this.originalEntryRec["Lines"] = new ModelList();

            this.personCodeFieldName = revenues ? "CUSTNO" : "VENDNO";
            this.personsTable = database.GetTable(revenues ? "sxcust" : "sxvend");
            this.personRec = (Record)personsTable.Create();

            this.invCodeRec = (SxtablRec)database.Sxtabl.Create();

            // Columns must exist before onClearRec and the first draw, because the grid is built
            // from gridColumns in the record layouts.
            this.prepareGridColumns();
            this.onClearRec();
            this.onDrawScreen();
        }

        /// <summary>
        /// Redraws the labels once the window is shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            this.onDrawScreen();
        }

        /// <summary>
        /// Column order sets the indexes that grid_BeforeEdit and grid_AfterEdit test: 0 TAXCODE, 1
        /// TAX_PC, 2 CATEGORY, 3 CAT_TITLE, 4 SUB, 5 TAX, 6 TOTAL.
        /// </summary>
        private void prepareGridColumns() 
        {
            this.gridColumns = new QuarofenGridColumnCollection();
            this.gridColumns.Add(new QuarofenGridColumn("TAXCODE", "Κατ. ΦΠΑ", 7, taxCodeValid));
            this.gridColumns.Add(new QuarofenGridColumn("TAX_PC", "ΦΠΑ %", 7, taxPercentValid));
            this.gridColumns.Add(new QuarofenGridColumn("CATEGORY", "Κατ.", 4, categoryValid));
            this.gridColumns.Add(new QuarofenGridColumn("CAT_TITLE", "Τίτλος", 15, categoryTitleValid));
            this.gridColumns.Add(new QuarofenGridColumn("SUB", "Καθαρή αξία", 15, 2, HorizontalAlignment.Right, subValid));
            this.gridColumns.Add(new QuarofenGridColumn("TAX", "Αξία ΦΠΑ", 15, 2, HorizontalAlignment.Right, taxValid));
            this.gridColumns.Add(new QuarofenGridColumn("TOTAL", "Σύνολο", 15, 2, HorizontalAlignment.Right, totalValid));
        }

        /// <summary>
        /// Hands entryRec to the base form as the model its fields are bound to.
        /// </summary>
        public override IModel IModel
        {
            get
            {
                return this.entryRec;
            }
        }

        /// <summary>
        /// Copies the person code and company name into the entry; if personRec was cleared, the
        /// entry's values are blanked as well.
        /// </summary>
        private void personRecToEntryRec()
        {
            this.entryRec[this.personCodeFieldName] = this.personRec[personCodeFieldName];
            this.entryRec["COMPANY"] = this.personRec["COMPANY"];
        }

        /// <summary>
        /// An empty code is accepted as is; otherwise the user picks from the revenue or expense
        /// types, and the text becomes the chosen PaCode with its description stored for display.
        /// </summary>
        private bool invCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                return true;
            }

            var lookupTable = this.revenues ? this.database.Sxtabl.RevenueTypes : this.database.Sxtabl.ExpenseTypes;
            this.invCodeRec = (SxtablRec)lookupTable.UserLookup(text, "", this);
            if (this.invCodeRec == null)
            {
                return false;
            }
            text = this.invCodeRec.PaCode;
            this.entryRec["INVCODE-DESCR"] = this.invCodeRec.PaDescr;

            // Only new documents get a proposed number, since the key fields cannot be edited
            // outside insert.
            if (this.state == ModelFormState.Inserting)
            {
                this.proposeNextInvNo(text, Cv.ToInteger(this.entryRec["SEIRA"]));
            }
            // The new type can change whether the person code is editable.
            this.updatePersonAllowEdit();
            return true;
        }

        /// <summary>
        /// Empty input becomes series 1, and values outside 1 to 15 are rejected, e.g. "16" or "0".
        /// </summary>
        private bool seiraHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                text = "1";
                return true;
            }

            int newSeira = Cv.ToInteger(text);
            if (newSeira < 1 || newSeira > 15)
            {
                return false;
            }

            if (this.state == ModelFormState.Inserting)
            {
                this.proposeNextInvNo(Cv.ToString(this.entryRec["INVCODE"]), newSeira);
            }

            return true;
        }

        /// <summary>
        /// Outside insert the number is always rejected; in insert it needs a two-character
        /// document code first, then either a typed number or one ending in "?", and in both cases
        /// the resulting INVCODE, SEIRA and INVNO key must not exist yet.
        /// </summary>
        private bool invNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Σε εισαγωγή μπορεί να οριστεί με το χέρι
            if (this.state == ModelFormState.Inserting)
            {
                // When the document code is missing, the user is told and the field is left as
                // accepted.
                if (Cv.ToString(this.entryRec["INVCODE"]).Length != 2) {
                    Quest.Inform("Πρέπει πρώτα να συμπληρώσετε κωδικό παραστατικού.", this);
                    return true;
                }

                if (text.Length == 0)
                {
                    return false;
                }

                // Με ερωτηματικό μπορούμε να ζητήσουμε την επόμενη διαθέσιμη τιμή.
                if (text.Length > 0 && text.EndsWith("?"))
                {
                    // The next-code search is limited to rows with the same document code and
                    // series, so numbering runs separately for each pair.
                    string conditions = 
                        "INVCODE = " + this.database.Driver.FormatString(Cv.ToString(this.entryRec["INVCODE"])) +
                        " AND SEIRA = " + Cv.ToString(this.entryRec["SEIRA"]);
                    EvriRio.Strategies.NextCodeStrategy strategy = new EvriRio.Strategies.NextCodeStrategy(this.entriesTable, "INVNO", text, conditions);
                    text = strategy.GetNextCode();
                }

                // Αλλιώς να εξασφαλιστεί ότι αυτός ο αριθμός είναι ελεύθερος.
                PrimaryKey ids = new PrimaryKey();
                ids["INVCODE"] = this.entryRec["INVCODE"];
                ids["SEIRA"] = this.entryRec["SEIRA"];
                ids["INVNO"] = text;
                if (this.entryRec.Table.RecExists(ids))
                {
                    Quest.Inform("Το παραστατικό με αυτόν τον αριθμό υπάρχει ήδη.", this);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empty input clears the person and blanks the entry's code and company; otherwise a
        /// search on the code field loads the person, and the text is replaced with the stored
        /// code.
        /// </summary>
        private bool personCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                this.personRec.Clear();
                personRecToEntryRec();
                return true;
            }

            PrimaryKey foundPersonPk = SearchStrategy.SearchingFor(personRec.Table, this.personCodeFieldName, text, this);
            if (foundPersonPk == null)
            {
                return false;
            }
            this.personRec.LoadRec(foundPersonPk);
            personRecToEntryRec();
            text = Cv.ToString(this.personRec[personCodeFieldName]);
            return true;
        }

        /// <summary>
        /// Searching by company name is skipped when the document type's PaPar02 flag is not set,
        /// or when a person code is already present, so a typed name is kept as is.
        /// </summary>
        private bool companyHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Αν δεν είναι παραστατικό οικονομικών συναλλαγών, η επιχείρηση δεν είναι υπόχρεη.
            if (this.invCodeRec != null && !QuarofenStr.Yes(invCodeRec.PaPar02, 0))
            {
                return true;
            }

            if (text.Length == 0)
            {
                // Clearing the name also clears any chosen person, so code and company stay
                // consistent.
                this.personRec.Clear();
                personRecToEntryRec();
                return true;
            }

            // Έγινε από το χέρι
            if (Cv.ToString(this.personRec[this.personCodeFieldName]).Length > 0)
            {
                return true;
            }

            PrimaryKey foundPersonPk = SearchStrategy.SearchingFor(personRec.Table, "COMPANY", text, this);
            if (foundPersonPk == null)
            {
                return false;
            }
            this.personRec.LoadRec(foundPersonPk);
            personRecToEntryRec();
            text = Cv.ToString(this.personRec["COMPANY"]);
            return true;
        }

        /// <summary>
        /// Same pattern as companyHandler, searching the persons table by AFM when no person code
        /// is set yet.
        /// </summary>
        private bool afmHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                return true;
            }

            // Έγινε από το χέρι
            if (Cv.ToString(this.personRec[this.personCodeFieldName]).Length > 0)
            {
                return true;
            }

            PrimaryKey foundPersonPk = SearchStrategy.SearchingFor(personRec.Table, "AFM", text, this);
            if (foundPersonPk == null)
            {
                return false;
            }
            this.personRec.LoadRec(foundPersonPk);
            personRecToEntryRec();
            text = Cv.ToString(this.personRec["AFM"]);
            return true;
        }

        /// <summary>
        /// The date must parse to something other than DateTime.MinValue, must not be later than
        /// the license expiry, must lie inside the database year, and must pass
        /// SxLogic.CheckTxnEntryAllowed, whose reason text is shown on failure.
        /// </summary>
        private bool invDateHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            DateTime newDate = Cv.ToDateTime(text);

            // Καμία καταχώρηση δεν μπορεί να γίνει με ημερομηνία πέρα από τη λήξη της άδειας χρήσης.
            if (newDate == DateTime.MinValue)
            {
                return false;
            }
            if (newDate > this.database.Environment.License.Expires)
            {
                Quest.Inform("Η Άδεια Χρήσης επιτρέπει εγγραφές έως τις " + Cv.ToString(this.database.Environment.License.Expires), this);
                return false;
            }
            if (!this.database.Year.Contains(newDate))
            {
                Quest.Inform("Ημερομηνία εκτός χρήσης", this);
                return false;
            }

            string reason = "";
            if (!SxLogic.CheckTxnEntryAllowed(this.database, newDate, ref reason))
            {
                Quest.Inform(reason, this);
                return false;
            }
            // The normalized date is written back, and the working date is updated so that
            // onClearRec uses it as the default for the next entry.
            text = Cv.ToString(newDate);
            this.database.Environment.WorkingDate = newDate;
            return true;
        }

        private bool cashRegValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Validates through the cash register lookup, which also fills CASHREG-DESCR on the
            // bound object.
            return this.database.Sxtabl.CashRegisters.UserLookupValidate(ref text, boundObj, "CASHREG-DESCR", true, ownerForm);
        }

        /// <summary>
        /// The menu items run the same actions as the Shift+F7 and Ctrl+O keys handled in
        /// onProcessCmdKey.
        /// </summary>
        protected override void getPopupMenuItems(Menu.MenuItemCollection items)
        {
            MenuItem showPersonItem = new MenuItem(
                (this.revenues ? "Εμφάνιση πελάτη\tShift+F7" : "Εμφάνιση προμηθευτή"), delegate(object o, EventArgs e) { this.showPerson(); });

            MenuItem useTemplateItem = new MenuItem(
                "Χρήση προτύπου\tCtrl+O", delegate(object o, EventArgs e) { this.useTemplate(); });

            items.Add(showPersonItem);
            items.Add("-");
            items.Add(useTemplateItem);
        }

        /// <summary>
        /// Returning true marks the key as handled; the check does not depend on the revenues flag.
        /// </summary>
        protected override bool onProcessCmdKey(Keys keyData)
        {
            if (keyData == (Keys.F7 | Keys.Shift))
            {
                this.showPerson();
                return true;
            }
            if (keyData == (Keys.O | Keys.Control))
            {
                this.useTemplate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when no person code is on the entry; otherwise opens the person form
        /// read-only on that code as a modal dialog.
        /// </summary>
        private void showPerson() 
        {
            string personCode = Cv.ToString(this.entryRec[this.personCodeFieldName]);
            if (personCode.Length == 0) {
                return;
            }
            Sx.PersonForm personForm = new Sx.PersonForm(this.database, this.revenues);
            personForm.PresentationMode(new PrimaryKey(this.personCodeFieldName, personCode));
            personForm.ShowDialog(this);
        }

        /// <summary>
        /// Only acts while inserting or editing; the lookup is filtered by DOMAIN, ESO for revenues
        /// and EXO for expenses.
        /// </summary>
        private void useTemplate() 
        {
            if (this.state != EvriRio.ModelFormState.Inserting && this.state != EvriRio.ModelFormState.Editing) {
                return;
            }

            string conditions = "DOMAIN = " + this.database.Driver.FormatString(this.revenues ? "ESO" : "EXO");
            LookupForm lookup = new LookupForm();
            lookup.Setup(this.database.EntryTemplates, null, string.Empty, conditions, this.database.EntryTemplates.LookupColumns);
            if (lookup.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            EntryTemplateRec template = (EntryTemplateRec)this.database.EntryTemplates.LoadRec(lookup.SelectedPrimaryKey);
            if (this.revenues)
            {
                ((IncomesEntryRec)this.entryRec).ApplyTemplate(template);
            }
            else
            {
                ((ExpensesEntryRec)this.entryRec).ApplyTemplate(template);
            }

            // The template may change INVCODE and CASHREG, so the type record, its descriptions,
            // the person editability and the totals are refreshed afterwards.
            var lookupTable = this.revenues ? this.database.Sxtabl.RevenueTypes : this.database.Sxtabl.ExpenseTypes;
            this.invCodeRec = (SxtablRec)lookupTable.LoadRec(Cv.ToString(this.entryRec["INVCODE"]));
            this.entryRec["INVCODE-DESCR"] = lookupTable.GetDescription(Cv.ToString(this.entryRec["INVCODE"]));
            this.entryRec["CASHREG-DESCR"] = this.database.Sxtabl.CashRegisters.GetDescription(Cv.ToString(this.entryRec["CASHREG"]));

            this.updatePersonAllowEdit();
            this.recalculateTotals();
        }

        
        /// <summary>
        /// Each grid validator first requires a document type, and a person when the type's PaPar02
        /// flag is set.
        /// </summary>
        private bool taxCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) 
        {
            var model = boundObj as IModel;
            if (!this.isPersonSelected())
            {
                return false;
            }

            // A single digit from 1 to 8 is taken directly as the VAT category. Anything else
            // opens the lookup, and only the second character of the chosen code is kept.
            if (text.Length != 1 || !QuarofenStr.CharClass(text, "12345678"))
            {
                SxtablRec foundCodeRec = (SxtablRec)this.database.Sxtabl.FpaCategories.UserLookup(text, this);
                if (foundCodeRec == null)
                {
                    return false;
                }
                text = QuarofenStr.SubStr(foundCodeRec.PaCode, 1, 1);
            }

            // The VAT percentage comes from the chosen category, or zero if none is found; tax is
            // rounded to 2 places away from zero, e.g. 2.345 becomes 2.35, and TOTAL = SUB + TAX.
            model["TAXCODE"] = text;
            model["TAX_PC"] = this.database.VatCategories.GetPercentageOrZero(text);

            decimal sub = Cv.ToDecimal(model["SUB"]);
            decimal tax = Math.Round(QuarofenMath.GetVatFromClean(sub, Cv.ToDecimal(model["TAX_PC"])), 2, MidpointRounding.AwayFromZero);
            model["TAX"] = tax;
            model["TOTAL"] = sub + tax;

            return true;
        }

        /// <summary>
        /// Always rejects input, so the percentage changes only through TAXCODE; grid_BeforeEdit
        /// also blocks editing this column.
        /// </summary>
        private bool taxPercentValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return false;
        }

        /// <summary>
        /// Sets the net value and recomputes tax from the stored percentage; a missing VAT category
        /// only triggers a notice, so tax is then computed from whatever TAX_PC holds.
        /// </summary>
        private bool subValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) 
        {
            var model = boundObj as IModel;
            if (!this.isPersonSelected())
            {
                return false;
            }

            decimal newSub = Cv.ToDecimal(text);
            text = Cv.ToString(newSub);

            model["SUB"] = newSub;
            if (Cv.ToString(model["TAXCODE"]).Length == 0)
            {
                Quest.Inform("Πρέπει να ορίσετε κατηγορία Φ.Π.Α.", this);
            }
            decimal vatPercentage = Cv.ToDecimal(model["TAX_PC"]);
            decimal newTax = QuarofenMath.Round(QuarofenMath.GetVatFromClean(newSub, vatPercentage), 2);
            model["TAX"] = newTax;
            // E.g. a net of 100.00 with a computed tax of 24.00 gives a TOTAL of 124.00.
            model["TOTAL"] = newSub + newTax;

            return true;
        }

        /// <summary>
        /// Lets the user override the tax directly; SUB is kept and only TOTAL follows, e.g. SUB
        /// 100.00 with tax 23.99 gives 123.99.
        /// </summary>
        private bool taxValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            var model = boundObj as IModel;
            if (!this.isPersonSelected())
            {
                return false;
            }

            decimal newTax = Cv.ToDecimal(text);
            text = Cv.ToString(newTax);

            model["TAX"] = newTax;
            model["TOTAL"] = Cv.ToDecimal(model["SUB"]) + newTax;
            

            return true;
        }

        /// <summary>
        /// Works back from a gross amount: the tax is taken out of the total at the line's
        /// percentage, and the rest becomes SUB, e.g. a total of 124.00 with a tax of 24.00 leaves
        /// SUB 100.00.
        /// </summary>
        private bool totalValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            var model = boundObj as IModel;
            if (!this.isPersonSelected())
            {
                return false;
            }

            decimal newTotal = Cv.ToDecimal(text);

            decimal vatPercentage = Cv.ToDecimal(model["TAX_PC"]);
            decimal newTax = QuarofenMath.Round(QuarofenMath.GetVatFromMixed(newTotal, vatPercentage), 2);
            model["SUB"] = newTotal - newTax;
            model["TAX"] = newTax;

            text = Cv.ToString(newTotal);
            model["TOTAL"] = newTotal;

            return true;
        }

        /// <summary>
        /// A category can only be chosen once a two-character document code is set; the lookup
        /// fills CAT_TITLE on the line.
        /// </summary>
        private bool categoryValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) 
        {
            if (!this.isPersonSelected())
            {
                return false;
            }
            if (Cv.ToString(this.entryRec["INVCODE"]).Length != 2) {
                Quest.Inform("Πρέπει να ορίσετε παραστατικό", ownerForm);
                return false;
            }

            var lookupTable = this.revenues ? this.database.Sxtabl.RevenueCategories : this.database.Sxtabl.ExpenseCategories;
            return lookupTable.UserLookupValidate(ref text, boundObj, "CAT_TITLE", false, this);
        }

        /// <summary>
        /// Always rejects input, so the title is filled only by the category lookup.
        /// </summary>
        private bool categoryTitleValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm) 
        {
            return false;
        }

        /// <summary>
        /// Edits are allowed only in insert or edit state, and never in column 1 (TAX_PC) or column
        /// 3 (CAT_TITLE).
        /// </summary>
        private bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            if (this.state != EvriRio.ModelFormState.Inserting && this.state != EvriRio.ModelFormState.Editing)
            {
                return false;
            }

            return sender.CurrentColNo != 1 && sender.CurrentColNo != 3;
        }

        private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            // Totals are refreshed after every cell edit, so the footer always reflects the grid.
            this.recalculateTotals();

            switch (sender.CurrentColNo)
            {
                // After TAXCODE or CATEGORY the cursor jumps two columns to skip the read-only
                // TAX_PC or CAT_TITLE; other columns move right or start a new line.
                case 0: sender.GoRight(); sender.GoRight(); break;
                case 2: sender.GoRight(); sender.GoRight(); break;
                case 3: sender.GoHome(); sender.GoDown(1); break;
                default: sender.GoRightOrNewLine(); break;
            }

            return true;
        }

        private bool grid_AfterDelete(QuarofenGrid sender, Form ownerForm)
        {
            this.recalculateTotals();
            return true;
        }

        /// <summary>
        /// Sums the lines into the header, e.g. lines of 100/24 and 50/6.50 give EPSUB 150, EPTAX
        /// 30.50 and INVAMT 180.50.
        /// </summary>
        private void recalculateTotals()
        {
            ModelList list = this.entryRec.RelatedModelList("Lines");
            this.entryRec["EPSUB"] = list.SumOf("SUB");
            this.entryRec["EPTAX"] = list.SumOf("TAX");
            this.entryRec["INVAMT"] = Cv.ToDecimal(this.entryRec["EPSUB"]) + Cv.ToDecimal(this.entryRec["EPTAX"]);
        }

        /// <summary>
        /// Runs from the "Υπολογισμός" button and fills MYF_SUB and MYF_TAX with the line sums,
        /// which the user can otherwise type in.
        /// </summary>
        private void recalcMyfTotals(QuarofenButton sender, Form ownerForm)
        {
            ModelList list = this.entryRec.RelatedModelList("Lines");
            this.entryRec.MyfSub = list.SumOf("SUB");
            this.entryRec.MyfTax = list.SumOf("TAX");
            this.entryRec["INVAMT"] = Cv.ToDecimal(this.entryRec["EPSUB"]) + Cv.ToDecimal(this.entryRec["EPTAX"]);
        }

        /// <summary>
        /// Reports through a message which part is missing; a person is needed only when the
        /// document type's PaPar02 flag is set.
        /// </summary>
        private bool isPersonSelected()
        {
            if (this.invCodeRec == null || Cv.ToString(this.entryRec["INVCODE"]).Length == 0) {
                Quest.Inform("Πρέπει να ορίσετε παραστατικό", this);
                return false;
            }

            if (!QuarofenStr.Yes(this.invCodeRec.PaPar02))
            { 
                return true;
            }

            if (this.personRec == null || Cv.ToString(this.personRec[this.personCodeFieldName]).Length == 0)
            {
                Quest.Inform(
                    "Πρέπει να ορίσετε " + (this.revenues ? "πελάτη" : "προμηθευτή"),
                    this
                );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets every record for a new entry: series 1, the working date as date, one
        /// transaction, empty descriptions and no lines.
        /// </summary>
        protected override void onClearRec()
        {
            if (this.invCodeRec != null)
            {
                this.invCodeRec.Clear();
            }

            this.entryRec.Clear();
            this.personRec.Clear();
            this.originalEntryRec.Clear();

            this.entryRec["SEIRA"] = 1;
            this.entryRec["INVDTE"] = Cv.ToString(this.database.Environment.WorkingDate);
            this.entryRec["INVCODE-DESCR"] = string.Empty;
            this.entryRec["TXNS_COUNT"] = 1;
            this.entryRec["CASHREG-DESCR"] = string.Empty;
            this.entryRec.RelatedModelList("Lines").Clear();
        }

        /// <summary>
        /// Throws if the key is not found; otherwise expands the stored fields into lines, keeps a
        /// copy in originalEntryRec and refreshes the type record and descriptions.
        /// </summary>
        protected override void onLoadRec(PrimaryKey idValues)
        {
            if (!this.entryRec.LoadRec(idValues))
            {
                throw new Exception("Το παραστατικό δεν βρέθηκε!");
            }

            if (this.revenues)
            {
                ((IncomesEntryRec)this.entryRec).FieldsToLines(this.entryRec.RelatedModelList("Lines"));
            }
            else
            {
                ((ExpensesEntryRec)this.entryRec).FieldsToLines(this.entryRec.RelatedModelList("Lines"));
            }
            this.originalEntryRec.LoadRec(idValues);

            var lookupTable = (this.revenues ? this.database.Sxtabl.RevenueTypes : this.database.Sxtabl.ExpenseTypes);
            this.invCodeRec = (SxtablRec) lookupTable.LoadRec(Cv.ToString(this.entryRec["INVCODE"]));
            this.entryRec["INVCODE-DESCR"] = lookupTable.GetDescription(Cv.ToString(this.entryRec["INVCODE"]));
            this.entryRec["CASHREG-DESCR"] = this.database.Sxtabl.CashRegisters.GetDescription(Cv.ToString(this.entryRec["CASHREG"]));
            this.originalEntryRec["INVCODE-DESCR"] = lookupTable.GetDescription(Cv.ToString(this.originalEntryRec["INVCODE"]));

            // With no person code, only the stored company name is kept in personRec so
            // personRecToEntryRec writes it back unchanged.
            if (Cv.ToString(this.entryRec[this.personCodeFieldName]).Trim().Length == 0)
            {
                this.personRec.Clear();
                this.personRec["COMPANY"] = Cv.ToString(this.entryRec["COMPANY"]);
            }
            else
            {
                PrimaryKey foundPersonPk = new PrimaryKey(this.personCodeFieldName, this.entryRec[this.personCodeFieldName]);
                // If the code no longer exists, the user is told and personRec is cleared, so the
                // entry's code and company are then blanked.
                if (!this.personRec.LoadRec(foundPersonPk))
                {
                    string personType = this.revenues ? "πελάτης" : "προμηθευτής";
                    Quest.Inform("Ο " + personType + " \"" + Cv.ToString(this.entryRec[this.personCodeFieldName]) + "\" δεν βρέθηκε!", this);
                    this.personRec.Clear();
                }
            }
            personRecToEntryRec();
            this.recalculateTotals();
        }

        /// <summary>
        /// Blocks committing any entry without a document code.
        /// </summary>
        protected override bool onBeforeCommit()
        {
            if (Cv.ToString(this.entryRec["INVCODE"]).Length == 0)
            {
                Quest.Inform("Πρέπει να επιλέξετε κωδικό εγγραφής", this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The insert and both posting steps run in one driver transaction; any failure rolls back
        /// and rethrows.
        /// </summary>
        protected override void onInsertRec()
        {
            database.Driver.BeginTransaction();
            try {
                this.recalculateTotals();

                // Lines are flattened into the record's own fields before Insert, which is the
                // layout onLoadRec expands again.
                var lines = this.entryRec.RelatedModelList("Lines");
                if (this.revenues)
                {
                    ((IncomesEntryRec)this.entryRec).LinesToFields(lines);
                }
                else
                {
                    ((ExpensesEntryRec)this.entryRec).LinesToFields(lines);
                }
                this.entryRec.Insert();

                SxLogic.PostIncomeOrExpense(this.database, this.revenues, this.entryRec, true);

                SxLogic.CheckAndPostEndokoinotiko(this.database, this.revenues, this.entryRec, true);

                database.Driver.CommitTransaction();
            }
            catch (Exception ex) {
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// An update is done as reversal plus reinsert: the stored copy's postings are undone (flag
        /// false) and its row deleted, then the edited record is flattened, inserted and posted
        /// (flag true), all in one transaction.
        /// </summary>
        protected override void onUpdateRec()
        {
            database.Driver.BeginTransaction();
            try {
                SxLogic.PostIncomeOrExpense(this.database, this.revenues, this.originalEntryRec, false);
                this.originalEntryRec.Delete();

                SxLogic.CheckAndPostEndokoinotiko(this.database, this.revenues, this.originalEntryRec, false);

                // Checked after the old row is removed, so a missing code rolls back the deletion
                // too.
                if (Cv.ToString(this.entryRec["INVCODE"]).Length == 0) {
                    throw new Exception("Πρέπει να επιλέξετε κωδικό εγγραφής");
                }

                this.recalculateTotals();
                var lines = this.entryRec.RelatedModelList("Lines");
                if (this.revenues)
                {
                    ((IncomesEntryRec)this.entryRec).LinesToFields(lines);
                }
                else
                {
                    ((ExpensesEntryRec)this.entryRec).LinesToFields(lines);
                }
                this.entryRec.Insert();

                SxLogic.PostIncomeOrExpense(this.database, this.revenues, this.entryRec, true);

                SxLogic.CheckAndPostEndokoinotiko(this.database, this.revenues, this.entryRec, true);

                database.Driver.CommitTransaction();
            }
            catch (Exception ex) {
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// Undoes the stored copy's postings, deletes its row and undoes the related second
        /// posting, committing only if all succeed.
        /// </summary>
        protected override void onDeleteRec()
        {
            database.Driver.BeginTransaction();
            try {
                if (this.originalEntryRec == null)
                {
                    throw new Exception("Το αυθεντικό παραστατικό δεν βρέθηκε!");
                }

                SxLogic.PostIncomeOrExpense(this.database, this.revenues, this.originalEntryRec, false);
                this.originalEntryRec.Delete();

                SxLogic.CheckAndPostEndokoinotiko(this.database, this.revenues, this.originalEntryRec, false);

                database.Driver.CommitTransaction();
            }
            catch (Exception ex) {
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// Labels share row and column coordinates with the fields placed by onDoRecordGets and
        /// onDoRecordShows; the lines at rows 6 and 17 frame the grid that starts at row 7.
        /// </summary>
        protected override void onDrawScreen()
        {
            this.SetSize(19, 100);
            
            this.Say(1, 1, "Κωδικός");
            this.Say(2, 1, "Σειρά");
            this.Say(3, 1, "Αριθμός");
            this.Say(3, 32, "Α/Α Προμ");
            this.Say(2, 60, "Ημ/νία");
            this.Say(4, 60, "Πλήθος στοιχ.");
            this.Say(5, 60, "Ταμειακή");

            this.Say(4, 1, "Κωδ." + (this.revenues ? "πελάτη" : "προμ."));
            this.Say(5, 1, "Επωνυμία");

            this.Line(6, 1, 100);
            this.Line(17, 1, 100);

            this.Say(18, 1, "Τιμές συγκεντρωτικών");
            this.Say(19, 1, "Σύνολα");
        }

        /// <summary>
        /// Editable layout: document code, series and number can be edited only while inserting,
        /// and the grid is writable only in insert or edit.
        /// </summary>
        protected override void onDoRecordGets(ModelFormState state)
        {
            QuarofenTextBox invCodeTextBox = this.Get(1, 12, 2, "INVCODE", this.invCodeHandler);
            this.Show(1, 16, 30, "INVCODE-DESCR");
            this.PopupMenuButton(1, 50, 12, "Επιλογές");

            QuarofenTextBox seiraTextBox = this.Get(2, 12, 2, "SEIRA", this.seiraHandler);
            QuarofenTextBox invNoTextBox = this.Get(3, 12, 16, "INVNO", this.invNoHandler);
            invCodeTextBox.AllowEdit = state == ModelFormState.Inserting;
            seiraTextBox.AllowEdit = state == ModelFormState.Inserting;
            invNoTextBox.AllowEdit = state == ModelFormState.Inserting;
            
            this.Get(3, 42, 12, "VPNUM");
            this.Get(2, 73, 10, "INVDTE", this.invDateHandler);

            // The person code box is kept in a field so updatePersonAllowEdit can toggle it later
            // from invCodeHandler and useTemplate.
            this.txtPersonCode = this.Get(4, 12, 10, this.personCodeFieldName, this.personCodeHandler);
            this.Get(5, 12, 35, "COMPANY", this.companyHandler);
            this.updatePersonAllowEdit();

            this.Get(4, 73, 8, "TXNS_COUNT", 0, HorizontalAlignment.Right);
            this.Get(5, 73, 2, "CASHREG", this.cashRegValidator);
            this.Show(5, 77, 20, "CASHREG-DESCR");

            this.grid = this.Grid(7, 1, 10, 100, "Lines", this.gridColumns, this.entriesTable);
            this.grid.ReadWrite = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            this.grid.BeforeEdit += this.grid_BeforeEdit;
            this.grid.AfterEdit += this.grid_AfterEdit;
            this.grid.AfterDelete += this.grid_AfterDelete;
            
            this.Get(18, 46, 15, "MYF_SUB", 2, HorizontalAlignment.Right);
            this.Get(18, 64, 15, "MYF_TAX", 2, HorizontalAlignment.Right);
            this.Button(18, 82, 15, "Υπολογισμός", false, this.recalcMyfTotals);

            this.Show(19, 46, 15, "EPSUB", 2, HorizontalAlignment.Right);
            this.Show(19, 64, 15, "EPTAX", 2, HorizontalAlignment.Right);
            this.Show(19, 82, 15, "INVAMT", 2, HorizontalAlignment.Right);
        }

        /// <summary>
        /// Editable only in insert or edit, with a document type set and its PaPar01 flag at
        /// position 2 set; before the layout exists the call does nothing.
        /// </summary>
        private void updatePersonAllowEdit()
        {
            if (this.txtPersonCode != null)
            {
                this.txtPersonCode.AllowEdit = (this.state == ModelFormState.Inserting || this.state == ModelFormState.Editing)
                    && this.invCodeRec != null && QuarofenStr.Yes(this.invCodeRec.PaPar01, 2);
            }
        }

        /// <summary>
        /// Acts only when INVNO already holds a value, replacing it with the next free number for
        /// the given code and series.
        /// </summary>
        private void proposeNextInvNo(string invCode, int seira) 
        {
            string invNoStr = Cv.ToString(this.entryRec["INVNO"]);
            if (invNoStr.Length != 0) {
                string conditions =
                    "INVCODE = " + this.database.Driver.FormatString(invCode) +
                    " AND SEIRA = " + seira.ToString();
                invNoStr = new EvriRio.Strategies.NextCodeStrategy(this.entriesTable, "INVNO", "?", conditions).GetNextCode();

                this.entryRec["INVNO"] = invNoStr;
            }
        }

        /// <summary>
        /// Read-only layout at the same positions as onDoRecordGets, with a read-only grid and no
        /// calculate button.
        /// </summary>
        protected override void onDoRecordShows()
        {
            this.Show(1, 12, 2, "INVCODE");
            this.Show(1, 16, 30, "INVCODE-DESCR");
            this.PopupMenuButton(1, 50, 12, "Επιλογές");

            this.Show(2, 12, 2, "SEIRA");
            this.Show(3, 12, 16, "INVNO");
            this.Show(4, 12, 10, this.personCodeFieldName);
            this.Show(5, 12, 35, "COMPANY");

            this.Show(3, 42, 12, "VPNUM");
            this.Show(2, 73, 10, "INVDTE");
            this.Show(4, 73, 8, "TXNS_COUNT", 0, HorizontalAlignment.Right);
            this.Show(5, 73, 2, "CASHREG");
            this.Show(5, 77, 20, "CASHREG-DESCR");

            this.grid = this.Grid(7, 1, 10, 100, "Lines", this.gridColumns, this.entriesTable);
            this.grid.ReadOnly = true;

            this.Show(18, 46, 15, "MYF_SUB", 2, HorizontalAlignment.Right);
            this.Show(18, 64, 15, "MYF_TAX", 2, HorizontalAlignment.Right);

            this.Show(19, 46, 15, "EPSUB", 2, HorizontalAlignment.Right);
            this.Show(19, 64, 15, "EPTAX", 2, HorizontalAlignment.Right);
            this.Show(19, 82, 15, "INVAMT", 2, HorizontalAlignment.Right);
        }
    }
}
