/*
 * Shows the stored CashRegTotals rows for a month picked from a drop-down, one row per cash
 * register with its two amounts, SUB and TAX, and lets the user edit them. Picking a month reloads
 * the grid's "Lines" list from the table. The code and description columns are filled by lookups
 * against Artabl cash register entries. Committing deletes every stored row of that month and
 * inserts the grid rows in their place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
    internal class CashRegistersTotalsForm : QuarofenForm
    {
        // Data access.
        //
        EmDatabase database;

        EvriRio.IModel model;

        QuarofenGrid grid;

        QuarofenDropDownList select;

        //---------------------------------------------------------------------

        public CashRegistersTotalsForm(EmDatabase database)
        {
            this.database = database;
            init();
        }

        private void init()
        {
            this.Text = "Σύνολα ταμειακών";
            this.SetSize(15, 80);

            // Keys run "1" to "12" in order. reloadRecords and onCommit derive the month from the
            // selected index, not from the key, so this order must match the month numbers.
            QuarofenDropDownListOptions months = new QuarofenDropDownListOptions();
            months.Add("1", "Ιανουάριος");
            months.Add("2", "Φεβρουάριος");
            months.Add("3", "Μάρτιος");
            months.Add("4", "Απρίλιος");
            months.Add("5", "Μάιος");
            months.Add("6", "Ιούνιος");
            months.Add("7", "Ιούλιος");
            months.Add("8", "Αύγουστος");
            months.Add("9", "Σεπτέμβριος");
            months.Add("10", "Οκτώβριος");
            months.Add("11", "Νοέμβριος");
            months.Add("12", "Δεκέμβριος");

            this.Say(1, 1, "Περίοδος");
            select = this.Select(1, 15, "MONTH", months);
            select.SelectedIndexChanged += new EventHandler(select_SelectedIndexChanged);

            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("CASHREG_CODE", "Κδ.", 4, cashRegCodeValidator));
            columns.Add(new QuarofenGridColumn("CASHREG_DESCR", "Ταμειακή", 30, cashRegDescrValidator));
            columns.Add(new QuarofenGridColumn("SUB", "Καθ. Αξία", 15, 2, HorizontalAlignment.Right, null));
            columns.Add(new QuarofenGridColumn("TAX", "Αξία ΦΠΑ", 15, 2, HorizontalAlignment.Right, null));
            // The grid edits the model's "Lines" list and is given CashRegTotals where a row
            // factory goes, so rows added in the grid come from that table, as the
            // CashRegTotalsRec loop in onCommit expects.
            this.grid = this.Grid(3, 1, 13, 80, "Lines", columns, this.database.CashRegTotals);
            this.grid.AfterEdit += new QuarofenGridAfterEditHandler(grid_AfterEdit);

            this.model = new ModelBase();
            // MONTH starts as the current month number, 1 to 12, which matches the option keys.
            this.model["MONTH"] = DateTime.Now.Month;
            this.model["Lines"] = new ModelList();
            this.Bind(this.model);
        }

        // Handlers.
        //

        void select_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.reloadRecords();
        }

        /// <summary>
        /// The lookup is told which row property holds the description, and allowEmpty: false
        /// rejects a blank code.
        /// </summary>
        protected bool cashRegCodeValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return this.database.Artabl.CashRegisters.UserLookupValidate(
                enteredText: ref text,
                model: boundObj,
                descriptionPropertyName: "CASHREG_DESCR",
                allowEmpty: false,
                ownerForm: ownerForm);
        }

        protected bool cashRegDescrValidator(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // The search is limited to Artabl entries whose PIN_CODE is 'REG'. A null key means
            // nothing was picked, and the entry is rejected.
            PrimaryKey result = SearchStrategy.SearchingFor(
                table: this.database.Artabl,
                fieldName: "PA_DESCR",
                enteredText: text,
                permanentSqlFilter: "PIN_CODE='REG'",
                ownerForm: ownerForm);

            if (result == null)
            {
                return false;
            }

            ArtablRec rec = (ArtablRec)this.database.Artabl.LoadRec(result);

            // A key that loads no record also rejects the entry.
            if (rec == null)
            {
                return false;
            }

            ((IModel)boundObj)["CASHREG_CODE"] = rec.PaCode;

            // Writes the code on the row and replaces the typed text with the full stored
            // description.
            text = rec.PaDescr;
            return true;
        }


        /// <summary>
        /// Leaving the code column (index 0) steps right twice, over the description that the
        /// lookup has just filled, and lands on SUB. From any other column the cursor moves right
        /// or opens a new line.
        /// </summary>
        private bool grid_AfterEdit(QuarofenGrid sender, object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            // Skip the description column.
            //
            if (sender.CurrentColNo == 0)
            {
                sender.GoRight();
                sender.GoRight();
            }
            else
            {
                sender.GoRightOrNewLine();
            }
            return true;
        }

        //---------------------------------------------------------------------

        private void reloadRecords()
        {
            ModelList target = this.model.RelatedModelList("Lines");
            // SelectedIndex is zero-based, so the fifth option gives month 5. With no selection
            // the index is -1, which gives month 0, and the grid is simply emptied.
            int month = this.select.SelectedIndex + 1;
            if (month < 1 || month > 12)
            {
                target.Clear();
                return;
            }
            // Loads that month's rows sorted by CASHREG_CODE. The bound list is cleared and
            // refilled in place rather than replaced by a new list.
            ModelList recs = (ModelList)this.database.CashRegTotals.LoadMany("MONTH = " + month, "CASHREG_CODE");
            target.Clear();
            target.AddRange(recs);
        }

        //---------------------------------------------------------------------

        protected override void onCommit()
        {
            // Replaces the month's stored totals wholesale. All existing rows for the month are
            // deleted, then every grid row is stamped with the month and inserted, so rows removed
            // in the grid disappear from the table too.
            int month = this.select.SelectedIndex + 1;
            ModelList all = this.model.RelatedModelList("Lines");
            this.database.CashRegTotals.MassDelete("MONTH = " + month);
            foreach (CashRegTotalsRec rec in all)
            {
                rec.Month = month;
                rec.Insert();
            }
            // The form closes itself with an OK result once the inserts are done.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
