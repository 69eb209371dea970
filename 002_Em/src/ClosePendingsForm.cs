/*
 * Lets the user close or reopen sales or purchase documents by walking through the states held in
 * state. gotoState asks for the domain, which sets isSales, then for the sort choice, then shows
 * filter questions whose answers land in formModel. Each prompt chains straight into the next, and
 * a cancelled prompt closes the form. onCommit moves from the question screen to a grid of
 * matching armast or apmast rows, and a second commit writes the changed EKREMEI flags in one
 * transaction and closes. isSales and sort_selection must be set before prepareQuestions,
 * getQuestionsFilter and loadRecords run, since all three branch on them.
 */
using EvriRio;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Em
{
    internal class ClosePendingsForm : QuarofenForm
    {
        /// <summary>
        /// The steps in the order gotoState walks them; only GettingBounds and BrowsingRecords wait
        /// for user input, and onCommit acts only in those two.
        /// </summary>
        enum FormState
        {
            AskingDomain,
            AskingSort,
            GettingBounds,
            BrowsingRecords
        }

        EmDatabase database;
        FormState state;
        bool isSales;
        /// <summary>
        /// Index of the chosen sort, -1 until chosen. loadRecords uses it to pick from bys, and
        /// prepareQuestions and getQuestionsFilter use it to pick which bounds apply, so all three
        /// must keep the same order 0 to 3.
        /// </summary>
        int sort_selection = -1;
        /// <summary>
        /// Shared model: question answers are written here under keys such as FROM-INVCODE, and
        /// loadRecords stores the grid rows here under "rows", which commitChanges later reads.
        /// </summary>
        IModel formModel = new ModelBase();

        public ClosePendingsForm(EmDatabase database) 
        {
            this.database = database;
        }

        protected override void OnShown(EventArgs e)
        {
            Text = "Κλείσιμο εκκρεμών";
            // Starts the chain; AskingDomain and AskingSort recurse straight into the next state,
            // so this call returns once GettingBounds has bound the questions or a prompt was
            // cancelled.
            gotoState(FormState.AskingDomain);
        }

        void gotoState(FormState state)
        {
            this.state = state;

            if (state == FormState.AskingDomain)
            {
                int answer =  Quest.SelectOne(new string[] { "Πωλήσεων", "Αγορών" },
                    "Παραστατικά", 0, this);
                // -1 means the selection was cancelled; returning after Close keeps the chain from
                // going on to the next state.
                if (answer == -1)
                {
                    Close();
                    return;
                }

                // The first option is index 0, so choosing it means sales.
                isSales = answer == 0;
                gotoState(FormState.AskingSort);
            }

            else if (state == FormState.AskingSort)
            {
                string who = isSales ? "πελάτη" : "προμηθευτή";
                // This order must match bys in loadRecords and the sort_selection branches in
                // prepareQuestions; for example, choice 2 sorts by CUSTNO or VENDNO.
                string[] options = new string[]
                {
                    "Αύξοντα αριθμό",
                    "Ημερομηνία",
                    "Κωδικό " + who,
                    "Επωνυμία"
                };
                    

                sort_selection = Quest.SelectOne(options, "Επιλογή με", 0, this);
                if (sort_selection == -1)
                {
                    Close();
                    return;
                }

                gotoState(FormState.GettingBounds);
            }

            else if (state == FormState.GettingBounds)
            {
                // Answers are copied into formModel and the form then waits; onCommit continues to
                // BrowsingRecords.
                ReportQuestionCollection questions = prepareQuestions();
                questions.DoSaysAndGets(this, 1);
                questions.PrepareVariables(formModel);

                Bind(formModel);
            }

            else if (state == FormState.BrowsingRecords)
            {
                // Rows are loaded before the grid is built, so the grid binds to the new "rows"
                // list in formModel.
                loadRecords();

                string cust_vend = isSales ? "CUSTNO" : "VENDNO";

                QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
                columns.Add(new QuarofenGridColumn("INVCODE", "Κωδ", 4, -1, HorizontalAlignment.Left, null));
                columns.Add(new QuarofenGridColumn("SEIRA", "Σειρά", 4, -1, HorizontalAlignment.Right, null));
                columns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right, null));
                columns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
                columns.Add(new QuarofenGridColumn(cust_vend, "Κωδικός", 10, -1, HorizontalAlignment.Left, null));
                columns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 30, -1, HorizontalAlignment.Left, null));
                // IS-CLOSED is held only on the loaded records; loadRecords fills it and
                // isClosedValid keeps it to "N" or empty.
                columns.Add(new QuarofenGridColumn("IS-CLOSED", "Κλειστό", 10, new QuarofenTextBoxValidateHandler(isClosedValid)));
                
                // Clears the question screen before the grid is drawn in its place.
                ClearAll();
                QuarofenGrid grid = this.Grid(1, 1, 23, 100, "rows", columns, ModelBase.DefaultFactory);
                // Rows can be edited but not added, deleted or moved, so "rows" keeps the loaded
                // records for commitChanges.
                grid.AllowAppend = false;
                grid.AllowDelete = false;
                grid.AllowEdit = true;
                grid.AllowMoveRow = false;

                grid.BeforeEdit += grid_BeforeEdit;
                grid.AfterEdit += grid_AfterEdit;

                this.Say(25, 1, "Esc: Ακύρωση,  F10: Καταχώρηση");
                this.Bind(formModel);
            }
        }

        bool grid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, 
            char specificLetter, Form ownerForm)
        {
            // Editing is allowed only at column number 6. IS-CLOSED is the seventh column added
            // above, so adding or reordering columns changes which column passes here.
            return sender.CurrentColNo == 6;
        }

        bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            // Moves to the next row after each edit, so the user can go down the list setting
            // flags one after another.
            sender.GoDown(1);
            return true;
        }

        bool isClosedValid(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Any entry is reduced to "N" or empty, so the cell only holds the two values
            // commitChanges reads back; returning true accepts every input.
            bool isYes = QuarofenStr.Yes(text);
            text = isYes ? "N" : "";
            
            return true;
        }

        protected override void onCommit()
        {
            // First commit: leaves the question screen for the grid, whose filter comes from the
            // answers now in formModel.
            if (state == FormState.GettingBounds)
            {
                ClearGets();
                gotoState(FormState.BrowsingRecords);
            }

            else if (state == FormState.BrowsingRecords)
            {
                // Second commit: saves and closes. The form closes even when the save failed,
                // because commitChanges reports its own errors and does not rethrow.
                ClearGets();
                commitChanges();
                Close();
            }
        }

        void commitChanges()
        {
            // The transaction is opened on the driver of the table being edited and every changed
            // row is written inside it, so one failure rolls back all flags.
            Table table = database.GetTable(isSales ? "armast" : "apmast");
            table.Database.Driver.BeginTransaction();
            try
            {
                foreach (Record rec in formModel.RelatedModelList("rows"))
                {
                    int is_original = Cv.ToInteger(rec["EKREMEI"]);
                    // The grid holds "N" or empty; QuarofenStr.Yes turns it back into the 1/0 that
                    // EKREMEI stores.
                    int form_says = QuarofenStr.Yes(Cv.ToString(rec["IS-CLOSED"])) ? 1 : 0;

                    // Only rows whose flag changed are written, and only their EKREMEI field; for
                    // example, a row loaded with EKREMEI 0 and then set to "N" gets 1.
                    if (is_original != form_says)
                    {
                        rec["EKREMEI"] = form_says;
                        rec.Update("EKREMEI");
                    }
                }

                table.Database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rolls back and tells the user; the exception is not rethrown, so no row is
                // saved.
                table.Database.Driver.RollbackTransaction();
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την ενημέρωση:\r\n" 
                    + ex.Message + "\r\nΗ ενημέρωση ακυρώθηκε", this, null);
            }



        }

        void loadRecords()
        {
            string cust_vend = isSales ? "CUSTNO" : "VENDNO";

            // One ORDER BY per sort choice, indexed by sort_selection; the later fields break ties
            // within the first.
            string[] bys = new string[]
            {
                "INVCODE, SEIRA, INVNO",
                "INVDTE, INVCODE, SEIRA, INVNO",
                cust_vend + ", INVDTE",
                "COMPANY, INVDTE"
            };

            string filter = getQuestionsFilter();
            ModelList list = database.GetTable(isSales ? "armast" : "apmast")
                .LoadMany(filter, bys[sort_selection]);

            ModelList result = new ModelList();
            foreach (Record rec in list)
            {
                // EKREMEI 0 shows as empty and any other value shows as "N".
                rec["IS-CLOSED"] = Cv.ToInteger(rec["EKREMEI"]) == 0 ? "" : "N";
                result.Add(rec);
            }

            // Assigning a new list replaces any earlier rows.
            formModel["rows"] = result;
        }

        ReportQuestionCollection prepareQuestions()
        {
            ReportQuestionCollection questions = new ReportQuestionCollection();

            // Limits the invoice-code lookups to the sales or purchase document types kept in
            // Artabl.
            SubTable type = isSales ? database.Artabl.SaleTypes : database.Artabl.PurchTypes;
            
            questions.AskLookup("Από κωδικό παρ/κού", "FROM-INVCODE",
                4, database.Artabl, "PA_CODE", type.GetSqlFilter(), "PA_DESCR");
            questions.AskLookup("Εως κωδικό παρ/κού", "TO-INVCODE",
                4, database.Artabl, "PA_CODE", type.GetSqlFilter(), "PA_DESCR");
            questions.Gap();

            // Each branch asks for the bounds that match the chosen sort; these keys must match
            // the ones getQuestionsFilter reads.
            if (sort_selection == 0)
            {
                questions.AskInt("Σειρά", "SEIRA", 2, 0);
                questions.Gap();
                questions.AskInt("Από αριθμό", "FROM-INVNO", 8, 0);
                questions.AskInt("Εως αριθμό", "TO-INVNO", 8, 0);
            }

            else if (sort_selection == 1)    // ORDER BY INVDTE
            {
            }

            else if (sort_selection == 2)    // ORDER BY CUST/VEND
            {
                string who = isSales ? "πελάτη" : "προμηθευτή";
                string cust_vend = isSales ? "arcust" : "apvend";
                string code_field = isSales ? "CUSTNO" : "VENDNO";

                Table table = database.GetTable(cust_vend);
                questions.AskLookup("Από κωδικό " + who, "FROM-" + code_field,
                    10, table, code_field, "", "COMPANY");
                questions.AskLookup("Εως κωδικό " + who, "TO-" + code_field,
                    10, table, code_field, "", "COMPANY");
                questions.Gap();
            }

            else if (sort_selection == 3)    // ORDER BY COMPANY
            {
                string who = isSales ? "πελάτη" : "προμηθευτή";
                string cust_vend = isSales ? "arcust" : "apvend";

                Table table = database.GetTable(cust_vend);
                questions.AskLookup("Από επωνυμία " + who, "FROM-COMPANY",
                    30, table, "COMPANY", "");
                questions.AskLookup("Εως επωνυμία " + who, "TO-COMPANY",
                    30, table, "COMPANY", "");
                questions.Gap();
            }

            // Every sort except by number gets a date range, which defaults to the start of the
            // year through today.
            if (sort_selection != 0)
            {
                questions.AskDate("Από ημ/νία", "FROM-INVDTE", database.Year.GetStartOfYear());
                questions.AskDate("Εως ημ/νία", "TO-INVDTE", database.Year.GetToday());
                questions.Gap();
            }

            // Defaults to true, which adds EKREMEI = 0 to the filter.
            questions.AskBool("Μόνο τα εκκρεμή παραστατικά;", "PENDINGS-ONLY", true);

            return questions;
        }

        string getQuestionsFilter()
        {
            // Each answered bound adds one condition, and SqlSyntax.And joins them. An empty
            // string, zero or DateTime.MinValue means no bound. For example, sort 0 with SEIRA 2,
            // FROM-INVNO 100 and TO-INVNO 0 gives SEIRA = 2 and INVNO >= 100.
            List<string> ands = new List<string>();

            string from_invcode = Cv.ToString(formModel["FROM-INVCODE"]);
            string to_invcode = Cv.ToString(formModel["TO-INVCODE"]);
            // String bounds go through Driver.FormatString instead of being joined into the SQL as
            // typed.
            if (from_invcode.Length > 0)
                ands.Add("INVCODE >= " + database.Driver.FormatString(from_invcode));
            if (to_invcode.Length > 0)
                ands.Add("INVCODE <= " + database.Driver.FormatString(to_invcode));

            if (sort_selection == 0)
            {
                int seira = Cv.ToInteger(formModel["SEIRA"]);

                int from_invno = Cv.ToInteger(formModel["FROM-INVNO"]);
                int to_invno = Cv.ToInteger(formModel["TO-INVNO"]);

                // SEIRA 0 adds no series condition.
                if (seira != 0)
                    ands.Add("SEIRA = " + seira.ToString());

                if (from_invno > 0)
                    ands.Add("INVNO >= " + from_invno.ToString());
                if (to_invno > 0)
                    ands.Add("INVNO <= " + to_invno.ToString());
            }

            else if (sort_selection == 1)    // ORDER BY INVDTE
            {
            }

            else if (sort_selection == 2)
            {
                string cust_vend = isSales ? "CUSTNO" : "VENDNO";

                string from_cust_vend = Cv.ToString(formModel["FROM-" + cust_vend]);
                string to_cust_vend = Cv.ToString(formModel["TO-" + cust_vend]);

                if (from_cust_vend.Length > 0)
                    ands.Add(cust_vend + " >= " + database.Driver.FormatString(from_cust_vend));
                if (to_cust_vend.Length > 0)
                    ands.Add(cust_vend + " <= " + database.Driver.FormatString(to_cust_vend));
            }

            else if (sort_selection == 3)
            {
                string from_company = Cv.ToString(formModel["FROM-COMPANY"]);
                string to_company = Cv.ToString(formModel["TO-COMPANY"]);

                if (from_company.Length > 0)
                    ands.Add("COMPANY >= " + database.Driver.FormatString(from_company));
                if (to_company.Length > 0)
                    ands.Add("COMPANY <= " + database.Driver.FormatString(to_company));
            }

            // date bounds apply to sort_selection != 0

            if (sort_selection != 0)
            {
                DateTime from_date = Cv.ToDateTime(formModel["FROM-INVDTE"]);
                DateTime to_date = Cv.ToDateTime(formModel["TO-INVDTE"]);

                if (from_date != DateTime.MinValue)
                    ands.Add("INVDTE >= " + database.Driver.FormatDate(from_date));
                if (to_date != DateTime.MinValue)
                    ands.Add("INVDTE <= " + database.Driver.FormatDate(to_date));
            }

            bool pendings_only = QuarofenStr.Yes(formModel["PENDINGS-ONLY"]);
            if (pendings_only)
                ands.Add("EKREMEI = 0");

            return SqlSyntax.And(ands);
        }
    }
}
