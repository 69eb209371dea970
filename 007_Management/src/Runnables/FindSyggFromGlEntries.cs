/*
 * Rebuilds summary records from general-ledger entries. The user picks a date range, which
 * defaults to the open year, and the background step finds entries flagged WINFLAG = '1' in that
 * range. For each entry found it reloads every entry sharing its RCODE and RCOUNT, passes that
 * group to GlLogic.GuessSyggData, and inserts whatever record comes back. Inserts are made one at
 * a time with no transaction, and the database is closed even when an exception escapes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Em;
using EvriRio;
using Gl;

namespace Management.Runnables {
    /// <summary>
    /// Προσπαθεί να ανακατασκευάσει τα συγκεντρωτικά ΚΕΠΥΟ από τις
    /// εγγραφές Γ.Λ. για το καθορισμένο εύρος ημερομηνιών, οι οποίες
    /// έχουν WINFLAG='1'
    /// </summary>
    class FindSyggFromGlEntries : RunnableBase {
        private DateTime fromDate;
        private DateTime toDate;

        public FindSyggFromGlEntries(QuarofenEnvironment environment)
            : base(environment) {
            this.caption="Εγγραφές Συγκεντρωτικών από Γ.Λ.";
            this.description="Η επιλογή αυτή μαντεύει Εγγραφές Συγκεντρωτικών ΚΕΠΥΟ από Εγγραφές της Λογιστικής.";
        }

        protected override bool onBeforeRun(Form ownerForm) {
            // The dates start at the bounds of the current year, and the dialog edits them in
            // place through ref.
            fromDate=year.FirstDate;
            toDate=year.LastDate;
            if(!Quest.GetDates("Δώστε εύρος ημερομηνίας κινήσεων",ref fromDate,ref toDate,ownerForm))
                return false;

            return true;
        }

        #region " background "
        protected override void onRunBackground() {
            GlDatabase glDb=new GlDatabase(new GlEnvironment(environment),company.Id,year);
            glDb.OpenDatabase(false);
            try {
                // Both ends of the range are inclusive. Dates go through the driver's FormatDate
                // so each literal matches the database's syntax.
                string cond="WINFLAG = '1'"+" AND RDATE >= "+glDb.Driver.FormatDate(fromDate)+" AND RDATE <= "+glDb.Driver.FormatDate(toDate);
                List<PrimaryKey> ids=glDb.Entries.LoadIdentities(cond,null);
                for(int i1=0;i1<ids.Count;i1++) {
                    // With no matching entries the loop body never runs, so there is no division
                    // by zero.
                    worker.ReportProgress(i1*100/ids.Count);
                    PrimaryKey id=ids[i1];
                    // Lines are grouped by the RCODE and RCOUNT of the found key. RCODE is escaped
                    // with FormatString, and RCOUNT is inserted as an integer.
                    string cond2="RCODE = "+glDb.Driver.FormatString(Cv.ToString(id["RCODE"]))+" AND RCOUNT = "+Cv.ToInteger(id["RCOUNT"]);
                    var entries=new List<EntryRec>();
                    glDb.Entries.LoadMany(cond2,null,null,entries,0);
                    if(entries.Count==0)
                        continue;
                    EntryRec firstEntry=entries[0];
                    // The first loaded line supplies the date and document. A null result means no
                    // summary could be derived, and the group is skipped.
                    SyggRec sygg=GlLogic.GuessSyggData(glDb,entries,firstEntry.Date,firstEntry.Parastatiko);
                    if(sygg!=null)
                        sygg.Insert();
                }
            } finally {
                glDb.CloseDatabase();
            }
        }
        #endregion
    }
}
