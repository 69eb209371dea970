/*
 * Keeps a user-defined fixed-width text import or export layout as a database record, and runs it
 * against a table. The layout settings and its ImportExportColumn list are packed into the CONTENT
 * field as FastText. The load and clear hooks unpack CONTENT into separate fields and the Columns
 * list, and the insert and update hooks pack them back before saving. Export writes one line per
 * filtered, ordered record, built column by column. Import can preview the first lines, then
 * parses every line and inserts or updates a record by primary key, all in one transaction. Both
 * runs keep their inputs in private fields for the background worker callbacks, and report a count
 * in AffectedRecords.
 */
using System;
using System.Text;

namespace EvriRio
{
	public class UserImportsExportsRec : Record
	{
        /// <summary>
        /// Set by PerformExport, PerformImportPreview and PerformImport before any work starts; the
        /// worker callbacks read these instead of receiving parameters.
        /// </summary>
        private string runTimeFilePath;
        private IModel runTimeFilterAnswers;
        private DatabaseWithTables runTimeDatabase;

        /// <summary>
        /// Reset to zero at the start of each export, preview or import, and raised once per
        /// written, inserted or updated record; the finish message shows it.
        /// </summary>
        public int AffectedRecords;

		public UserImportsExportsRec(Table table)
			: base(table)
		{
			this.Clear();
		}



		public string Program
		{
			get
			{
				return strField("PROGRAM");
			}
			set
			{
				setField("PROGRAM", value);
			}
		}

		public string Code
		{
			get
			{
				return strField("CODE");
			}
			set
			{
				setField("CODE", value);
			}
		}

		public string Caption
		{
			get
			{
				return strField("CAPTION");
			}
			set
			{
				setField("CAPTION", value);
			}
		}

		public bool InImportsMenu
		{
			get
			{
				// Any positive value reads as true; the setter writes 1 or 0.
				return intField("IN_IMP_MENU") > 0;
			}
			set
			{
				setField("IN_IMP_MENU", value ? 1 : 0);
			}
		}

		public bool InExportsMenu
		{
			get
			{
				return intField("IN_EXP_MENU") > 0;
			}
			set
			{
				setField("IN_EXP_MENU", value ? 1 : 0);
			}
		}

		public string Content
		{
			get
			{
				return Cv.ToString(blobField("CONTENT"));
			}
			set
			{
				setField("CONTENT", value);
			}
		}

        /// <summary>
        /// Unpacking after a clear and after a load keeps the layout properties and Columns in step
        /// with whatever CONTENT now holds.
        /// </summary>
        override protected void onAfterClear()
        {
            base.onAfterClear();
            extractContentField();
        }

        override protected void onAfterLoad()
        {
            base.onAfterLoad();
            extractContentField();
        }

        /// <summary>
        /// Packing runs before the base insert or update, so changes made through TableName,
        /// Columns and the other layout properties reach CONTENT before it is written.
        /// </summary>
        override protected void onBeforeInsert()
        {
            updateContentField();
            base.onBeforeInsert();
        }

        override protected void onBeforeUpdate()
        {
            updateContentField();
            base.onBeforeUpdate();
        }

        private void extractContentField()
        {
			FastText ft = new FastText();
			ft.Unserialize(this.Content);

			this.TableName = ft.Get("TableName", string.Empty);
			this.Order = ft.Get("Order", string.Empty);
			this.Filter = ft.Get("Filter", string.Empty);
			this.BlankTopLines = ft.Get("BlankTopLines", 0);
			this.FieldNamesFirstLine = ft.Get("FieldNamesFirstLine", false);
			this.CreateRecIfNotExist = ft.Get("CreateRecIfNotExist", false);
			this.UpdateRecIfExists = ft.Get("UpdateRecIfExists", false);
			this.TextFileEncoding = ft.Get("TextFileEncoding", string.Empty);

            // Columns is created when missing and cleared before filling, so unpacking twice does
            // not duplicate columns.
            if (this.Columns == null)
                this.Columns = new ModelList();
            
            this.Columns.Clear();

            FastTextCollection collection = ft.GetCollection("Columns");
			// Columns are rebuilt in their saved order, which is their left-to-right order on a
			// line.
			foreach (FastText col in collection)
			{
				ImportExportColumn model = new ImportExportColumn();
				model.FromFastText(col);
				this.Columns.Add(model);
			}
        }

