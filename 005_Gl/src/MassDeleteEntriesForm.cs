/*
 * Deletes, as a batch, the temporary accounting entries of one entry-type code within a range of
 * entry numbers. OnShown builds the prompts and binds formModel to them. On commit, doMassDelete
 * validates the input, builds del_criteria, counts the matches, asks for confirmation and then
 * runs bgEraser behind a progress dialog. bgEraser depends on glCodeRec and del_criteria being set
 * first by doMassDelete, and the warnings it collects are shown after it finishes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using EvriRio;

namespace Gl
{
    public class MassDeleteEntriesForm : QuarofenForm
    {
        GlDatabase database;
        GltablRec glCodeRec;
        /// <summary>
        /// Holds the answers under RCODE, FROM-RCOUNT and TO-RCOUNT.
        /// </summary>
        IModel formModel = new ModelBase();

        List<string> warnings;
        string del_criteria = string.Empty;

        public MassDeleteEntriesForm(GlDatabase database)
        {
            this.database = database;

            this.Text = "Ομαδική διαγραφή εγγραφών";
            SetSize(10, 80);
        }

        protected override void OnShown(EventArgs e)
        {
            ReportQuestionCollection questions = new ReportQuestionCollection();
            questions.AskLookup("Κωδικός εγγραφής", "RCODE", 4, database.Gltabl, "PA_CODE", "PIN_CODE = 'LOG'", "PA_DESCR");
            questions.Gap();
            // The range is inclusive at both ends and both bounds default to 0, which matches only
            // rcount 0.
            questions.AskInt("Από Α/Α εγγραφής", "FROM-RCOUNT", 8, 0);
            questions.AskInt("Εως Α/Α εγγραφής", "TO-RCOUNT", 8, 0);
            questions.DoSaysAndGets(this, 1);
            questions.PrepareVariables(formModel);
            Bind(formModel);
        }

        protected override void onCommit()
        {
            doMassDelete();
            // The form closes even when doMassDelete stops early with a message.
            Close();
        }

        void doMassDelete()
        {
            string rcode = Cv.ToString(formModel["RCODE"]);
        
            if(rcode.Length == 0)
            {
                Quest.Inform("Δεν δόθηκε κωδικός εγγραφής", this, null);
                return;
            }

            int fromCount = Cv.ToInteger(formModel["FROM-RCOUNT"]);
            int toCount = Cv.ToInteger(formModel["TO-RCOUNT"]);

            // The loaded entry-type record is kept in a field because bgEraser passes it when
            // posting each line.
            glCodeRec = (GltablRec)database.Gltabl.EntryTypes.LoadRec(rcode);
            if(glCodeRec == null)
            {
                Quest.Inform("Ο κωδικός εγγραφής \"" + rcode + "\" δεν βρέθηκε", this, null);
                return;
            }

            // Limits the delete to entries with permnum 0 and winflag '1'. For example, from 5 to
            // 8 selects rcount 5, 6, 7 and 8, while a from greater than to matches nothing and
            // hits the count check below.
            del_criteria = "rcode = " + database.Driver.FormatString(rcode)
                + " AND permnum = 0 " // Δεν πειράζoυμε μόνιμες εγγραφές
                + " AND rcount >= " + fromCount.ToString()
                + " AND rcount <= " + toCount.ToString()
                + " AND winflag = '1'"; // Οπωσδηποτε αγνοούμε άρθρα γεφύρωσης !!

            int count = database.Entries.Count(del_criteria);

            if(count == 0)
            {
                Quest.Inform("Δεν βρέθηκαν εγγραφές που να πληρούν τα κριτήρια", this, null);
                return;
            }

            if (!Quest.Confirm("Βρέθηκαν και θα διαγραφούν " + count.ToString() + " προσωρινές εγγραφές.\r\nΕίστε σίγουρος;", this)) return;

            // Blocks until bgEraser finishes; after that, warnings holds any messages it
            // collected.
            Quest.Progress("Διαγραφή εγγραφών...", bgEraser, null, this);

            if (warnings != null && warnings.Count > 0)
                Quest.Inform(warnings, this, null);
        }

        /// <summary>
        /// Runs on the progress dialog's BackgroundWorker and reads del_criteria and glCodeRec set
        /// by doMassDelete.
        /// </summary>
        void bgEraser(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // Τα errors που εντοπίζονται σύστημα τα επιστρέφει στην collection αυτή που επιχειρεί να διαγράψει.
            warnings = new List<string>();

            GlPeriodCollection periods = GlLogic.LoadPeriods(database);

            try
            {
                // Για λόγους ταχύτητας ανοιχτό transaction
                database.Driver.BeginTransaction();

                // Φέρε αυτές ακριβώς που θέλω να διαγράψω. Αυτές θέλω να επηρεάσω και το ισοζύγιο
                // και όχι όλες τις εγγραφές που να καταλήγουν εντέλει στον ειδικό κωδικό εγγραφής
                List<PrimaryKey> ids = database.Entries.LoadIdentities(del_criteria, null);

                for (int i = 0; i < ids.Count; i++)
                {
                    // Reports whole percentages before each entry; for example, 4 entries give 0,
                    // 25, 50 and 75.
                    worker.ReportProgress(i * 100 / ids.Count);

                    PrimaryKey pk = ids[i];
                    // Each identity selects every line of one entry by its code and number.
                    string pcriteria = "RCODE = " + database.Driver.FormatString(Cv.ToString(pk["RCODE"]))
                        + " AND RCOUNT = " + Cv.ToInteger(pk["RCOUNT"]);

                    foreach(EntryRec entry in database.Entries.LoadMany(pcriteria)) {
                        // Each line goes through GlLogic.PostEntryLine with false, collecting any
                        // messages, before the lines are deleted.
                        GlLogic.PostEntryLine(entry, glCodeRec, periods, false, warnings);
                    }

                    database.Entries.MassDelete(pcriteria);    
                }

                database.Driver.CommitTransaction();
            }
            catch
            {
                // A failure on any entry undoes every deletion and posting in the batch, then
                // rethrows to the caller.
                database.Driver.RollbackTransaction();
                throw;
            }
        }
    }
}
