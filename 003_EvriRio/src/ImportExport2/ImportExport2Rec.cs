/*
 * Represents one stored import/export definition as a table record. A few properties map directly
 * onto database fields, while the remaining settings and the column list are packed into the
 * CONTENT field as one FastText text. Load and clear hooks unpack CONTENT into the public fields
 * and the column list, and insert and update hooks pack them back before writing. RunExport and
 * RunImport build a database driver and a file driver from these settings and connect them through
 * events. Rows flow from the database to the file on export, and from the file to the database on
 * import.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvriRio.ImportExport2
{
    public class ImportExport2Rec : Record
    {
        public string MasterTableName;
        public string RelatedTableRelationName;
        public string Table1Filter;
        public string Table2Filter;
        public string Table1Order;
        public string Table2Order;
        public string ArtablInvCodePinCode;
        public bool InsertNotFoundRecords;
        public bool UpdateFoundRecords;
        public string FileDriverName;

        /// <summary>
        /// Created only by unserializeData, so Columns and serializeData depend on a load or clear
        /// having run first; until then it is null.
        /// </summary>
        private List<ImportExport2Column> columns;
        /// <summary>
        /// Set by RunExport or RunImport and read by the event handlers, which is why the drivers
        /// are kept as fields rather than locals.
        /// </summary>
        private ImportExportDatabaseDriver runtime_dbDriver;
        private ImportExportFileDriverBase runtime_fileDriver;

        public ImportExport2Rec(Table table) : base(table)
        {
        }

        /// <summary>
        /// PROGRAM (20,XX) PROGRAM NUMBERS INDEXED
        /// </summary>
        public string Program 
        { 
            get { return strField("PROGRAM"); } 
            set { setField("PROGRAM", value); } 
        }
        /// <summary>
        /// CODE (30,X) ALPHANUMERIC CODE
        /// </summary>
        public string Code 
        { 
            get { return strField("CODE"); } 
            set { setField("CODE", value); } 
        }
        /// <summary>
        /// CAPTION (30,X) CAPTION
        /// </summary>
        public string Caption 
        { 
            get { return strField("CAPTION"); } 
            set { setField("CAPTION", value); } 
        }
        /// <summary>
        /// IN_IMP_MENU  (01,B) IN IMPORTS MENU
        /// </summary>
        public bool InImportsMenu 
        { 
            // Stored as an integer flag: any nonzero value reads as true, and the setter writes 1
            // or 0.
            get { return intField("IN_IMP_MENU") != 0; } 
            set { setField("IN_IMP_MENU", value?1:0); } 
        }
        /// <summary>
        /// IN_EXP_MENU  (01,B) IN EXPORTS MENU
        /// </summary>
        public bool InExportsMenu 
        { 
            get { return intField("IN_EXP_MENU") != 0; } 
            set { setField("IN_EXP_MENU", value?1:0); } 
        }
        /// <summary>
        /// CONTENT (5000,X) 
        /// </summary>
        public string Content 
        { 
            get { return strField("CONTENT"); } 
            set { setField("CONTENT", value); } 
        }
        /// <summary>
        /// Columns of the import/export.
        /// </summary>
        public List<ImportExport2Column> Columns
        {
            get
            {
                return columns;
            }
        }
        public void RunExport(string filePath, Form ownerForm)
        {
            runtime_dbDriver = new ImportExportDatabaseDriver(this);
            runtime_fileDriver = ImportExportFileDriverBase.CreateDriver(FileDriverName, this);
            // The handler must be attached before RetrieveRecords runs, since each batch of master
            // and related values reaches the file driver only through this event.
            runtime_dbDriver.RecordsAvailable += new ImportExportDatabaseRecordsAvailableHandler(runtime_dbDriver_RecordsAvailable);

            // BeginExport is called before any row can arrive and EndExport only after retrieval
            // returns, so every row written by the handler falls between them.
            runtime_fileDriver.BeginExport(filePath);
            runtime_dbDriver.RetrieveRecords(ownerForm);
            runtime_fileDriver.EndExport();
        }

        void runtime_dbDriver_RecordsAvailable(IModel masterTableValues, IModel relatedTableValues)
        {
            runtime_fileDriver.ExrportRow(masterTableValues, relatedTableValues);
        }

        public void RunImport(string filePath, Form ownerForm)
        {
            runtime_fileDriver = ImportExportFileDriverBase.CreateDriver(FileDriverName, this);
            runtime_dbDriver = new ImportExportDatabaseDriver(this);
            // Each master value set read from the file, together with its related rows, reaches
            // the database only through this handler.
            runtime_fileDriver.ImportDataAvailable += new ImportExportStrategyDataAvailableHandler(runtime_fileDriver_ImportDataAvailable);
            runtime_fileDriver.Import(filePath, ownerForm);
        }

        void runtime_fileDriver_ImportDataAvailable(IModel masterTableValues, ModelList relatedTableRows)
        {
            runtime_dbDriver.PersistRecordSet(masterTableValues, relatedTableRows);
        }
        

        /// <summary>
        /// Rebuilds the public settings and the column list from CONTENT after a clear, so
        /// in-memory values match the cleared record.
        /// </summary>
        protected override void onAfterClear()
        {
            unserializeData();
        }

        protected override void onAfterLoad()
        {
            unserializeData();
        }

        /// <summary>
        /// Packing before both insert and update keeps CONTENT in step with the public fields;
        /// changes to those fields are not stored unless one of these hooks runs before saving.
        /// </summary>
        protected override void onBeforeInsert()
        {
            serializeData();
        }

        protected override void onBeforeUpdate()
        {
            serializeData();
        }

        /// <summary>
        /// Saves <see cref="Columns"/> using FastText format.
        /// </summary>
        private void serializeData()
        {
            FastText ft = new FastText();
            
            ft.Set("MasterTableName", this.MasterTableName);
            ft.Set("RelatedTableRelationName", this.RelatedTableRelationName);
            ft.Set("Table1Filter", this.Table1Filter);
            ft.Set("Table1Order", this.Table1Order);
            ft.Set("Table2Filter", this.Table2Filter);
            ft.Set("Table2Order", this.Table2Order);
            ft.Set("ArtablInvCodePinCode", this.ArtablInvCodePinCode);
            ft.Set("InsertNotFoundRecords", InsertNotFoundRecords);
            ft.Set("UpdateFoundRecords", UpdateFoundRecords);
            ft.Set("FileDriverName", this.FileDriverName);

            // Each column becomes its own FastText, stored in a nested collection under the key
            // columns, which unserializeData reads back with GetCollection.
            FastTextCollection list = new FastTextCollection();
            foreach (ImportExport2Column col in columns)
            {
                list.Add(col.ToFastText());
            }
            ft.Set("columns", list);
            this.Content = ft.Serialize();
        }

        /// <summary>
        /// Loads <see cref="Columns"/> using FastText format.
        /// </summary>
        private void unserializeData()
        {
            FastText ft = new FastText();
            ft.Unserialize(this.Content);
            this.MasterTableName = ft.Get("MasterTableName", string.Empty);
            this.RelatedTableRelationName = ft.Get("RelatedTableRelationName", string.Empty);
            this.Table1Filter = ft.Get("Table1Filter", string.Empty);
            this.Table1Order = ft.Get("Table1Order", string.Empty);
            this.Table2Filter = ft.Get("Table2Filter", string.Empty);
            this.Table2Order = ft.Get("Table2Order", string.Empty);
            this.ArtablInvCodePinCode = ft.Get("ArtablInvCodePinCode",string.Empty);
            this.InsertNotFoundRecords = ft.Get("InsertNotFoundRecords", false);
            this.UpdateFoundRecords = ft.Get("UpdateFoundRecords", false);
            this.FileDriverName = ft.Get("FileDriverName", string.Empty);

            // A new list replaces the old one on each load, so columns added in memory but not
            // saved are discarded.
            this.columns = new List<ImportExport2Column>();
            foreach (FastText item in ft.GetCollection("columns"))
            {
                ImportExport2Column col = new ImportExport2Column();
                col.FromFastText(item);
                this.columns.Add(col);
            }
        }


        
    }
}