		private void updateContentField()
		{
			FastText ft = new FastText();
			ft.Set("TableName", this.TableName);
			ft.Set("Order", this.Order);
			ft.Set("Filter", this.Filter);
			ft.Set("BlankTopLines", this.BlankTopLines);
			ft.Set("FieldNamesFirstLine", this.FieldNamesFirstLine);
			ft.Set("CreateRecIfNotExist", this.CreateRecIfNotExist);
			ft.Set("UpdateRecIfExists", this.UpdateRecIfExists);
			ft.Set("TextFileEncoding", this.TextFileEncoding);


            FastTextCollection collection = new FastTextCollection();
			foreach (ImportExportColumn col in this.Columns)
			{
				collection.Add(col.ToFastText());
			}
			// The column list is nested under "Columns" as a FastText collection, which
			// extractContentField reads back with GetCollection.
			ft.Set("Columns", collection );
			
            this.Content = ft.Serialize();
		}

		public string TableName
		{
			get
			{
				return strField("TABLENAME");
			}
			set
			{
				setField("TABLENAME", value);
			}
		}

		public string Order
		{
			get
			{
				return strField("ORDER");
			}
			set
			{
				setField("ORDER", value);
			}
		}

		public string Filter
		{
			get
			{
				return strField("FILTER");
			}
			set
			{
				setField("FILTER", value);
			}
		}

		public int BlankTopLines
		{
			get
			{
				return intField("BLANK_TOP_LINES");
			}
			set
			{
				setField("BLANK_TOP_LINES", value);
			}
		}

		public bool FieldNamesFirstLine
		{
			get
			{
				return boolField("FIELD_NAMES_FIRST_LINE");
			}
			set
			{
				// True is stored as "N" and false as "O", the same letters
				// SysParamsEditsRec.EditSet writes for allowed and not allowed.
				setField("FIELD_NAMES_FIRST_LINE", value ? "N" : "O");
			}
		}

		public bool CreateRecIfNotExist
		{
			get
			{
				return boolField("CREATE_REC_IF_NOT_EXIST");
			}
			set
			{
				setField("CREATE_REC_IF_NOT_EXIST", value ? "N" : "O");
			}
		}

		public bool UpdateRecIfExists
		{
			get
			{
				return boolField("UPDATE_REC_IF_EXISTS");
			}
			set
			{
				setField("UPDATE_REC_IF_EXISTS", value ? "N" : "O");
			}
		}

		public string TextFileEncoding
		{
			get
			{
				return strField("TEXTFILE_ENCODING");
			}
			set
			{
				setField("TEXTFILE_ENCODING", value);
			}
		}

		/// <summary>
		/// Backed by a related model list named "columns"; packing and unpacking are what tie it to
		/// CONTENT.
		/// </summary>
		public ModelList Columns
		{
			get
			{
				return RelatedModelList("columns");
			}
			set
			{
				this["columns"] = value;
			}
		}
			
			
	
        
        // ----------------------- EXPORT -------------------------------
        public ReportQuestionCollection GetQuestions(DatabaseWithTables database)
        {
            ReportQuestionCollection qc = new ReportQuestionCollection();

			// With no filter, or when TableName names no table in the database, an empty
			// collection comes back and no questions are asked.
			if (this.Filter.Length > 0)
			{
				Table table = database.GetTable(this.TableName);
                if (table != null)
                {
                    FieldsExpression fe = new FieldsExpression(table);
                    fe.FromValuesCompactString(this.Filter);
                    qc = fe.GetFilterQuestions();
                }
			}

			return qc;
		}


        /// <summary>
        /// userFilterAnswers supplies the answers from which the worker builds the filter
        /// conditions, so it should answer the questions from GetQuestions.
        /// </summary>
        public void PerformExport(DatabaseWithTables database, string textFilePath, System.Windows.Forms.Form ownerForm, IModel userFilterAnswers )
        {
            this.runTimeDatabase = database;
            this.runTimeFilePath = textFilePath;
            this.runTimeFilterAnswers = userFilterAnswers;


            try
            {
                // Runs bg_export with a progress display; an exception that reaches the catch
                // below is shown as a message instead of being rethrown, and the success message
                // is skipped.
                Quest.Progress("Εξαγωγή δεδομένων", bg_export, null, ownerForm);

                Quest.Inform(
                    ("Η διαδικασία ολοκληρώθηκε." + Environment.NewLine 
                    + "Εξάχθηκαν " + AffectedRecords + " εγγραφές στο αρχείο" + Environment.NewLine 
                    + runTimeFilePath),
                    ownerForm
                    );
            }
            catch (Exception e)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:" + Environment.NewLine + e.Message, ownerForm);

            }
        }


