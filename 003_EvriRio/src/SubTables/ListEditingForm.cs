using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvriRio.SubTables
{
    /// <summary>
    /// Grid that edits every entry of a sub-table, with the code and title first and then one
    /// column for each data parameter.
    /// </summary>
    public class ListEditingForm : QuarofenForm
    {
        #region Constructors

        public ListEditingForm(SubTable subTable, SysParamsEditsRec rightsRec)
            : base()
        {
            this.subTable = subTable;
            this.rightsRec = rightsRec;
            this.init();
        }

        #endregion

        #region Private Fields

        private SubTable subTable;
        private SysParamsEditsRec rightsRec;
        private QuarofenGrid grid;
        private ModelBase formModel;

        #endregion

        #region Private methods

        private void init()
        {
            Text = subTable.Title;
            
            ValidateEscape = true;
            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("PA_CODE", "Κδ", 4, new QuarofenTextBoxValidateHandler(validatePaCode)));
            columns.Add(new QuarofenGridColumn("PA_DESCR", "Τίτλος", 30, -1, System.Windows.Forms.HorizontalAlignment.Left, null));

            foreach (EvriRio.SubTables.Pars.BasePar par in subTable.Pars)
            {
                // Separators and subtitles hold no data, so they get no column; the column mapping
                // in beforeEdit must skip them the same way.
                if (!(par is Pars.SeparatorPar) && 
                    !(par is Pars.SubtitlePar) )
                {
                    columns.Add(new QuarofenGridColumn(par.FieldName, par.Caption, par.DataLength, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
                }
            }

            grid = Grid(1, 1, 24, 100, "Lines", columns, subTable);
            grid.ShowRowNumbers = true;
            grid.ReadWrite = true;
            grid.BeforeEdit += new QuarofenGridBeforeEditHandler(beforeEdit);
            grid.FrozenColumns = 2; // Κδ και Τίτλος πάντα στο μάτι

            Say(25, 1, "F5:Ζουμ   F10:Καταχώρηση   Esc:Ακύρωση");

            formModel = new ModelBase();
            loadLines(formModel);
            Bind(formModel);
        }
        
        protected bool validatePaCode(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
        {
            // Μετατροπές στην είσοδο. 
            text = text.Trim().ToUpper();

            // Ελάχιστο μήκος 1 χαρακτήρας
            if (text.Length == 0) return false;

            // Κρατέμε τι ειπέθη για να κάμουμε τον έλεγχο μοναδικότητας, εκτός του ίδιου του κωδικού,
            // αλλά και για κωδικό που αλλάμε διχως να έχουμε αποθηκεύσει το παλιό κωδικ.ο.
            string keyboardNeutral = QuarofenStr.KeyboardNeutral(text);


            // Έλεγχος ύπαρξης
            ModelList lines = (ModelList)formModel["Lines"];
            // Every line is compared except the row being edited, so re-entering the same code
            // on that row is accepted.
            for (int n = 0; n < lines.Count; n++)
            {
                if (n == grid.CurrentRowNo) continue;
                string paCode          = Cv.ToString(lines[n]["PA_CODE"]).Trim().ToUpper();
                if (text.CompareTo(paCode) == 0)
                {
                    Quest.Inform("Ο κωδικός υπάρχει ήδη, στην γραμμή " + (n + 1).ToString(), ownerForm);
                    return false;
                }

                string paCodeKeyboardNeutral = QuarofenStr.KeyboardNeutral(paCode);
                if (keyboardNeutral.CompareTo(paCodeKeyboardNeutral) == 0)
                {
                    Quest.Inform("Υπάρχει ήδη παρόμοιος κωδικός (" + paCode + "), στην γραμμή " + (n + 1).ToString(), ownerForm);
                    return false;
                }
            }

            return true;
        }

        private bool beforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, System.Windows.Forms.Form ownerForm)
        {
            // Στην στήλη Κδ, επιτρέπουμε πάντα την εισαγωγή.
            // Ανεξαρτήτως ελέγχου δικαιωμάτων χρήστη. Αυτό κάνει τον κώδικα πιο ανταποκρινόμενο, και παρκέτη.
            // Σκεφτείται για παράδειγμα αν ο χρήστης δεν δικαιούται να επεξεργαστεί καθόμουι υπο πίνακες, και εδώ 
            // του απαγορευθεί και η εισαγωγή. Σε αυτήν την περίπτωση θα μπορεί να μπει και να κάνει scroll 
            // να επιθεωρήσει την λίστα των παραμέτρων, αλλά δεν θα μπορεί να την άλλαξει, ακόμα και αν φθάσει να έχει 
            // δικαίωμα επεξεργασίας σε κάποια από τις παραμέτρους. Και αυτό γιατι θαε πρέπει πρώτα να εισάγει κάποια παραμετρο. 25-08-2012
            if (sender.CurrentColNo <= 1) return true;  

            // Turns the grid column into a parameter index, leaving out the code and title columns
            // and the parameters that have no column.
            int subTableColNo = sender.CurrentColNo - 2;
            foreach (EvriRio.SubTables.Pars.BasePar par in subTable.Pars)
            {
                if (par is Pars.SeparatorPar || par is Pars.SubtitlePar) continue;
                if (subTableColNo == 0) return (rightsRec == null || rightsRec.EditGet(par.PaparNo));
                subTableColNo--;
            }
            // A column beyond the parameters can be edited only when no rights record applies.
            return rightsRec == null;
        }
        
        protected override bool onProcessCmdKey(Keys keyData)
        {
            if (keyData == Keys.F5)
            {
                zoom();
                return true;
            }
            return base.onProcessCmdKey(keyData);
        }
        
        protected override void onCommit()
        {
            try
            {
                saveLines();
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
                return;
            }

            Close();
        }


        private void loadLines(IModel formModel)
        {
            ModelList pars = subTable.LoadRecords();

                        
            formModel["Lines"] = pars;
        }


        private void saveLines()
        {
            // Deletes, updates and inserts either all happen or none do.
            subTable.Owner.Database.Driver.BeginTransaction();
            try
            {
                // delete old records that are deleted by the user
                foreach (string code in getDeletedCodes())
                {
                    Record record = subTable.LoadRec(code);
                    if (record != null)
                    {
                        record.Delete();
                    }
                }

                // update and insert records
                foreach (Record record in formModel.RelatedModelList("Lines"))
                {
                    string code = Cv.ToString(record["PA_CODE"]);
                    // Every line is tied to this sub-table before it is saved.
                    record["PIN_CODE"] = subTable.Code;
                    if (subTable.RecExists(code))
                    {
                        record.Update();
                    }
                    else
                    {
                        record.Insert();
                    }

                }
            }
            catch (Exception ex)
            {
                subTable.Owner.Database.Driver.RollbackTransaction();
                throw ex;
            }
            subTable.Owner.Database.Driver.CommitTransaction();
        }


        /// <summary>
        /// Codes stored in the database that no longer appear in the grid.
        /// </summary>
        private List<string> getDeletedCodes()
        {
            List<string> oldCodes = new List<string>();

            ModelList newList = formModel.RelatedModelList("Lines");

            ModelList list = subTable.LoadRecords();
            foreach (Record record in list)
            {
                string code = Cv.ToString(record["PA_CODE"]);
                if (newList.FindModelHaving("PA_CODE", code) == null)
                {
                    oldCodes.Add(code);
                }
            }
            
            return oldCodes;
        }


        private void zoom()
        {
            ModelList list = formModel.RelatedModelList("Lines");
            // There is nothing to zoom into outside the loaded lines.
            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= list.Count) return;
            
            EntryEditingForm f = new EntryEditingForm(subTable, (Record)list[grid.CurrentRowNo], rightsRec);
            f.ShowDialog(this);
        }

        #endregion

    } // class ListEditingForm
} // namespace
