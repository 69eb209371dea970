/*
 * Edits bridge articles (ARCODE), each stored as several BridgeArthroRec lines, with the form
 * model holding the header fields plus a "Lines" list bound to the grid. When saving,
 * gatherArthraRecs copies the header onto every line. Only the first line gets WinFlag and the
 * header-only fields, and all lines are written inside one transaction. Loading reads every line
 * back and takes the header from the WinFlag line. Field validators reject duplicate codes,
 * resolve lookups, keep the four MYF flags exclusive and open macro pickers for cells ending in
 * "?". F5 or the popup menu runs popupTest, which converts a chosen source record with the current
 * unsaved lines and shows the resulting entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Gl.Strategies;
using EvriRio;
using EvriRio.DataBinding;

namespace Gl
{
    /// <summary>
    /// Single-record editor whose grid rows are the stored lines of one article.
    /// </summary>
    public class BridgeArthaForm : EvriRio.StatefulModelForm
    {
        GlDatabase database;
        /// <summary>
        /// One model instance is reused for every record, and its "Lines" list is created once
        /// here. onClearRec empties that same list instead of replacing it, so the grid stays bound
        /// to it.
        /// </summary>
        BridgeArthroRec formModel;

        public BridgeArthaForm(GlDatabase database)
        {
            this.database = database;

            Caption = "Αρθρα Γεφύρωσης";

            requireF10forReads = true;
            validateReadsCancelation = true;

            // Draws only static labels and lines, so it can run before formModel exists.
            onDrawScreen();

            formModel = (BridgeArthroRec)database.BridgeArthra.Create();
            // "Lines" must be set before onClearRec, which reads and clears this list.
            formModel["Lines"] = new BindableList<BridgeArthroRec>();
            onClearRec();
        }

        public override IModel IModel
        {
            get { return formModel; }
        }

        /// <summary>
        /// F5 is taken only while inserting or editing. Returning true stops the base form from
        /// also handling the key, and every other key or state goes to the base.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((state == ModelFormState.Inserting || state == ModelFormState.Editing)
                && keyData == Keys.F5)
            {
                popupTest();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Runs the article against a real source record without saving anything. Each failed
        /// precondition shows a message and returns before any database work.
        /// </summary>
        private void popupTest()
        {
            // Domain 1..6 matches the options in getDomainOptions and selects the source table
            // below.
            if (formModel.Domain < 1 || formModel.Domain > 6)
            {
                Quest.Inform("Πρέπει να ορίσετε τύπο άρθρου", this, null);
                return;
            }

            if (((BindableList<BridgeArthroRec>)formModel["Lines"]).Count == 0)
            {
                Quest.Inform("Πρέπει πρώτα να ορίσετε τις γραμμές του άρθρου", this, null);
                return;
            }

            // Each domain maps to one source table, for example Domain 3 gives "arcasr". The range
            // check above means tableName is never left empty here.
            string tableName = string.Empty;
            if (formModel.Domain == 1) tableName = "armast";
            else if (formModel.Domain == 2) tableName = "apmast";
            else if (formModel.Domain == 3) tableName = "arcasr";
            else if (formModel.Domain == 4) tableName = "apcass";
            else if (formModel.Domain == 5) tableName = "axmast";
            else if (formModel.Domain == 6) tableName = "ecmast";

            GlPeriodCollection periods = GlLogic.LoadPeriods(database);
            // At least 12 periods are required, and the search window runs from the first period's
            // start to the last period's end, for example a full year of 12 monthly periods.
            if (periods.Count < 12)
            {
                Quest.Inform("Πρέπει να ορίσετε τις λογιστικές περιόδους", this, null);
                return;
            }

            DateTime start = periods[0].Start;
            DateTime end = periods[periods.Count - 1].End;

            // A separate connection, opened only for the selection and closed right after
            // SelectEntry returns.
            BridgeManager manager = new BridgeManager(database.Environment, database.Company.Id, database.Year);
            try
            {
                manager.Database.OpenDatabase(false);
            }
            catch (Exception e)
            {
                Quest.Inform("Σφάλμα:\r\n" + e.Message, this, null);
                return;
            }

            BridgeRec selected = manager.SelectEntry(tableName, start, end, "?", this);
            manager.Database.CloseDatabase();
            // A null result means the user picked nothing, so the test stops silently.
            if (selected == null) return;

            // Stamps the current header onto the in-memory lines so the converter sees unsaved
            // edits; nothing is written to the database.
            gatherArthraRecs();
            BindableList<EntryRec> entries = null;
            try
            {
                BindableList<BridgeArthroRec> bacs = (BindableList<BridgeArthroRec>)formModel["Lines"];
                BridgeConverter converter = new BridgeConverter(database, selected, bacs);
                entries = new BindableList<EntryRec>();
                entries.AddRange(converter.GenerateEntryRecs()); 
            }
            catch (Exception e)
            {
                Quest.Inform("Σφάλμα κατά την δημιουργία της εγγραφής:\r\n" + e.Message, this, null);
                return;
            }

            if (entries == null || entries.Count == 0)
            {
                Quest.Inform("Το άρθρο δεν παρήγαγε γραμμές εγγραφής λογιστικής", this, null);
                return;
            }

            EntriesForm form = new EntriesForm(database);
            // The entries form reads its header from the first generated entry and its grid from
            // "Lines".
            IModel presentationModel = new ModelBase();
            presentationModel["RCODE"] = entries[0].Code;
            presentationModel["RDESC"] = entries[0].Description;
            presentationModel["RCOUNT"] = entries[0].Count;
            presentationModel["RREM"] = string.Empty;
            presentationModel["RPARAST"] = entries[0].Parastatiko;
            presentationModel["Lines"] = new BindableList<EntryRec>();

            // Totals are summed over all generated lines; for example, one line with debit 100 and
            // one with credit 100 give 100 and 100.
            decimal credit = 0;
            decimal debit = 0;
            foreach(EntryRec entry in entries) {
                ((BindableList<EntryRec>)presentationModel["Lines"]).Add(entry);
                credit += entry.Credit;
                debit += entry.Debit;
            }

            presentationModel["TOTAL_CREDIT"] = credit;
            presentationModel["TOTAL_DEBIT"] = debit;

            form.PresentationMode2(presentationModel);
            form.ShowDialog(this);
        }

        /// <summary>
        /// Offers the same test as F5 through the form's popup menu.
        /// </summary>
        protected override void getPopupMenuItems(System.Windows.Forms.Menu.MenuItemCollection items)
        {
            items.Add(new System.Windows.Forms.MenuItem("Δοκιμή\tF5",
                delegate(object o, EventArgs e)
                {
                    popupTest();
                }));
        }

        #region custom validators

        /// <summary>
        /// Accepts a code only while inserting and only if it is non-empty and not already stored.
        /// In any other state it returns false, since the field is editable only on insert.
        /// </summary>
        bool arCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (state == ModelFormState.Inserting)
            {
                if (text.Length == 0) return false;
                if (database.BridgeArthra.Count("ARCODE = " + database.Driver.FormatString(text)) > 0)
                {
                    Quest.Inform("Ο κωδικός αυτός υπάρχει ήδη", this, null);
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks the typed text up among entry types. On success it replaces the text with the
        /// stored code and fills the description shown beside it.
        /// </summary>
        bool glCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0) return false;

            GltablRec rec = (GltablRec)database.Gltabl.EntryTypes.UserLookup(text, string.Empty, this);
            if (rec == null) return false;

            text = rec.PaCode;
            formModel["ARDEFDESC"] = rec.PaDescr;
            return true;
        }

        /// <summary>
        /// Answering yes sets this flag to "N" and blanks the other three, so at most one of the
        /// four MYF flags is ever set. Any other answer blanks the field, and the handler always
        /// accepts.
        /// </summary>
        bool myfXondrPvlHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (!QuarofenStr.Yes(text))
            {
                text = "";
            }
            else
            {
                formModel.MyfXondrPvl = "N";
                formModel.MyfLianPvl = "";
                formModel.MyfXondrAgr = "";
                formModel.MyfOtherExp = "";
                text = "N";
            }
            return true;
        }

        /// <summary>
        /// Same exclusive rule as the handler above, here for MyfLianPvl.
        /// </summary>
        bool myfLianPvlHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (!QuarofenStr.Yes(text))
            {
                text = "";
            }
            else
            {
                formModel.MyfXondrPvl = "";
                formModel.MyfLianPvl = "N";
                formModel.MyfXondrAgr = "";
                formModel.MyfOtherExp = "";
                text = "N";
            }
            return true;
        }

        /// <summary>
        /// Same exclusive rule, here for MyfXondrAgr.
        /// </summary>
        bool myfXondrAgrHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (!QuarofenStr.Yes(text))
            {
                text = "";
            }
            else
            {
                formModel.MyfXondrPvl = "";
                formModel.MyfLianPvl = "";
                formModel.MyfXondrAgr = "N";
                formModel.MyfOtherExp = "";
                text = "N";
            }
            return true;
        }

        /// <summary>
        /// Same exclusive rule, here for MyfOtherExp.
        /// </summary>
        bool myfOtherExpHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (!QuarofenStr.Yes(text))
            {
                text = "";
            }
            else
            {
                formModel.MyfXondrPvl = "";
                formModel.MyfLianPvl = "";
                formModel.MyfXondrAgr = "";
                formModel.MyfOtherExp = "N";
                text = "N";
            }
            return true;
        }

        /// <summary>
        /// Normalises the reverse flag to "N" or "O", so it is never left empty.
        /// </summary>
        bool myfReverseHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            bool b = QuarofenStr.Yes(text);
            text = b ? "N" : "O";
            return true;
        }

        /// <summary>
        /// Text without a trailing "?" is accepted unchanged. With "?" the user picks either a real
        /// account (choice 0) or an account macro for the current domain. The "?" is then replaced
        /// by that choice and any text typed before it is kept.
        /// </summary>
        bool acntCodeValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.EndsWith("?"))
            {
                if (formModel.Domain < 1 || formModel.Domain > 6) {
                    Quest.Inform("Πρέπει να ορίσετε τύπο άρθρου πρώτα", this, null);
                    return false;
                }

                string[] macros = BridgeConverter.GetBridgeAccountMacroNames(formModel.Domain);
                // The list is shifted by one so entry 0 can be the account search, which means
                // copy[sel] is the macro name when sel >= 1.
                string[] copy = new string[macros.Length + 1];
                copy[0] = "Λογαριασμός...";
                Array.Copy(macros, 0, copy, 1, macros.Length);

                int sel = Quest.SelectOne(copy, "Επιλογή", 0, this);
                if (sel == -1) return false;

                // Drops only the trailing "?"; for example "38?" keeps "38".
                string prefix = QuarofenStr.SubStr(text, 0, text.Length - 1);
                string suffix = string.Empty;

                if (sel == 0)
                {
                    // Limits the account search to accounts whose glstat is N in either case,
                    // Latin or Greek.
                    string xtra = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν')";
                    PrimaryKey id = EvriRio.SearchStrategy.SearchingFor(database.Accounts, "GLACNT", "?", xtra, this);
                    if (id == null) return false;
                    suffix = EvriRio.Cv.ToString(id["GLACNT"]);
                }
                else
                {
                    // Macros are stored in brackets; for example, "38?" with a macro named ABC
                    // becomes "38[ABC]".
                    suffix = "[" + copy[sel] + "]";
                }

                text = prefix + suffix;
                return true;
            }

            return true;
        }

        /// <summary>
        /// For amount cells a trailing "?" replaces the whole text with the bracketed macro name,
        /// and nothing typed before it is kept. Other text is accepted unchanged.
        /// </summary>
        bool lineAmountValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.EndsWith("?"))
            {
                if (formModel.Domain < 1 || formModel.Domain > 6)
                {
                    Quest.Inform("Πρέπει να ορίσετε τύπο άρθρου πρώτα", this, null);
                    return false;
                }

                string[] macros = BridgeConverter.GetBridgeAmountMacroNames(formModel.Domain);
                int sel = Quest.SelectOne(macros, "Επιλογή", 0, this);
                if (sel == -1) return false;

                text = "[" + macros[sel] + "]";
                return true;
            }

            return true;
        }
     
        #endregion
 
        #region IO

        /// <summary>
        /// Resets the header fields to empty, empties the bound line list and zeroes both totals.
        /// </summary>
        protected override void onClearRec()
        {
            formModel.Clear();
            formModel["ARCODE"] = string.Empty;
            formModel["ARDESC"] = string.Empty;
            formModel["ARREM"] = string.Empty;
            formModel["ARREM-DESC"] = string.Empty;
            formModel["ARDEFCODE"] = string.Empty;
            formModel["ARDEFDESC"] = string.Empty;
            formModel["DOMAIN"] = string.Empty;
            ((BindableList<BridgeArthroRec>)formModel["Lines"]).Clear();
            formModel["TOTAL_DEBIT"] = 0;
            formModel["TOTAL_CREDIT"] = 0;
        }

        /// <summary>
        /// Fills the bound list with every stored line of the code and copies the header from the
        /// line carrying WinFlag. If several lines carry it, the last one wins.
        /// </summary>
        protected override void onLoadRec(PrimaryKey idValues)
        {
            BindableList<BridgeArthroRec> lines = (BindableList<BridgeArthroRec>)formModel["Lines"];
            database.BridgeArthra.LoadArthroRecs(Cv.ToString(idValues["ARCODE"]), lines);
            foreach (BridgeArthroRec line in lines)
            {
                if (line.WinFlag)
                {
                    formModel.CopyFrom(line);
                }
            }
        }

        /// <summary>
        /// Numbers lines from 1 in grid order and copies the code and description onto each; for
        /// example, three rows get LineNo 1, 2 and 3. WinFlag and the header-only fields are set on
        /// the first row alone, and the other rows keep whatever those fields already held.
        /// </summary>
        void gatherArthraRecs()
        {
            bool first = true;
            int ln = 1;
            foreach(BridgeArthroRec line in ((BindableList<BridgeArthroRec>)formModel["Lines"])) {
                line.Code = formModel.Code;
                line.LineNo = ln++;
                line.Description = formModel.Description;
                line.WinFlag = first;

                if (first)
                {
                    line.TxnCode = formModel.TxnCode;
                    line.TxnDesc = formModel.TxnDesc;
                    line.Domain = formModel.Domain;
                    line.MyfXondrPvl = formModel.MyfXondrPvl;
                    line.MyfLianPvl = formModel.MyfLianPvl;
                    line.MyfXondrAgr = formModel.MyfXondrAgr;
                    line.MyfOtherExp = formModel.MyfOtherExp;
                    line.MyfIsReverse = formModel.MyfIsReverse;
                }

                first = false;
            }
        }

        /// <summary>
        /// Removes every stored line with the current code, whatever its line number.
        /// </summary>
        void deleteOriginalRecs()
        {
            database.BridgeArthra.DeleteArthroRecs(formModel.Code);
        }

        /// <summary>
        /// All lines are inserted in one transaction. A failure rolls back and rethrows, so the
        /// base form sees the error and no partial article stays stored.
        /// </summary>
        protected override void onInsertRec()
        {
            database.Driver.BeginTransaction();
            try
            {
                gatherArthraRecs();
                foreach (BridgeArthroRec line in ((BindableList<BridgeArthroRec>)formModel["Lines"]))
                {
                    line.Insert();
                }

                database.Driver.CommitTransaction();
            }
            catch (Exception e)
            {
                database.Driver.RollbackTransaction();
                throw e;
            }
        }

        /// <summary>
        /// Update deletes all stored lines and reinserts the grid, so removed rows disappear and
        /// line numbers restart at 1. The transaction keeps the delete and reinsert together.
        /// </summary>
        protected override void onUpdateRec()
        {
            database.Driver.BeginTransaction();
            try
            {
                deleteOriginalRecs();
                gatherArthraRecs();
                foreach (BridgeArthroRec line in ((BindableList<BridgeArthroRec>)formModel["Lines"]))
                {
                    line.Insert();
                }

                database.Driver.CommitTransaction();
            }
            catch (Exception e)
            {
                database.Driver.RollbackTransaction();
                throw e;
            }
        }

        /// <summary>
        /// Deletes all lines of the current code inside a transaction, rolling back and rethrowing
        /// on failure.
        /// </summary>
        protected override void onDeleteRec()
        {
            database.Driver.BeginTransaction();
            try
            {
                deleteOriginalRecs();
                database.Driver.CommitTransaction();
            }
            catch (Exception e)
            {
                database.Driver.RollbackTransaction();
                throw e;
            }
        }

        #endregion

        #region Form layout

        protected override void onDrawScreen()
        {
            // The layout uses a grid of 20 rows by 100 columns, with positions given as row then
            // column.
            base.SetSize(20, 100);
            base.Say(1, 1, "Κωδ. άρθρου");
            base.Say(2, 1, "Περιγραφή");
            base.Line(3, 1, 100);
            base.Say(4, 1, "Κωδ. εγγραφής");
            base.Say(5, 1, "Τύπος");
            base.Line(6, 1, 100);
            base.Line(19, 1, 100);
            base.Say(20, 1, "Εγγραφή συγκ/κών");
            base.Say(20, 22, "Χονδ. Πώληση");
            base.Say(20, 37, "Λιαν. Πώληση");
            base.Say(20, 52, "Αγορά");
            base.Say(20, 67, "Λοιπές δαπάνες");
            base.Say(20, 84, "Αντίθετη");
        }

        protected override void onDoRecordGets(ModelFormState state)
        {
            // The code can be typed only when inserting, because an existing article's code keys
            // all its stored lines.
            base.Get(1, 15, 6, "ARCODE", arCodeHandler).AllowEdit = state == ModelFormState.Inserting;
            base.PopupMenuButton(1, 25, 12, "Επιλογές");
            base.Get(2, 15, 35, "ARDESC", -1, HorizontalAlignment.Left, null);
            base.Get(4, 15, 4, "ARDEFCODE", glCodeHandler);
            base.Show(4, 21, 35, "ARDEFDESC", -1, HorizontalAlignment.Left);
            base.Select(5, 15, "DOMAIN", getDomainOptions(), null);
            // The line grid is editable only while inserting or editing.
            base.Grid(7, 1, 12, 100, "Lines", getGridColumns(), database.BridgeArthra).ReadWrite 
                = (state == ModelFormState.Inserting || state == ModelFormState.Editing);
            base.Get(20, 20, 1, "MYF_XONDR_PVL", myfXondrPvlHandler);
            base.Get(20, 35, 1, "MYF_LIAN_PVL", myfLianPvlHandler);
            base.Get(20, 50, 1, "MYF_XONDR_AGR", myfXondrAgrHandler);
            base.Get(20, 65, 1, "MYF_OTHER_EXP", myfOtherExpHandler);
            base.Get(20, 82, 1, "MYF_IS_REVERSE", myfReverseHandler);
        }

        /// <summary>
        /// View mode shows the same fields, with the domain selector disabled and the grid
        /// read-only.
        /// </summary>
        protected override void onDoRecordShows()
        {
            base.Show(1, 15, 6, "ARCODE", -1, HorizontalAlignment.Left);
            base.Show(2, 15, 35, "ARDESC", -1, HorizontalAlignment.Left);
            base.PopupMenuButton(1, 25, 12, "Επιλογές");
            base.Show(4, 15, 2, "ARDEFCODE", -1, HorizontalAlignment.Left);
            base.Show(4, 19, 35, "ARDEFDESC", -1, HorizontalAlignment.Left);
            base.Select(5, 12, "DOMAIN", getDomainOptions(), null).Enabled = false;
            base.Grid(7, 1, 12, 100, "Lines", getGridColumns(), database.BridgeArthra).ReadOnly = true;
            base.Show(20, 20, 1, "MYF_XONDR_PVL", -1, HorizontalAlignment.Left);
            base.Show(20, 35, 1, "MYF_LIAN_PVL", -1, HorizontalAlignment.Left);
            base.Show(20, 50, 1, "MYF_XONDR_AGR", -1, HorizontalAlignment.Left);
            base.Show(20, 65, 1, "MYF_OTHER_EXP", -1, HorizontalAlignment.Left);
            base.Show(20, 82, 1, "MYF_IS_REVERSE", -1, HorizontalAlignment.Left);
        }

        QuarofenGridColumnCollection getGridColumns()
        {
            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            // Both amount columns share lineAmountValid, so each accepts a typed value or a picked
            // amount macro.
            columns.Add(new QuarofenGridColumn("LINE_ACNT", "Λογαριασμός", 50, acntCodeValid));
            columns.Add(new QuarofenGridColumn("LINE_CREDIT", "Χρέωση", 12, lineAmountValid));
            columns.Add(new QuarofenGridColumn("LINE_DEBIT", "Πίστωση", 12, lineAmountValid));
            return columns;
        }

        QuarofenDropDownListOptions getDomainOptions()
        {
            QuarofenDropDownListOptions menu = new QuarofenDropDownListOptions();
            // Keys "1".."6" match the Domain range checked in popupTest and in the validators.
            menu.Add("1", "1 - Πωλήσεις");
            menu.Add("2", "2 - Αγορές");
            menu.Add("3", "3 - Εισπράξεις");
            menu.Add("4", "4 - Πληρωμές");
            menu.Add("5", "5 - Κιν. Αξιογράφων");
            menu.Add("6", "6 - Οικον. Κινήσεις");
            return menu;
        }
        
        #endregion
    }
}
