using System;
using System.Windows.Forms;
using EvriRio;
using Em;

namespace Management
{
    /// <summary>
    /// Designs the update of Em records from an Excel file: the MsExcelImportConfig that Em's
    /// "Εισαγωγή από Excel" loads from ExcelImportConfig.ini beside the executable. The table and
    /// field names are checked against the Em database given.
    /// </summary>
    class MsExcelImportConfigForm: QuarofenForm
    {
        EmDatabase database;
        MsExcelImportConfig config;
        string iniFilename = Application.StartupPath + @"\ExcelImportConfig.ini";

        public MsExcelImportConfigForm(EmDatabase database)
        {
            this.database = database;

            drawScreen();
            config = new MsExcelImportConfig(database);
            if (System.IO.File.Exists(iniFilename))
                config.LoadFromIni(iniFilename);
            Bind(config);
        }

        void drawScreen()
        {
            Text = "Ενημέρωση από Excel";
            SetSize(25, 70);

            Say(1, 1, "Αρχείο Excel");
            Get(1, 20, 45, "ExcelFilename");
            Button(1, 66, 3, "...", false, fileButtonHandler);
            Say(2, 1, "Φύλλο");
            Get(2, 20, 20, "SheetName");

            Say(4, 1, "Πίνακας");
            Get(4, 20, 15, "TableName", validateTableName);
            Say(5, 1, "Πεδίο κλειδί");
            Get(5, 20, 15, "KeyField", validateFieldName);
            Say(6, 1, "Στήλη κλειδιού");
            Get(6, 20, 15, "KeyColumn");
            CheckBox(7, 1, "InsertNew", "Εισαγωγή των εγγραφών που δεν βρέθηκαν");

            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            columns.Add(new QuarofenGridColumn("COLUMN", "Στήλη Excel", 25));
            columns.Add(new QuarofenGridColumn("FIELD", "Πεδίο πίνακα", 15, validateFieldName));
            Grid(9, 1, 15, 70, "Columns", columns, ModelBase.DefaultFactory);

            ShowMenu(new string[] { "Καταχώρηση", "Ακυρο" }, -1, 0, 1);
        }

        /// <summary>
        /// The configuration is written to the ini file before the form closes.
        /// </summary>
        protected override void onCommit()
        {
            try
            {
                config.SaveToIni(iniFilename);
            }
            catch (Exception ex)
            {
                Quest.Inform("Σφάλμα κατά την αποθήκευση:\r\n" + ex.Message, this);
                return;
            }
            base.onCommit();
        }

        void fileButtonHandler(QuarofenButton sender, Form ownerForm)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Αρχεία Excel|*.xls;*.xlsx|Ολα τα αρχεία|*.*";
            dlg.FileName = config.ExcelFilename;
            if (dlg.ShowDialog(ownerForm) != DialogResult.OK)
                return;
            config.ExcelFilename = dlg.FileName;
        }

        /// <summary>
        /// The table must be one of the Em database; names are kept in lower case.
        /// </summary>
        bool validateTableName(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            text = text.Trim().ToLower();
            if (database.GetTable(text) == null)
            {
                Quest.Inform("Ο πίνακας \"" + text + "\" δεν υπάρχει", ownerForm);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A field must belong to the chosen table; names are kept in upper case.
        /// </summary>
        bool validateFieldName(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            text = text.Trim().ToUpper();
            Table table = database.GetTable(config.TableName ?? string.Empty);
            if (table == null)
            {
                Quest.Inform("Δώστε πρώτα τον πίνακα", ownerForm);
                return false;
            }
            if (table.Fields[text] == null)
            {
                Quest.Inform("Το πεδίο \"" + text + "\" δεν υπάρχει στον πίνακα " + table.Name, ownerForm);
                return false;
            }
            return true;
        }
    }
}
