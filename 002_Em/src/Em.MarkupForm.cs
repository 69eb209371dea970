/*
 * A form that updates item prices in bulk, driven by a small state sequence. When the form is
 * shown, the user picks a sort column or cancels, which closes the form. The form then asks for a
 * from/to range on that column and, for each of eight price fields, a source price, an operation,
 * an amount and a number of decimals. Committing with confirmation runs a background pass that
 * loads the items in range, recalculates each price from those answers and writes the price
 * columns back. The form closes after that.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using EvriRio;

namespace Em
{
    class MarkupForm : QuarofenForm
    {
        /// <summary>
        /// Source of the Items, Vendors and Artabl tables and of the Driver used to quote literals
        /// in filters.
        /// </summary>
        private EmDatabase database;

        /// <summary>
        /// Current step of the sequence; onCommit acts only while this is InitialQuestions. The
        /// SortQuestion branch of gotoState never assigns it, so it keeps its default until the
        /// questions are bound.
        /// </summary>
        private MarkupFormState state;
        
        private ItemTable itemTable;
        
        /// <summary>
        /// Index into the sort choices, 0 to 4. It selects which range questions are built and
        /// which column loadRecords filters on. It is -1 only when the choice was cancelled, and
        /// the form closes in that case.
        /// </summary>
        private int selected_sort;
        
        private enum MarkupFormState
        {
            SortQuestion = 0,
            InitialQuestions = 1,
            AllItemsBackground = 2,
            AskingEachItem = 3,
        }
        
        /// <summary>
        /// Answer store keyed by names such as FROM-ITEM or PRICE-1-OPERATION. It is filled by
        /// initialQuestionsGets and read by loadRecords and calculateNewValues, so the keys in all
        /// three must stay identical.
        /// </summary>
        private IModel questionsAnswers;

        /// <summary>
        /// Items loaded for the current pass; backgroundWorker replaces it each time it runs.
        /// </summary>
        private ModelList itemRecords;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="database">Database.</param>
        public MarkupForm(EmDatabase database)
        {
            this.database = database;
            
            SetSize(15, 100);
            this.Text = "Markup";            
        }
        
        protected override void OnShown(System.EventArgs e)
        {
            // The whole flow starts here rather than in the constructor, so the selection dialog
            // can use the shown form as its owner.
            gotoState(MarkupFormState.SortQuestion);
        }

        private bool askQuestions()
        {
            Bind(questionsAnswers);
            return true;
        }

        protected override void onCommit()
        {
            // Ignores a commit outside the questions step or when the confirmation is declined, so
            // the form stays open for further editing.
            if (state == MarkupFormState.InitialQuestions && Quest.Confirm("Να εκτελεστεί η ενημέρωση;", this))
            {
                gotoState(MarkupFormState.AllItemsBackground);
            }
        }
        
        private void gotoState(MarkupFormState state)
        {
            // Each state branch runs its own setup and may chain into the next state, as the sort
            // branch does by calling gotoState recursively.
            if (state == MarkupFormState.SortQuestion)
            {
                string[] values = new string[] { "Κωδικό", "Περιγραφή", "Κωδ. προμηθευτή", "Ράφι", "Ομάδα είδους" };
                
                this.selected_sort = Quest.SelectOne(values, "Ταξινόμηση με", 0, this);
                
                // A result of -1 means the selection was cancelled; returning right after Close
                // keeps the questions from being built on a closing form.
                if (selected_sort == -1)
                {
                    this.Close();
                    return;
                }
                
                gotoState(MarkupFormState.InitialQuestions);
            }
            
            else if (state == MarkupFormState.InitialQuestions)
            {
                initialQuestionsGets();
                // The state is set only after the questions exist, so a commit cannot reach the
                // update step with an empty answer store.
                this.state = state;
                Bind(questionsAnswers);
            }
            
            else if (state == MarkupFormState.AllItemsBackground)
            {
                this.state = state;
                // The progress dialog runs backgroundWorker with this form as owner, and the form
                // is closed once that call returns.
                Quest.Progress("Ενημέρωση τιμών...", new DoWorkEventHandler(backgroundWorker), null, this);
                Close();
            }
        }
       
        private void initialQuestionsGets()
        {
            // Assigned here but not read by the code in this class.
            itemTable = database.Items;
            
            ReportQuestionCollection r = new ReportQuestionCollection();

            // Each sort option adds a From and a To lookup, with its own key pair, length and
            // source table. The key suffix (ITEM, DESCRIP, SUPPLIER, SHELF, CLASS) must match the
            // answers array in loadRecords at the same index.
            if (selected_sort == 0)
            {
                r.AskLookup("Από κωδικό", "FROM-ITEM", 18, this.database.Items, "ITEM", string.Empty, "DESCRIP");
                r.AskLookup("Εως κωδικό", "TO-ITEM", 18, this.database.Items, "ITEM", string.Empty, "DESCRIP");
            }
            
            else if (selected_sort == 1)
            {
                r.AskLookup("Από περιγραφή", "FROM-DESCRIP", 35, this.database.Items, "DESCRIP", string.Empty);
                r.AskLookup("Εως περιγραφή", "TO-DESCRIP", 35, this.database.Items, "DESCRIP", string.Empty);
            }
            
            else if (selected_sort == 2)
            {
                r.AskLookup("Από κωδικό προμηθευτή", "FROM-SUPPLIER", 10, this.database.Vendors, "VENDNO", string.Empty, "COMPANY");
                r.AskLookup("Εως κωδικό προμηθευτή", "TO-SUPPLIER", 10, this.database.Vendors, "VENDNO", string.Empty, "COMPANY");
            }
            
            else if (selected_sort == 3)
            {
                r.AskLookup("Από ράφι", "FROM-SHELF", 12, this.database.Items, "SHELF", string.Empty);
                r.AskLookup("Εως ράφι", "TO-SHELF", 12, this.database.Items, "SHELF", string.Empty);
            }
            
            else if (selected_sort == 4)
            {
                // The class lookups read Artabl, filtered to rows whose pin_code equals the quoted
                // literal, so only those codes are offered.
                r.AskLookup("Από ομάδα είδους", "FROM-CLASS", 4, this.database.Artabl, "PA_CODE", "pin_code=" + database.Driver.FormatString("CLA"), "PA_DESCR");
                r.AskLookup("Εως ομάδα είδους", "TO-CLASS", 4, this.database.Artabl, "PA_CODE", "pin_code=" + database.Driver.FormatString("CLA"), "PA_DESCR");
            }

            questionsAnswers = new ModelBase();
            
            // Variables are prepared before the prompts are drawn, so every range key exists in
            // questionsAnswers before it is bound.
            r.PrepareVariables(questionsAnswers);
            
            r.DoSaysAndGets(this, 1);
            
            // The range prompts are drawn starting at row 1, and the price grid begins at row 4.
            // Its header is on row 5, and the eight price rows are on rows 6 to 13.
            int line = 4;
            
            Line(line, 1, 100);
            
            Say(line + 1, 10, "Αρχικη τιμή");
            Say(line + 1, 27, "Αύξηση ή μείωση");
            Say(line + 1, 59, "Ποσοστό ή ποσό");
            Say(line + 1, 76, "Δεκαδικά");
            
            Say(line + 2, 1, "Κόστος");
            Say(line + 3, 1, "Τιμή 1");
            Say(line + 4, 1, "Τιμή 2");
            Say(line + 5, 1, "Τιμή 3");
            Say(line + 6, 1, "Τιμή 4");
            Say(line + 7, 1, "Τιμή 5");
            Say(line + 8, 1, "Λιανική");
            Say(line + 9, 1, "Internet");
        
            Say(line + 2, 8, "=");
            Say(line + 3, 8, "=");
            Say(line + 4, 8, "=");
            Say(line + 5, 8, "=");
            Say(line + 6, 8, "=");
            Say(line + 7, 8, "=");
            Say(line + 8, 8, "=");
            Say(line + 9, 8, "=");
            
            // The position of each entry is the code stored in the INITIAL answers, and
            // calculateNewValues reads it back. Positions 0 to 7 name existing prices and position
            // 8 means zero, so reordering this list changes which price is used.
            QuarofenDropDownListOptions functionList = new QuarofenDropDownListOptions(
                new string[] { "Κόστος", "Τιμή 1", "Τιμή 2", "Τιμή 3", "Τιμή 4", "Τιμή 5", "Λιανική", "Internet", "Μηδέν" }
            );
            
            // Positions 0 to 4 are the OPERATION codes handled in calculateNewValues: unchanged,
            // add percent, subtract percent, add amount, subtract amount.
            QuarofenDropDownListOptions operationList = new QuarofenDropDownListOptions(
                new string[] { "Αμετάβλητη", "Προσαυξημένη κατά ποσοστό %", "Μειωμένη κατά ποσοστό %", "Προσαυξημένη κατά ποσό", "Μειωμένη κατά ποσό" }
            );
            
            Select(line + 2, 10, "PRICE-K-INITIAL", functionList);
            Select(line + 2, 27, "PRICE-K-OPERATION", operationList);
            Get(line + 2, 59, 14, "PRICE-K-NUMBER");
            Get(line + 2, 82, 2, "PRICE-K-DECIMALS");

            Select(line + 3, 10, "PRICE-1-INITIAL", functionList);
            Select(line + 3, 27, "PRICE-1-OPERATION", operationList);
            Get(line + 3, 59, 14, "PRICE-1-NUMBER");
            Get(line + 3, 82, 2, "PRICE-1-DECIMALS");

            Select(line + 4, 10, "PRICE-2-INITIAL", functionList);
            Select(line + 4, 27, "PRICE-2-OPERATION", operationList);
            Get(line + 4, 59, 14, "PRICE-2-NUMBER");
            Get(line + 4, 82, 2, "PRICE-2-DECIMALS");

            Select(line + 5, 10, "PRICE-3-INITIAL", functionList);
            Select(line + 5, 27, "PRICE-3-OPERATION", operationList);
            Get(line + 5, 59, 14, "PRICE-3-NUMBER");
            Get(line + 5, 82, 2, "PRICE-3-DECIMALS");

            Select(line + 6, 10, "PRICE-4-INITIAL", functionList);
            Select(line + 6, 27, "PRICE-4-OPERATION", operationList);
            Get(line + 6, 59, 14, "PRICE-4-NUMBER");
            Get(line + 6, 82, 2, "PRICE-4-DECIMALS");

            Select(line + 7, 10, "PRICE-5-INITIAL", functionList);
            Select(line + 7, 27, "PRICE-5-OPERATION", operationList);
            Get(line + 7, 59, 14, "PRICE-5-NUMBER");
            Get(line + 7, 82, 2, "PRICE-5-DECIMALS");

            Select(line + 8, 10, "PRICE-RETAIL-INITIAL", functionList);
            Select(line + 8, 27, "PRICE-RETAIL-OPERATION", operationList);
            Get(line + 8, 59, 14, "PRICE-RETAIL-NUMBER");
            Get(line + 8, 82, 2, "PRICE-RETAIL-DECIMALS");

            Select(line + 9, 10, "PRICE-INTERNET-INITIAL", functionList);
            Select(line + 9, 27, "PRICE-INTERNET-OPERATION", operationList);
            Get(line + 9, 59, 14, "PRICE-INTERNET-NUMBER");
            Get(line + 9, 82, 2, "PRICE-INTERNET-DECIMALS");
            
            // Each row's default source is its own price and its default operation is unchanged.
            // An untouched row therefore only rewrites its current value, rounded to two decimals.
            questionsAnswers["PRICE-K-INITIAL"] = 0;
            questionsAnswers["PRICE-1-INITIAL"] = 1;
            questionsAnswers["PRICE-2-INITIAL"] = 2;
            questionsAnswers["PRICE-3-INITIAL"] = 3;
            questionsAnswers["PRICE-4-INITIAL"] = 4;
            questionsAnswers["PRICE-5-INITIAL"] = 5;
            questionsAnswers["PRICE-RETAIL-INITIAL"] = 6;
            questionsAnswers["PRICE-INTERNET-INITIAL"] = 7;
            
            questionsAnswers["PRICE-K-OPERATION"] = 0;
            questionsAnswers["PRICE-1-OPERATION"] = 0;
            questionsAnswers["PRICE-2-OPERATION"] = 0;
            questionsAnswers["PRICE-3-OPERATION"] = 0;
            questionsAnswers["PRICE-4-OPERATION"] = 0;
            questionsAnswers["PRICE-5-OPERATION"] = 0;
            questionsAnswers["PRICE-RETAIL-OPERATION"] = 0;
            questionsAnswers["PRICE-INTERNET-OPERATION"] = 0;
            
            questionsAnswers["PRICE-K-NUMBER"] = 0;
            questionsAnswers["PRICE-1-NUMBER"] = 0;
            questionsAnswers["PRICE-2-NUMBER"] = 0;
            questionsAnswers["PRICE-3-NUMBER"] = 0;
            questionsAnswers["PRICE-4-NUMBER"] = 0;
            questionsAnswers["PRICE-5-NUMBER"] = 0;
            questionsAnswers["PRICE-RETAIL-NUMBER"] = 0;
            questionsAnswers["PRICE-INTERNET-NUMBER"] = 0;
            
            questionsAnswers["PRICE-K-DECIMALS"] = 2;
            questionsAnswers["PRICE-1-DECIMALS"] = 2;
            questionsAnswers["PRICE-2-DECIMALS"] = 2;
            questionsAnswers["PRICE-3-DECIMALS"] = 2;
            questionsAnswers["PRICE-4-DECIMALS"] = 2;
            questionsAnswers["PRICE-5-DECIMALS"] = 2;
            questionsAnswers["PRICE-RETAIL-DECIMALS"] = 2;
            questionsAnswers["PRICE-INTERNET-DECIMALS"] = 2;
        }
        
        private void backgroundWorker(object sender, DoWorkEventArgs e)
        {
            // The sender is the worker that runs this handler; it supplies the cancellation flag
            // and the progress reporting.
            BackgroundWorker w = (BackgroundWorker)sender;

            itemRecords = loadRecords();

            int progress = 0;

            foreach (ItemRec itemRec in itemRecords)
            {
                // Cancelling stops before the next record. Records already processed keep their
                // new prices, because each one is written inside the loop.
                if (w.CancellationPending)
                {
                    return;
                }

                progress++;
                
                // Integer percentage of records handled so far. For example, the 3rd of 8 records
                // reports 3*100/8 = 37. An empty list never enters the loop, so Count is never
                // zero here.
                w.ReportProgress(progress * 100 / itemRecords.Count, itemRec.Item);

                calculateNewValues(itemRec);

                // Only the eight price columns are written back; other fields on the record are
                // not part of the update.
                itemRec.Update(new string[] { "COST", "PRICE", "PRICE2", "PRICE3", "PRICE4", "PRICE5", "RETAIL_PRICE", "INTERNET_PRICE" });
            }
        }
        
        private ModelList loadRecords()
        {
            // Both arrays are indexed by selected_sort. answers builds the FROM-/TO- keys and the
            // filtered column name, and columns supplies the second LoadMany argument for the
            // chosen sort.
            string[] columns = new string[] { "ITEM", "DESCRIP", "SUPPLIER", "SHELF", "CLASS" };
            string[] answers = new string[] { "ITEM", "DESCRIP", "SUPPLIER", "SHELF", "CLASS" };

            string from = Cv.ToString(questionsAnswers["FROM-" + answers[selected_sort]]);
            string to = Cv.ToString(questionsAnswers["TO-" + answers[selected_sort]]);

            string whereFrom = string.Empty;
            string whereTo = string.Empty;
            
            // An empty answer adds no bound, so leaving From blank filters only on the upper
            // limit, and the reverse for To.
            if (from.Length > 0)
            {
                // The bound is quoted through the database driver instead of being pasted in raw.
                // With the range FROM-ITEM "A100" to "A200", the filter becomes ITEM >= 'A100' and
                // ITEM <= 'A200' in the driver's quoting.
                whereFrom = answers[selected_sort] + " >= " + database.Driver.FormatString(from);
            }
            
            if (to.Length > 0)
            {
                whereTo = answers[selected_sort] + " <= " + database.Driver.FormatString(to);
            }
            
            string where = SqlSyntax.And(whereFrom, whereTo);

            return database.Items.LoadMany(where, columns[selected_sort]);
        }

        private void calculateNewValues(ItemRec itemRec)
        {
            // The two arrays are aligned by index, so prices[i] is the column written for the
            // answer row with suffix prices2[i].
            string[] prices = new string[] { "COST", "PRICE", "PRICE2", "PRICE3", "PRICE4", "PRICE5", "RETAIL_PRICE", "INTERNET_PRICE" };
            string[] prices2 = new string[] { "K", "1", "2", "3", "4", "5", "RETAIL", "INTERNET" };
            
            for ( int i = 0; i < prices2.Length; i++ )
            {
                // If the source code matches none of 0 to 8, this starting value is kept, and the
                // column is recalculated from its own current value.
                decimal value = Cv.ToDecimal(itemRec[prices[i]]);
                
                int initialPrice = Cv.ToInteger(questionsAnswers["PRICE-" + prices2[i] + "-INITIAL"]);
                int operation = Cv.ToInteger(questionsAnswers["PRICE-" + prices2[i] + "-OPERATION"]);
                decimal number = Cv.ToDecimal(questionsAnswers["PRICE-" + prices2[i] + "-NUMBER"]);
                int decimals = Cv.ToInteger(questionsAnswers["PRICE-" + prices2[i] + "-DECIMALS"]);

                if (initialPrice == 0)
                {
                    value = itemRec.Cost;
                }
                else if (initialPrice == 1)
                {
                    value = itemRec.Price;
                }
                else if (initialPrice == 2)
                {
                    value = itemRec.Price2;
                }
                else if (initialPrice == 3)
                {
                    value = itemRec.Price3;
                }
                else if (initialPrice == 4)
                {
                    value = itemRec.Price4;
                }
                else if (initialPrice == 5)
                {
                    value = itemRec.Price5;
                }
                else if (initialPrice == 6)
                {
                    value = itemRec.RetailPrice;
                }
                else if (initialPrice == 7)
                {
                    value = itemRec.InternetPrice;
                }                
                else if (initialPrice == 8)
                {
                    value = 0;
                }
                
                // Αυξηση με ποσοστό
                
                if (operation == 1)
                {
                    // Percentages are given in whole units. For example, a value of 10.00 with
                    // number 20 becomes 10 * 1.20 = 12.00, and operation 2 with the same inputs
                    // gives 10 * 0.80 = 8.00.
                    value *= 1 + (number / 100);
                }
                
                // Μειωση με ποσοστό
                
                else if (operation == 2)
                {
                    value *= 1 - (number / 100);
                }
                
                // Αυξηση με ποσό
                
                else if (operation == 3)
                {
                    value += number;
                }
                
                // Μειωση με ποσό
                
                else if (operation == 4)
                {
                    value -= number;
                }

                // Rounding is applied on every path, including the unchanged operation, using the
                // decimals entered for that row.
                value = QuarofenMath.Round(value, decimals);

                itemRec[prices[i]] = value;
            }
        }
    }
}