        private void bg_export(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker bgWorker = (System.ComponentModel.BackgroundWorker)sender;

            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            // An empty TextFileEncoding means UTF-8; otherwise the name goes to
            // Encoding.GetEncoding, which throws for a name it does not know.
            if (this.TextFileEncoding != null && this.TextFileEncoding.Length > 0)
                enc = System.Text.Encoding.GetEncoding(this.TextFileEncoding);

            // The target file is overwritten, not appended to.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(this.runTimeFilePath, false, enc);



            // Load table records
            Table table = runTimeDatabase.GetTable(this.TableName);

            FieldsExpression fe1 = new FieldsExpression(table);
            fe1.FromValuesCompactString(this.Filter);
            // The stored compact filter plus the user's answers becomes a list of conditions
            // joined with AND; an empty list gives an empty filter string.
            string filter = SqlSyntax.And(fe1.CreateFilterConditions(table.Database.Driver, runTimeFilterAnswers));

            FieldsExpression fe2 = new FieldsExpression(table);
            fe2.FromSequenceCompactString(this.Order);
            // The stored compact order becomes ORDER BY parts joined with commas.
            string order = SqlSyntax.Join(fe2.CreateOrderBys());

            ModelList modelList = table.LoadMany(filter, order);



            // Export
            StringBuilder sb = new StringBuilder();

            // Blank lines and the optional header come first, matching what
            // openAndPrepareImportFile skips when the same layout imports the file.
            for (int i = 0; i < this.BlankTopLines; i++)
                sw.WriteLine(string.Empty);

            if (this.FieldNamesFirstLine)
            {
                sb.Length = 0;
                foreach (ImportExportColumn col in this.Columns)
                    sb.Append(col.GenerateFieldName());

                sw.WriteLine(sb.ToString());
            }


            Record rec;
            AffectedRecords = 0;
            for (int i = 0; i < modelList.Count; i++)
            {
                // Progress is the share of records already written: record index 5 of 20 reports
                // 25.
                bgWorker.ReportProgress(i * 100 / modelList.Count);

                rec = (Record)modelList[i];
                sb.Length = 0;
                // Tokens are joined with no separator, and each is padded or cut to its
                // ColumnWidth, so positions on the line follow from the widths alone.
                foreach (ImportExportColumn col in this.Columns)
                {
                    string strToken = col.GenerateToken(rec);
                    sb.Append(strToken);
                }

                sw.WriteLine(sb.ToString());
                AffectedRecords++;

            }

            sw.Close();

        }




        // ----------------------- IMPORT -------------------------------
        public bool PerformImportPreview(DatabaseWithTables database, string textFilePath, bool forTestingPurposes, System.Windows.Forms.Form ownerForm)
        {
            this.runTimeDatabase = database;
            this.runTimeFilePath = textFilePath;

            // The preview shows the file path and a read-only grid of parsed lines, and returns
            // true only when the dialog ends with OK.
            QuarofenForm form = new QuarofenForm();
            form.Text = "Προεπισκόπιση";

            form.Say(2, 1, "Παρακαλούμε επιβεβαιώστε την ορθότητα των δεδομένων, όπως αυτά διαβάστηκαν από το αρχείο");
            form.Say(3, 1, "Πατήστε ΟΚ για εκτέλεση της εργασίας, Ακυρο για διακοπή της");

            form.Line(5, 1, 100);

            form.Say(6, 1, "Αρχείο" );
            form.Show(6, 10, 91, "FILEPATH");

            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            foreach (ImportExportColumn col in Columns)
            {
                // Unnamed filler columns are hidden unless forTestingPurposes is set; then every
                // column is shown, plus the unparsed rest of each line.
                if (forTestingPurposes || col.FieldName.Length > 0)
                {
                    // A column is shown right-aligned as a number when DecimalDigits is anything
                    // but 0, including -1, or when DecimalPoint is not empty.
                    bool isNumeric = col.DecimalDigits != 0 || col.DecimalPoint.Length > 0;
        
                    columns.Add(new QuarofenGridColumn(
                            col.FieldName, col.FieldName, 
                            col.ColumnWidth, col.DecimalDigits,
                            isNumeric ? System.Windows.Forms.HorizontalAlignment.Right : System.Windows.Forms.HorizontalAlignment.Left,
                            null
                        ));
                }
            }

            if (forTestingPurposes)
                columns.Add(new QuarofenGridColumn("#rest", "Υπόλοιπο γραμμής", 90, -1, System.Windows.Forms.HorizontalAlignment.Left, null));


            QuarofenGrid bind = form.Grid(8, 1, 15, 100, "Lines", columns, ModelBase.DefaultFactory);
            bind.ReadOnly = true;

            form.ShowMenu(new string[] { "OK", "Ακύρωση" });


            IModel userAnswers = new ModelBase();
            userAnswers["FILEPATH"] = textFilePath;
            // Only the first 15 lines after the skipped top lines are parsed for the grid.
            userAnswers["Lines"] = loadSomeHashesFromTextFile(15, forTestingPurposes);

            form.Bind(userAnswers);
            return form.ShowDialog(ownerForm) == System.Windows.Forms.DialogResult.OK;
        }


