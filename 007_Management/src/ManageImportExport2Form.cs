/*
 * Manages the ImportExport2 designs stored in the root database's UserImportsExports2 table and
 * runs them. The grid shows every design ordered by program and code. Create, edit and delete work
 * on the record of the current row and end by reloading the grid. Editing copies the record's
 * public fields, found by reflection, into a dictionary model for a dialog and copies them back
 * only on OK. Export and import ask for a file and hand it to the record's RunExport or RunImport.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using EvriRio;
using EvriRio.ImportExport2;

namespace Management
{
    /// <summary>
    /// The ImportExport2 designs of the root database (UserImportsExports2): listed, created,
    /// edited and deleted; the one selected runs as an export or an import through its file driver.
    /// </summary>
    class ManageImportExport2Form: QuarofenForm
    {
        QuarofenEnvironment environment;
        ModelBase formModel;
        QuarofenGrid grid;
        /// <summary>
        /// Only public instance fields declared on ImportExport2Rec itself. The dialog binds to
        /// these field names as model keys, so the names in editDesign's Get, CheckBox and Select
        /// calls must match them.
        /// </summary>
        static readonly FieldInfo[] designFields = typeof(ImportExport2Rec).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
        /// <summary>
        /// All public fields of a column. Values are copied back as int or string only.
        /// </summary>
        static readonly FieldInfo[] columnFields = typeof(ImportExport2Column).GetFields();

        public ManageImportExport2Form(QuarofenEnvironment environment)
        {
            this.environment = environment;

            drawScreen();
            formModel = new ModelBase();
            // Must be a ModelList, because refreshData gets it through RelatedModelList("Lines").
            formModel["Lines"] = new ModelList();
            refreshData();
            Bind(formModel);
        }

        void drawScreen()
        {
            Text = "Σχεδιασμός Εισαγωγών-Εξαγωγών Δεδομένων";
            SetSize(25, 60);
            StartPosition = FormStartPosition.CenterScreen;

            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("PROGRAM", "Πρ.", 4));
            columns.Add(new QuarofenGridColumn("CODE", "Κωδικός", 10));
            columns.Add(new QuarofenGridColumn("CAPTION", "Τίτλος", 30));
            grid = Grid(1, 1, 25, 60, "Lines", columns, ModelBase.DefaultFactory);
            grid.ReadOnly = true;

            ShowMenu(new string[] {"Δημιουργία", "Μεταβολή", "Διαγραφή", "Εξαγωγή", "Εισαγωγή"},
                -1, -1, -1);
        }

        protected override void onMenuSelected(QuarofenButton sender, int buttonIndex)
        {
            // Indexes follow the menu captions; 3 exports and 4 imports through the same
            // runClicked.
            if (buttonIndex == 0)
                newClicked(sender);
            else if (buttonIndex == 1)
                editClicked(sender);
            else if (buttonIndex == 2)
                deleteClicked(sender);
            else if (buttonIndex == 3 || buttonIndex == 4)
                runClicked(buttonIndex == 3);
        }

        void refreshData()
        {
            ModelList mlist = formModel.RelatedModelList("Lines");
            // The same ModelList is cleared and refilled in place, ordered by PROGRAM and then
            // CODE.
            mlist.Clear();
            foreach (ImportExport2Rec rec in environment.RootTables.UserImportsExports2.LoadMany(null, "PROGRAM, CODE"))
                mlist.Add(rec);
        }

        ImportExport2Rec currentDesign()
        {
            ModelList mlist = formModel.RelatedModelList("Lines");
            // Null when no row is current; every caller returns on null.
            if (grid.CurrentRowNo < 0 || grid.CurrentRowNo >= mlist.Count)
                return null;
            return (ImportExport2Rec)mlist[grid.CurrentRowNo];
        }

        #region New / Edit

        void newClicked(QuarofenButton sender)
        {
            ImportExport2Rec rec = (ImportExport2Rec)environment.RootTables.UserImportsExports2.Create();
            rec.Clear(); // its settings and columns start empty
            // On cancel the new record is never inserted.
            if (!editDesign(rec, true))
                return;
            rec.Insert();
            refreshData();
        }

        void editClicked(QuarofenButton sender)
        {
            ImportExport2Rec rec = currentDesign();
            if (rec == null)
                return;
            // The record is updated only on OK, but the grid is reloaded either way, so its rows
            // are new objects from the table.
            if (editDesign(rec, false))
                rec.Update();
            refreshData();
        }

        /// <summary>
        /// The design's settings and columns are plain fields: the dialog edits a copy of them,
        /// written back on OK. The program and code are the key, typed only for a new design.
        /// </summary>
        bool editDesign(ImportExport2Rec rec, bool isNew)
        {
            IModel m = new ModelBase();
            m["PROGRAM"] = rec.Program;
            m["CODE"] = rec.Code;
            m["CAPTION"] = rec.Caption;
            foreach (FieldInfo f in designFields)
                m[f.Name] = f.GetValue(rec);
            ModelList columns = new ModelList();
            foreach (ImportExport2Column col in rec.Columns)
            {
                IModel c = new ModelBase();
                foreach (FieldInfo f in columnFields)
                    c[f.Name] = f.GetValue(col);
                columns.Add(c);
            }
            // The dialog grid edits these row models, and they are read back below after OK.
            m["columns"] = columns;

            QuarofenForm dialog = new QuarofenForm();
            dialog.Text = isNew ? "Νέος σχεδιασμός" : "Μεταβολή σχεδιασμού";
            dialog.SetSize(26, 100);
            string[] captions = { "Πρόγραμμα", "Κωδικός", "Τίτλος", "Πίνακας", "Σύνδεση", "Φίλτρο", "Ταξινόμηση",
                "Φίλτρο σύνδεσης", "Ταξινόμηση σύνδεσης", "Παράμετρος τύπων" };
            // Captions fill rows 1 to 10, matching the rows of the Get and Show calls below.
            for (int i = 0; i < captions.Length; i++)
                dialog.Say(i + 1, 1, captions[i]);
            if (isNew)
            {
                // Program and code are editable only for a new design; for an existing one they
                // are only shown, so its key stays as it is.
                dialog.Get(1, 22, 2, "PROGRAM");
                dialog.Get(2, 22, 10, "CODE", validateNewCode);
            }
            else
            {
                dialog.Show(1, 22, 2, "PROGRAM");
                dialog.Show(2, 22, 10, "CODE");
            }
            dialog.Get(3, 22, 30, "CAPTION");
            dialog.Get(4, 22, 15, "MasterTableName");
            dialog.Get(5, 22, 15, "RelatedTableRelationName");
            dialog.Get(6, 22, 60, "Table1Filter");
            dialog.Get(7, 22, 60, "Table1Order");
            dialog.Get(8, 22, 60, "Table2Filter");
            dialog.Get(9, 22, 60, "Table2Order");
            dialog.Get(10, 22, 10, "ArtablInvCodePinCode");
            dialog.CheckBox(11, 1, "InsertNotFoundRecords", "Δημιουργία εγγραφής που δεν υπάρχει");
            dialog.CheckBox(12, 1, "UpdateFoundRecords", "Ενημέρωση εγγραφής που υπάρχει");
            dialog.Say(13, 1, "Αρχείο");
            QuarofenDropDownListOptions drivers = new QuarofenDropDownListOptions();
            foreach (string name in ImportExportFileDriverBase.GetDriversNames())
                drivers.Add(name, name);
            dialog.Select(13, 22, "FileDriverName", drivers);

            QuarofenGridColumnCollection gridColumns = new QuarofenGridColumnCollection();
            gridColumns.Add(new QuarofenGridColumn("Table1FieldName", "Πεδίο", 15));
            gridColumns.Add(new QuarofenGridColumn("Table2FieldName", "Πεδίο σύνδεσης", 15));
            gridColumns.Add(new QuarofenGridColumn("FixedValue", "Σταθερή τιμή", 15));
            gridColumns.Add(new QuarofenGridColumn("ExcelColName", "Στήλη Excel", 11));
            gridColumns.Add(new QuarofenGridColumn("Width", "Πλάτος", 6));
            gridColumns.Add(new QuarofenGridColumn("Decimals", "Δεκαδικά", 8));
            gridColumns.Add(new QuarofenGridColumn("DateFormat", "Μορφή ημ/νίας", 13));
            dialog.Grid(15, 1, 9, 100, "columns", gridColumns, ModelBase.DefaultFactory);

            dialog.ShowMenu(new string[] { "ΟΚ", "Ακυρο" }, -1, 0, 1);
            dialog.Bind(m);
            // On cancel the copied model is discarded and the record is left as it was.
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return false;

            rec.Program = Cv.ToString(m["PROGRAM"]);
            rec.Code = Cv.ToString(m["CODE"]);
            rec.Caption = Cv.ToString(m["CAPTION"]);
            foreach (FieldInfo f in designFields)
                f.SetValue(rec, f.FieldType == typeof(bool) ? (object)Cv.ToBool(m[f.Name]) : Cv.ToString(m[f.Name]));
            // The record's columns are replaced with new objects in the order the grid rows have.
            rec.Columns.Clear();
            foreach (IModel c in columns)
            {
                ImportExport2Column col = new ImportExport2Column();
                foreach (FieldInfo f in columnFields)
                    f.SetValue(col, f.FieldType == typeof(int) ? (object)Cv.ToInteger(c[f.Name]) : Cv.ToString(c[f.Name]));
                rec.Columns.Add(col);
            }
            // The driver named in the dialog asks for its own parameters here, before the caller
            // inserts or updates the record.
            ImportExportFileDriverBase.CreateDriver(rec.FileDriverName, rec).LetUserSetParams(this);
            return true;
        }

        /// <summary>
        /// A new code must not be blank and must not already exist for the program.
        /// </summary>
        bool validateNewCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Text made only of spaces, e.g. "   ", is rejected.
            if (text.Trim().Length == 0)
                return false;
            PrimaryKey pk = new PrimaryKey();
            // The program comes from the bound model, so the check uses the program already typed
            // in row 1.
            pk["PROGRAM"] = ((IModel)boundObj)["PROGRAM"];
            pk["CODE"] = text;
            if (environment.RootTables.UserImportsExports2.RecExists(pk))
            {
                Quest.Inform("Ο κωδικός \"" + text + "\" υπάρχει ήδη", ownerForm);
                return false;
            }
            return true;
        }

        #endregion

        void deleteClicked(QuarofenButton sender)
        {
            ImportExport2Rec rec = currentDesign();
            if (rec == null)
                return;
            if (!Quest.Confirm("Διαγραφή του σχεδιασμού " + rec.Code + "\r\n\r\nΕίστε σίγουροι;", this))
                return;
            rec.Delete();
            refreshData();
        }

        void runClicked(bool asExport)
        {
            ImportExport2Rec rec = currentDesign();
            if (rec == null)
                return;
            // The cast gives both branches of the conditional the same type.
            FileDialog dialog = asExport ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;
            run(rec, asExport, dialog.FileName);
        }

        void run(ImportExport2Rec rec, bool asExport, string filePath)
        {
            try
            {
                if (asExport)
                    rec.RunExport(filePath, this);
                else
                    rec.RunImport(filePath, this);
                // Shown only when the run returned without an exception; any exception is reported
                // with its message instead.
                Quest.Inform("Η διαδικασία ολοκληρώθηκε", this);
            }
            catch (Exception ex)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + ex.Message, this);
            }
        }
    }
}
