using System.Collections.Generic;
using EvriRio;

namespace Em {
    /// <summary>
    /// Βασική κλάση για τις εγγραφές με γραμμές
    /// </summary>
    public class MasterDetailMasterRec : Record {

        public MasterDetailMasterRec(Table table) : base(table) { }

        public ModelList Lines {
            get {
                return this.RelatedModelList("Lines");
            }
        }


        /// <summary>
        /// Εκκαθαρίζει τη λίστα γραμμών του παραστατικού
        /// </summary>
        public virtual void ClearLines() {
            // Creates the list on first use, so callers can clear lines on a record that never
            // loaded any.
            if (!this.PropertyExists("Lines")) {
                this["Lines"] = new ModelList();
            }

            this.RelatedModelList("Lines").Clear();
        }

        /// <summary>
        /// Επιστρέφει το όνομα του πίνακα των γραμμών του παραστατικού
        /// </summary>
        protected virtual string onGetLinesTableName() {
            return string.Empty;
        }

        /// <summary>
        /// Επιστρέφει το φίλτρο που παίρνει τις γραμμές του παραστατικού
        /// </summary>
        protected virtual string onGetLinesFilter() {
            return string.Empty;
        }


        /// <summary>
        /// Διαβάζει τις γραμμές του παραστατικού
        /// </summary>
        public virtual void LoadLines() {
            var linesTableName = this.onGetLinesTableName();
            // A record type without a lines table, or with no filter, loads nothing and leaves any
            // existing Lines untouched.
            if (linesTableName == null  || linesTableName.Length == 0) {
                return; 
            }

            var filter = this.onGetLinesFilter();
            if (filter == null || filter.Length == 0) {
                return;
            }

            this.onBeforeLoadLines();

            var linesTable = ((EmDatabase)this.table.Database).GetTable(linesTableName);
            // The query runs before the current list is cleared, so a failing load leaves the
            // previous lines in place.
            ModelList modelList = linesTable.LoadMany(filter, string.Empty, string.Empty);

            if (this.PropertyExists("Lines")) {
                this.RelatedModelList("Lines").Clear();
            }
            else {
                this["Lines"] = new ModelList();
            }

            this.RelatedModelList("Lines").AddRange(modelList);

            this.onAfterLoadLines();
        }


        /// <summary>
        /// Αποθηκεύει τις γραμμές του παραστατικού
        /// </summary>
        public virtual void InsertLines() {
            var linesTableName = this.onGetLinesTableName();
            if (linesTableName == null || linesTableName.Length == 0) {
                return;
            }

            this.onBeforeInsertLines();

            var linesTable = ((EmDatabase)this.table.Database).GetTable(linesTableName);
            // Lines are numbered from 1 in list order, overwriting any earlier numbers.
            var lineNo = 1;
            // Lines are only inserted, never updated; saving an existing document means deleting
            // its lines first or the inserts collide with stored rows.
            foreach (Record lineRecord in this.RelatedModelList("Lines")) {
                this.onSetLineInheritedFields(lineRecord, lineNo);
                lineRecord.Insert();
                lineNo += 1;
            }

            this.onAfterInsertLines();
        }


        /// <summary>
        /// Ενημερώνει τα κληρονομούμενα πεδία στις γραμμές προς εισαγωγή
        /// </summary>
        /// <param name="rec">Εγγραφή γραμμής</param>
        protected virtual void onSetLineInheritedFields(Record rec, int lineNo) {
        }

        /// <summary>
        /// Διαγράφει τις γραμμές του παραστατικού
        /// </summary>
        public virtual void DeleteLines() {
            var linesTableName = this.onGetLinesTableName();
            if (linesTableName == null || linesTableName.Length == 0) {
                return;
            }

            var filter = this.onGetLinesFilter();
            if (filter == null || filter.Length == 0) {
                return;
            }

            this.onBeforeDeleteLines();
            
            var linesTable = ((EmDatabase)this.table.Database).GetTable(linesTableName);

            // All stored lines that match the filter are removed in one call, while the in-memory
            // Lines list is kept.
            linesTable.MassDelete(filter);

            this.onAfterDeleteLines();
        }

        /// <summary>
        /// Εκτελείται πριν την εκκαθάριση των γραμμών
        /// </summary>
        protected virtual void onBeforeClearLines() { }

        /// <summary>
        /// Εκτελείται μετά την εκκαθάριση των γραμμών
        /// </summary>
        protected virtual void onAfterClearLines() { }

        /// <summary>
        /// Εκτελείται πριν την φόρτωση των Line
        /// </summary>
        protected virtual void onBeforeLoadLines() { }

        /// <summary>
        /// Εκτελείται μετά την φόρτωση των Line
        /// </summary>
        protected virtual void onAfterLoadLines() { }

        /// <summary>
        /// Εκτελείται πριν την αποθήκευση των Lines
        /// </summary>
        protected virtual void onBeforeInsertLines() { }

        /// <summary>
        /// Εκτελείται μετά την αποθήκευση των Lines
        /// </summary>
        protected virtual void onAfterInsertLines() { }

        /// <summary>
        /// Εκτελείται πριν την διαγραφή των Lines
        /// </summary>
        protected virtual void onBeforeDeleteLines() { }

        /// <summary>
        /// Εκτελείται μετά την διαγραφή των Lines
        /// </summary>
        protected virtual void onAfterDeleteLines() { }

        public override FastText ToFastText() {
            var ft = base.ToFastText();

            // Lines are serialised only when the property exists, and only entries that are
            // ModelBase; other IModel entries are dropped.
            if (this.PropertyExists("Lines")) {
                var fltLines = new FastTextCollection();
                foreach (IModel line in this.RelatedModelList("Lines")) {
                    if (line is ModelBase) {
                        fltLines.Add(((ModelBase)line).ToFastText());
                    }
                }

                ft.Set("Lines", fltLines);
            }

            return ft;
        }


        /// <summary>
        /// Διαβάζει την εγγραφή και τις γραμμές της από fast text
        /// </summary>
        public override void FromFastText(FastText ft) {
            base.FromFastText(ft);

            Table linesTable = null;
            var linesTableName = this.onGetLinesTableName();

            if (linesTableName != null && linesTableName.Length > 0) {
                linesTable = this.table.Database.GetTable(linesTableName);
            }

            if (linesTable != null) {
                // The null check on the list relies on RelatedModelList returning null for a
                // missing property, unlike ClearLines and LoadLines, which test with
                // PropertyExists.
                if (this.RelatedModelList("Lines") == null) {
                    this["Lines"] = new ModelList();
                }

                this.RelatedModelList("Lines").Clear();

                // Each serialised line becomes a fresh record from the lines table's factory, so
                // the line type always follows onGetLinesTableName.
                foreach (FastText ftLine in ft.GetCollection("Lines")) {
                    var line = (Record)linesTable.Create();
                    line.FromFastText(ftLine);
                    this.RelatedModelList("Lines").Add(line);
                }
            }
        }
    }
}
