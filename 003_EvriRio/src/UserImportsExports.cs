/*
 * Lets the user edit, per program, user-defined import/export layouts that are stored as rows of
 * the userImpExp table. The constructor picks the tables the current program may import into,
 * creates one record and draws the screen. From then on the base form calls the on... overrides to
 * clear, load, insert, update, delete and lay out that single record. The numeric menu flags are
 * kept in N/O working fields while the user edits them. setMenuFlags writes those fields back
 * before every insert or update. Choosing a table drives the field picker, the F6 sort editor and
 * the F7 filter editor.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.SQLite;

namespace EvriRio
{
    public class UserImportsExportsForm : StatefulModelForm
    {
        //dependencies
        private QuarofenProgram program;
        private DatabaseWithTables companyDatabase;
        /// <summary>
        /// Filled by setupTables according to the program; it is left unassigned for any program
        /// value other than the three it tests.
        /// </summary>
        private string[] allowedTablesNames;
        //dependent data
        private UserImportsExportsTable userImportExportTable;
        /// <summary>
        /// The one record this form edits; it is cleared and reloaded in place rather than
        /// replaced.
        /// </summary>
        private UserImportsExportsRec rec;
        //misc
        private string testImportFilePath = string.Empty;
        /// <summary>
        /// Fills the encoding drop-down in both edit and show modes.
        /// </summary>
        private string[] allowedEncodings = new string[]{
            "UTF-8",
            "IBM737",
            "UTF-7",
            "UTF-16",
            "UTF-32",
            "UTF-32BE",
            "UnicodeFFFE",
            "ISO-8859-1",
            "ISO-8859-7",
            "IBM437",
            "Windows-1253",
            "Macintosh",
            "X-Mac-Greek"
        };

        /// <summary>
        /// The order matters. setupTables must run before any table picker needs
        /// allowedTablesNames, and rec must exist before onClearRec writes into it.
        /// </summary>
        public UserImportsExportsForm(QuarofenProgram program, DatabaseWithTables companyDatabase)
        {
            this.program = program;
            this.companyDatabase = companyDatabase;
            setupTables();
            userImportExportTable = companyDatabase.Environment.RootTables.UserImportsExports;
            // The table's Create override returns a UserImportsExportsRec, which makes this cast
            // hold.
            rec = (UserImportsExportsRec)userImportExportTable.Create();
            onClearRec();
            onDrawScreen();
        }
        /// <summary>
        /// Hands rec to the base form, so controls bound by field name read and write its fields.
        /// </summary>
        public override IModel IModel
        {
            get
            {
                return rec;
            }
        }
        /// <summary>
        /// Program is set after Clear, so a blank record still belongs to this form's program and
        /// matches the key that RecExists builds.
        /// </summary>
        protected override void onClearRec()
        {
            rec.Clear();
            rec.Program = program.ToString();
            rec["IN_IMP_MENU_YN"] = "O";
            rec["IN_EXP_MENU_YN"] = "O";
        }
        protected override void onLoadRec(PrimaryKey idValues)
        {
            rec.LoadRec(idValues);
            // Reassigned after loading, so the record stays tied to this form's program.
            rec.Program = program.ToString();
            // The menu flags are numeric fields; their yes/no boxes edit N/O working fields.
            rec["IN_IMP_MENU_YN"] = rec.InImportsMenu ? "N" : "O";
            rec["IN_EXP_MENU_YN"] = rec.InExportsMenu ? "N" : "O";
        }
        /// <summary>
        /// The transaction starts before the checks, so the duplicate test and the insert run
        /// together; any failure rolls back and reaches the caller.
        /// </summary>
        protected override void onInsertRec()
        {
            userImportExportTable.Database.Driver.BeginTransaction();
            try
            {
                if (rec.Code.Length == 0)
                {
                    throw new Exception("Ο κωδικός δεν μπορεί να είναι κενός");
                }
                // Mirrors the unique pk index on PROGRAM plus CODE. The same code may exist once
                // for each program.
                if (userImportExportTable.RecExists(program, rec.Code))
                {
                    throw new Exception("Ο κωδικός υπάρχει ήδη");
                }
                // Must come before Insert, or the numeric flags would keep whatever values they
                // held instead of the boxes the user edited.
                setMenuFlags();
                rec.Insert();
                userImportExportTable.Database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                userImportExportTable.Database.Driver.RollbackTransaction();
                // The exception is rethrown after rollback, so the base form still sees that the
                // save failed.
                throw ex;
            }
        }
        protected override void onUpdateRec()
        {
            userImportExportTable.Database.Driver.BeginTransaction();
            try
            {
                // Same order as in insert: the flags are synchronised first, then written inside
                // the transaction.
                setMenuFlags();
                rec.Update(new string[0]);
                userImportExportTable.Database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                userImportExportTable.Database.Driver.RollbackTransaction();
                throw ex;
            }
        }
        /// <summary>
        /// Reverse of the mapping in onLoadRec: the N/O working fields go back into the numeric
        /// flag properties through QuarofenStr.Yes.
        /// </summary>
        private void setMenuFlags()
        {
            rec.InImportsMenu = QuarofenStr.Yes(rec["IN_IMP_MENU_YN"]);
            rec.InExportsMenu = QuarofenStr.Yes(rec["IN_EXP_MENU_YN"]);
        }
        /// <summary>
        /// Same transaction pattern as insert and update: commit on success, otherwise roll back
        /// and rethrow.
        /// </summary>
        protected override void onDeleteRec()
        {
            userImportExportTable.Database.Driver.BeginTransaction();
            try
            {
                rec.Delete();
                userImportExportTable.Database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                userImportExportTable.Database.Driver.RollbackTransaction();
                throw ex;
            }
        }
        /// <summary>
        /// Labels sit at (row, column) positions that line up with the inputs in onDoRecordGets, in
        /// two columns starting at 1 and 51.
        /// </summary>
        protected override void onDrawScreen()
        {
            this.Text = "Imports Exports Χρήστη";
            Say(1, 1, "Κωδικός");
            Say(2, 1, "Περιγραφή");
            Say(1, 51, "Αντιγραφή από");
            Line(3, 1, 100);
            Say(4, 1, "Υπομενού εισαγωγών"); Say(4, 25, "(N/O)"); 
            Say(5, 1, "Υπομενού εξαγωγών"); Say(5, 25, "(N/O)"); 
            Say(6, 1, "Πίνακας δεδομένων"); 
            Say(7, 1, "Ταξινόμηση (F6)"); 
            Say(8, 1, "Φίλτρο (F7)"); 
            Say(4,51, "Κωδικοποίηση");
            Say(5,51, "Κενές γραμμές");
            Say(6,51, "Ονόματα πεδίων"); Say(6,75, "(N/O)");
            Say(7,51, "Δημιουργία εγγραφής"); Say(7,75, "(N/O)");
            Say(8,51, "Ενημέρωση εγγραφής"); Say(8,75, "(N/O)");
            Say(10, 1, "F8: Προεπισκόπιση εισαγωγής");
        }
        /// <summary>
        /// Builds the editable controls, each bound by field name and given a validation handler.
        /// </summary>
        protected override void onDoRecordGets(ModelFormState state)
        {
            QuarofenTextBox txtCode = Get(1,12,10,"CODE",codeHandler);
            QuarofenTextBox txtCaption = Get(2,12,30,"CAPTION",titleHandler);
            // The code is part of the primary key, so it can be typed only while inserting a new
            // record.
            txtCode.AllowEdit = (state == ModelFormState.Inserting);
            PopupMenuButton(1,84,16, "Επιλογές");
            Get(4,22,1,"IN_IMP_MENU_YN", yesNoHandler);
            Get(5,22,1,"IN_EXP_MENU_YN", yesNoHandler);
            Get(6,22,15,"TABLENAME", tableNameHandler);
            // ORDER and FILTER are only displayed here; the F6 and F7 editors are the only way
            // they change.
            Show(7,22,25,"ORDER");
            Show(8,22,25,"FILTER");
            Select(4,72,"TEXTFILE_ENCODING", encodingOptions());
            Get(5,72,3,"BLANK_TOP_LINES");
            Get(6,72,1,"FIELD_NAMES_FIRST_LINE", yesNoHandler);
            Get(7,72,1,"CREATE_REC_IF_NOT_EXIST", yesNoHandler);
            Get(8,72,1,"UPDATE_REC_IF_EXISTS", yesNoHandler);
            // The grid edits the record's related "columns" list, one row per imported field.
            Grid(11,1,15,100,"columns",prepareColumns(),new ImportExportColumnFactory());
		}
        /// <summary>
        /// Read-only mirror of onDoRecordGets with the same positions; the drop-down is disabled
        /// and the grid is set to not ReadWrite.
        /// </summary>
        protected override void onDoRecordShows()
        {
            Show(1,12,10,"CODE");
            Show(2,12,30,"CAPTION");
            PopupMenuButton(1,84,16, "Επιλογές");
            Show(4,22,1,"IN_IMP_MENU_YN");
            Show(5,22,1,"IN_EXP_MENU_YN");
            Show(6,22,15,"TABLENAME");
            Show(7,22,25,"ORDER");
            Show(8,22,25,"FILTER");
            Select(4,72,"TEXTFILE_ENCODING", encodingOptions()).Enabled = false;
            Show(5,72,3,"BLANK_TOP_LINES");
            Show(6,72,1,"FIELD_NAMES_FIRST_LINE");
            Show(7,72,1,"CREATE_REC_IF_NOT_EXIST");
            Show(8,72,1,"UPDATE_REC_IF_EXISTS");
            Grid(11,1,15,100,"columns",prepareColumns(),new ImportExportColumnFactory()).ReadWrite = false;
        }
        /// <summary>
        /// Builds a fresh options list on each call, with each name used as both key and text.
        /// </summary>
        private QuarofenDropDownListOptions encodingOptions()
        {
            // Keyed by name, so TEXTFILE_ENCODING holds the name that Encoding.GetEncoding reads.
            QuarofenDropDownListOptions ret = new QuarofenDropDownListOptions();
            foreach (string name in allowedEncodings) ret.Add(name, name);
            return ret;
        }
        /// <summary>
        /// Each column carries its own validator, which runs on the grid cell text.
        /// </summary>
        private QuarofenGridColumnCollection prepareColumns()
        {
            return new QuarofenGridColumnCollection() {
                new QuarofenGridColumn("FIELDNAME","Πεδίο",20,validateFieldName), 
                new QuarofenGridColumn("COLUMN_WIDTH","Πλάτος",5,-1,HorizontalAlignment.Right, validateColumnWidth), 
                new QuarofenGridColumn("DEFAULT_VALUE","Προεπιλ.τιμή",12,validateDefaultValue), 
                new QuarofenGridColumn("DECIMAL_POINT","Υποδ/λή",7,validateDecimalPoint), 
                new QuarofenGridColumn("DECIMAL_DIGITS","Δεκαδικά",8,0,HorizontalAlignment.Right, validateDecimalDigits), 
                new QuarofenGridColumn("DATE_FORMAT","Μορφή ημ/νίας",13,validateDateFormat)
            };
		}
        /// <summary>
        /// In a WinForms menu the caption "-" becomes a separator. The "\tF8" only shows the
        /// shortcut; ProcessCmdKey does the actual key handling.
        /// </summary>
        protected override void getPopupMenuItems(Menu.MenuItemCollection items)
        {
            items.Add("Αντιγραφή από...", (o, a) => { copyFrom(); });
            items.Add("Εξαγωγή σε αρχείο", (o, a) => { exportFile(); });
            items.Add("Εισαγωγή από αρχείο", (o, a) => { importFile(); });
            items.Add("-");
            items.Add("Δοκιμή εισαγωγής αρχείου\tF8", (o, a) => { onPreview(); });
        }
        /// <summary>
        /// Catches F6, F7 and F8 before the focused control sees them; returning true marks the key
        /// as handled. Every other key goes to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F6)
            {
                onOrder();
                return true;
            }
            if (keyData == Keys.F7)
            {
                onFilter();
                return true;
            }
            if (keyData == Keys.F8)
            {
                onPreview();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Each branch returns after assigning, so exactly one list is chosen when the program
        /// matches.
        /// </summary>
        private void setupTables()
        {
            if (program == QuarofenProgram.Em)
            {
                allowedTablesNames = new string[]{ 
                    "arinvt",
                    "arcust",
                    "apvend",
                    "axiogr",
                    "accounts",
                    "arapox",
                    "arinvc"
                };
                return;
            }
            if (program == QuarofenProgram.Gl)
            {
                allowedTablesNames = new string[]{ 
                    "glacnt",
                    "glarth"
                };
                return;
            }
            if (program == QuarofenProgram.Sx)
            {
                allowedTablesNames = new string[]{ 
                    "sxcust",
                    "sxvend",
                    "esbook",
                    "ejbook"
                };
                return;
            }
        }
        //handlers
        private bool codeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Checked only while inserting, since the code cannot be edited otherwise. onInsertRec
            // repeats this test inside the transaction.
            if (state == ModelFormState.Inserting && userImportExportTable.RecExists(program, text))
            {
                Quest.Inform("Αναφορά με τον κωδικό αυτό υπάρχει ήδη", this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Accepts any caption.
        /// </summary>
        private bool titleHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return true;
        }
        /// <summary>
        /// Shared by the five yes/no boxes in onDoRecordGets.
        /// </summary>
        private bool yesNoHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            bool yes = QuarofenStr.Yes(text);
			// The stored flag is always "N" or "O", whatever the user typed; QuarofenStr.Yes
			// decides which, so any other input becomes "O".
			text = yes? "N" : "O";
			return true;
        }
        /// <summary>
        /// An unchanged name returns at once without a popup. Any other text opens the table picker
        /// with that text preselected, and cancelling rejects the input.
        /// </summary>
        private bool tableNameHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            string oldTableName = Cv.ToString(rec["TABLENAME"]);
            if (text == oldTableName) return true;
            string newTableName = selectTable(text);
            if (newTableName == null || newTableName.Length == 0) return false;
            text = newTableName;
            // ORDER, FILTER and the column rows refer to fields of the old table, so they are
            // emptied. For example, switching from arcust to arinvt drops every column row.
            if (newTableName != oldTableName)
            {
                rec["ORDER"] = string.Empty;
                rec["FILTER"] = string.Empty;
                rec.RelatedModelList("columns").Clear();
            }
            return true;
        }
        /// <summary>
        /// boundObj is the grid row being edited. A table must be chosen first, and an empty field
        /// name is accepted without a popup.
        /// </summary>
        private bool validateFieldName(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            IModel model = boundObj as IModel;
            string tableName = Cv.ToString(rec["TABLENAME"]);
            if (tableName.Length == 0)
            {
                Quest.Inform("Πρέπει πρώτα να επιλέξετε πίνακα", this);
                return false;
            }
            Table table = companyDatabase.GetTable(tableName);
            if (table == null)
            {
                Quest.Inform("Ο πίνακας \"" + tableName + "\" δεν βρέθηκε!", this);
                return false;
            }
            if (text.Length == 0) return true;
            // selectField replaces the typed text with the exact name of the chosen field;
            // cancelling rejects the cell.
            if (!selectField(table, ref text)) return false;
            Field fld = table.Fields[text];
            if (fld != null)
            {
                // The whole part of the field length becomes the column width. The fraction, with
                // a leading "0." stripped from its text, becomes the decimal count. A length of
                // 12.2 gives width 12 and "2" decimals; 8 gives fraction 0.
                decimal flen = (decimal)fld.Len - Math.Floor((decimal)fld.Len);
                QuarofenMath.Round(flen, 1);
                string sflen = Cv.ToString(flen);
                if (sflen.StartsWith("0.")) sflen = sflen.Substring(2);
                int iflen = Cv.ToInteger(sflen);
                model["COLUMN_WIDTH"] = Cv.ToInteger((long)fld.Len);
                model["DEFAULT_VALUE"] = string.Empty;
                model["DECIMAL_POINT"] = string.Empty;
                model["DECIMAL_DIGITS"] = fld.Type == FieldType.Numeric? iflen.ToString() : string.Empty;
                // Only date fields get the default format dd-MM-yy; the other row values are reset
                // to empty.
                model["DATE_FORMAT"] = fld.Type == FieldType.Date? "dd-MM-yy" : string.Empty;
            }
            return true;
        }
        private bool validateColumnWidth(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            int val = Cv.ToInteger(text);
            // Widths outside 0 to 2048 are rejected; accepted text is rewritten as the parsed
            // number.
            if (val < 0 || val > 2048) return false;
            text = val.ToString();
            return true;
        }
        private bool validateDefaultValue(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return true;
        }
        private bool validateDecimalPoint(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Typing "?" shows a help message and keeps the cell open; after that, only empty, "."
            // or "," pass.
            if (text == "?")
            {
                Quest.Inform("Επιτρέπεται κενό για αυτόματο, αλλιώς τελεία ή κόμμα", this);
                return false;
            }
            return text == string.Empty || text == "." || text == ",";
        }
        private bool validateDecimalDigits(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text == "?")
            {
                Quest.Inform("Επιτρέπεται -1 για αυτόματα δεκαδικά, αλλιώς 0 ως 15", this);
                return false;
            }
            int val = Cv.ToInteger(text);
            // Accepts -1, which the help message gives as automatic decimals, or 0 to 15. Text
            // such as "03" is rewritten as "3".
            if (val < -1 || val > 15)
            {
                return false;
            }
            text = val.ToString();
            return true;
        }
        private bool validateDateFormat(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Apart from the "?" help, any text is accepted; the format is not checked here.
            if (text == "?")
            {
                Quest.Inform("Αν μείνει κενό, χρησιμοποιείται η μορφή \"ΗΗ-ΜΜ-ΕΕ\".\r\nΑν δηλωθεί, πρέπει να ακολουθεί τα standards του .NET περιβάλλοντος.\r\nΕνδεικτικά: dd=ημέρα, MM=μήνας, yy ή yyyy=έτος, hh=ώρα, mm=λεπτά, ss=δεύτερα", this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The caption array runs parallel to allowedTablesNames, so the chosen index maps straight
        /// back to a table name. With no match the first entry is preselected, and -1 from the
        /// picker means cancel, returned as null.
        /// </summary>
        private string selectTable(string preselectedName)
        {
            string[] tableCaptionsWithNames = new string[allowedTablesNames.Length];
            int defaultForSelect = 0;
            for (int i = 0; i < allowedTablesNames.Length; i++)
            {
                Table table = companyDatabase.GetTable(allowedTablesNames[i]);
                if (table != null)
                {
                    tableCaptionsWithNames[i] = allowedTablesNames[i] + ": " + table.Caption;
                    if (allowedTablesNames[i] == preselectedName) defaultForSelect = i;
                }
            }
            int userChoiceIdx = Quest.SelectOne(tableCaptionsWithNames, "Πίνακας", defaultForSelect, this);
            return userChoiceIdx == -1? null : allowedTablesNames[userChoiceIdx];
        }
        /// <summary>
        /// A field name is preselected when it matches the typed text, case-insensitively, over the
        /// shorter of their two lengths. For example, "cu" matches CUSTNO but not CODE.
        /// </summary>
        private bool selectField(Table table, ref string text)
        {
            string[] fieldCaptionsWithNames = new string[table.Fields.Count];
            int defaultForSelect = 0;
            for (int i = 0; i < table.Fields.Count; i++)
            {
                Field fld = table.Fields[i];
                fieldCaptionsWithNames[i] = fld.Name + " - " + fld.Caption;
                int n = Math.Min(text.Length, fld.Name.Length);
                if (defaultForSelect == 0 && n > 0 && text.Substring(0, n).ToLower() == fld.Name.Substring(0, n).ToLower()) defaultForSelect = i;
            }
            int userChoiceIdx = Quest.SelectOne(fieldCaptionsWithNames, "Επιλογή πεδίου", defaultForSelect, this);
            if (userChoiceIdx == -1) return false;
            text = table.Fields[userChoiceIdx].Name;
            return true;
        }

        /// <summary>
        /// Loads the current ORDER into the editor and writes it back only when the editor reports
        /// acceptance, so cancelling keeps the old order.
        /// </summary>
        private void onOrder() {
            string _tableName = Cv.ToString(rec["TABLENAME"]);
            if (_tableName.Length == 0) {
                Quest.Inform("Πρέπει να επιλέξετε πίνακα", this);
                return;
            }
            Table _table = companyDatabase.GetTable(_tableName);
            if (_table == null) {
                Quest.Inform("Ο πίνακας \"" + _tableName + "\" δεν βρέθηκε", this);
                return;
            }
            FieldsExpression editor = new FieldsExpression(_table);
            string order = Cv.ToString(rec["ORDER"]);
            editor.FromSequenceCompactString(order);
            if (!editor.PopupEditor(FieldsExpression.EditorMode.SortOrder, this)) return;
            rec["ORDER"] = editor.ToSequenceCompactString();
        }
        /// <summary>
        /// Same flow as onOrder, but it uses the filter mode and the values form of the compact
        /// string.
        /// </summary>
        private void onFilter() {
            string _tableName = Cv.ToString(rec["TABLENAME"]);
            if (_tableName.Length == 0) {
                Quest.Inform("Πρέπει να επιλέξετε πίνακα", this);
                return;
            }
            Table _table = companyDatabase.GetTable(_tableName);
            if (_table == null) {
                Quest.Inform("Ο πίνακας \"" + _tableName + "\" δεν βρέθηκε", this);
                return;
            }
            FieldsExpression editor = new FieldsExpression(_table);
            string filter = Cv.ToString(rec["FILTER"]);
            editor.FromValuesCompactString(filter);
            if (!editor.PopupEditor(FieldsExpression.EditorMode.Filter, this)) return;
            rec["FILTER"] = editor.ToValuesCompactString();
        }

        /// <summary>
        /// The path is stored only after OK, so a cancelled dialog keeps the previous file for next
        /// time.
        /// </summary>
        private void onPreview()
        {
            OpenFileDialog dlg = new OpenFileDialog();
			if (testImportFilePath.Length > 0)
			{
				dlg.InitialDirectory = Path.GetDirectoryName(testImportFilePath);
				dlg.FileName = testImportFilePath;
			}
			if (dlg.ShowDialog(this) != DialogResult.OK) return;
            testImportFilePath = dlg.FileName;
            rec.PerformImportPreview(companyDatabase, testImportFilePath, true, this);
        }
        /// <summary>
        /// Writes PROGRAM, CODE, CAPTION and CONTENT as named values; importFile reads back the
        /// same keys.
        /// </summary>
        private void exportFile()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Αρχεία import export (*.iep)|*.rpt|Ολα τα αρχεία|*.*";
			if (dlg.ShowDialog(this) != DialogResult.OK) return;
			FastText contents = new FastText();
			contents.Set("PROGRAM", rec.Program);
			contents.Set("CODE", rec.Code);
			contents.Set("CAPTION", rec.Caption);
			contents.Set("CONTENT", rec.Content);
			contents.ToFile(dlg.FileName);
        }
        private void importFile()
        {
			OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Αρχεία import export (*.iep)|*.rpt|Ολα τα αρχεία|*.*";
			if (dlg.ShowDialog(this) != DialogResult.OK) return;
            FastText contents = new FastText();
			contents.FromFile(dlg.FileName);

            // A file counts as a layout only if CODE or CAPTION holds non-blank text; both blank
            // means rejection before the record is touched.
            if ((contents.Get("CODE", string.Empty) + " " + contents.Get("CAPTION", string.Empty)).Trim().Length == 0)
            {
                Quest.Inform("Το αρχείο αυτό δεν είναι αρχείο PerformImport PerformExport", this);
                return;
            }
            
            // Clearing first drops any previous layout; the code and program come from the file
            // only when the record had no code of its own before the import.
            string oldCode = rec.Code;
            onClearRec();
            if (oldCode.Length == 0)
            {
				rec.Program = contents.Get("PROGRAM", string.Empty);
				rec.Code = contents.Get("CODE", string.Empty);
            }
            else rec.Code = oldCode;
			rec.Caption = contents.Get("CAPTION", string.Empty);
			rec.Content = contents.Get("CONTENT", string.Empty);
        }

		/// <summary>
		/// Works only while inserting or editing. The user picks a source record by search, and its
		/// caption and content are copied.
		/// </summary>
		private void copyFrom()
		{
            if (state != ModelFormState.Inserting && state != ModelFormState.Editing) return;
            PrimaryKey primaryKey = SearchStrategy.SearchingFor(userImportExportTable, "CODE", string.Empty, this);
			if (primaryKey == null) return;
            UserImportsExportsRec rec2 = (UserImportsExportsRec)userImportExportTable.LoadRec(primaryKey);
			// A blank code becomes the source code with "-2" appended, e.g. INV gives INV-2.
			// Program is never copied, so the result stays in this form's program.
			if (rec.Code.Length == 0) rec.Code = rec2.Code + "-2";
			rec.Caption = rec2.Caption;
			rec.Content = rec2.Content;
		}

    }
    /// <summary>
    /// Schema of the stored layouts: key fields, two numeric menu flags and the CONTENT blob, plus
    /// the settings used for lookups.
    /// </summary>
    public class UserImportsExportsTable : Table
    {
        public UserImportsExportsTable(DatabaseWithTables database)
            : base(database)
        {
            name = "userImpExp";
            caption = "Imports Exports χρήστη";
            fields.Add("PROGRAM", "Πρόγραμμα", FieldType.String, 2);
            fields.Add("CODE", "Κωδικός", FieldType.String, 10);
            fields.Add("CAPTION", "Τίτλος", FieldType.String, 30);
            fields.Add("IN_IMP_MENU", "Εμφάνιση στο μενού εισαγωγών", FieldType.Numeric, 1);
            fields.Add("IN_EXP_MENU", "Εμφάνιση στο μενού εξαγωγών", FieldType.Numeric, 1);
            fields.Add("CONTENT", "Περιεχόμενο", FieldType.Blob, 1048576);
            // Unique index on PROGRAM plus CODE; RecExists and LoadRec below build their keys from
            // these same two fields.
            indexes.Add("pk", new string[] { "PROGRAM", "CODE" }, true);
            captionFieldNames = new string[] { "CAPTION" };
            // These lookup columns and the CAPTION order shape record searches on this table, such
            // as the one in copyFrom.
            lookupColumns.Add(new QuarofenGridColumn("CODE", "Κωδικός", 10));
            lookupColumns.Add(new QuarofenGridColumn("CAPTION", "Τίτλος", 30));
            lookupOrder = "CAPTION";
        }
        /// <summary>
        /// Factory used by the form's constructor; it returns the typed record so callers can cast
        /// it.
        /// </summary>
        public override object Create()
        {
            return new UserImportsExportsRec(this);
        }
        /// <summary>
        /// The program goes into the key through ToString, the same form onClearRec stores in
        /// rec.Program, so the keys compare alike.
        /// </summary>
        public bool RecExists(QuarofenProgram program, string code)
        {
            PrimaryKey primaryKey = new PrimaryKey();
            primaryKey["PROGRAM"] = program.ToString();
            primaryKey["CODE"] = code;
            return RecExists(primaryKey);
        }
        /// <summary>
        /// Typed wrapper over the base LoadRec that builds the same two-field key.
        /// </summary>
        public UserImportsExportsRec LoadRec(QuarofenProgram program, string code)
        {
            PrimaryKey primaryKey = new PrimaryKey();
            primaryKey["PROGRAM"] = program.ToString();
            primaryKey["CODE"] = code;
            return (UserImportsExportsRec)LoadRec(primaryKey);
        }
    }
}