        private ModelList loadSomeHashesFromTextFile(int howMany, bool forTestingPurposes)
        {
            // Opening through openAndPrepareImportFile skips the same top lines as the real
            // import, so the preview matches what would be imported.
            System.IO.StreamReader sr = openAndPrepareImportFile();
            Table table = runTimeDatabase.GetTable(this.TableName);
            ModelList list = new ModelList();
            
            AffectedRecords = 0;
            
            string line;
            int count = 0; // how many records were added to list
            while ((line = sr.ReadLine()) != null)
            {
                // A new record of the target table gives ParseToken the field types to convert by;
                // these records are only listed, never saved.
                Record rec = (Record)table.Create();
                int start = 0;
                foreach (ImportExportColumn col in Columns)
                {
                    col.ParseToken(line, ref start, rec);
                }

                if (forTestingPurposes)
                    rec["#rest"] = QuarofenStr.SubStr(line, start, 100);

                list.Add(rec);

                count++;
                // Empty lines are parsed and counted here as well.
                if (count >= howMany)
                    break;
            }
            
            sr.Close();

            return list;
        }




        public void PerformImport(DatabaseWithTables database, string textFilePath, System.Windows.Forms.Form ownerForm)
        {
            this.runTimeDatabase = database;
            this.runTimeFilePath = textFilePath;
          
            try
            {
                // Runs bg_import with a progress display; a failure has already been rolled back
                // by the worker and is only reported here.
                Quest.Progress("Εισαγωγή δεδομένων", bg_import, null, ownerForm);

                Quest.Inform(
                    ("Η διαδικασία ολοκληρώθηκε." + Environment.NewLine 
                    + "Εισήχθησαν " + AffectedRecords + " εγγραφές από το το αρχείο" + Environment.NewLine 
                    + runTimeFilePath),
                    ownerForm
                    );
            }
            catch (Exception e)
            {
                Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:" + Environment.NewLine + e.Message, ownerForm);

            }
        }



        private void bg_import(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker bgWorker = (System.ComponentModel.BackgroundWorker)sender;
            System.IO.StreamReader sr = openAndPrepareImportFile();
            Table table = runTimeDatabase.GetTable(this.TableName);

            AffectedRecords = 0;

            // Every line shares one transaction: any exception rolls back all inserts and updates
            // from this file and is rethrown to PerformImport.
            runTimeDatabase.Driver.BeginTransaction();

            try
            {

                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Progress comes from the underlying stream position, which StreamReader
                    // advances in buffered blocks, so it moves in steps: position 500 of a
                    // 1000-byte file reports 50.
                    int progress = (int)(sr.BaseStream.Position * 100 / sr.BaseStream.Length);
                    bgWorker.ReportProgress(progress);

                    // Empty lines are skipped and not counted.
                    if (line == null || line.Length == 0)
                        continue;

                    this.importLine(table, line);
                }

                runTimeDatabase.Driver.CommitTransaction();
            }
            catch (Exception error)
            {
                runTimeDatabase.Driver.RollbackTransaction();
                throw error;
            }

            sr.Close();
        }

        private System.IO.StreamReader openAndPrepareImportFile()
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            if (this.TextFileEncoding != null && this.TextFileEncoding.Length > 0)
                enc = System.Text.Encoding.GetEncoding(this.TextFileEncoding);

            System.IO.StreamReader sr = new System.IO.StreamReader(this.runTimeFilePath, enc);
            // BlankTopLines lines are skipped first, then one header line if FieldNamesFirstLine
            // is set, matching what bg_export writes.
            for (int i = 0; i < this.BlankTopLines; i++)
                sr.ReadLine();

            if (this.FieldNamesFirstLine)
                sr.ReadLine();

            // The caller owns the returned reader and closes it.
            return sr;

        }

        private void importLine(Table table, string line)
        {
            // The line is first parsed into a new record, which gives the primary key values to
            // look up.
            Record rec = (Record)table.Create();
            
            int start = 0;
            foreach (ImportExportColumn col in this.Columns)
                col.ParseToken(line, ref start, rec);

            PrimaryKey pk = new PrimaryKey();
            foreach (string fieldName in table.IdFieldNames)
                pk[fieldName] = rec[fieldName];


            Record recExistant = table.LoadRec(pk);
            if (recExistant != null)
            {
                // An existing row is changed only when UpdateRecIfExists is set; the line is
                // parsed again onto the loaded record, so fields that no column names keep their
                // stored values. Otherwise the line is ignored.
                if (this.UpdateRecIfExists)
                {
                    start = 0;
                    foreach (ImportExportColumn col in this.Columns)
                        col.ParseToken(line, ref start, recExistant);

                    recExistant.Update();
                    AffectedRecords++;
                }
            }
            else
            if (recExistant == null && this.CreateRecIfNotExist)
            {
                // A row is inserted only when CreateRecIfNotExist is set, and the record parsed
                // above is the one inserted, so fields that no column fills keep the values it was
                // created with.
                rec.Insert();

                AffectedRecords++;
            }
        }
	}
}
