/*
 * Lets the user pick one storage location, then for every item calls FixArapoxYpoloipa with that
 * location's code inside a single database transaction. The location list comes from Artabl rows
 * whose PIN_CODE is 'XVR'. No rows ends the run with an exception, and a single row is used
 * without asking. With several rows the user chooses from a list. Any failure on any item rolls
 * back the whole batch, and the database is closed in every outcome that reaches the try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvriRio;

namespace Management.Runnables
{
    class FixArapoxRemainings : RunnableBase
    {
        Em.EmDatabase database;

        public FixArapoxRemainings(QuarofenEnvironment environment)
            : base(environment) 
        {
            this.caption = "Επανυπολογισμός υπολοίπων αποθ. χώρων";
            this.description = "Η επιλογή αυτή μεταφέρει τις διαφορές ανάμεσα σε arinvt και arapox\r\nστον επιλεγμένο αποθηκευτικό χώρο,\r\nεξισώνοντας τα υπόλοιπα ανά χώρο με τα υπόλοιπα του είδους.";
        }

        protected override void onRunBackground()
        {
            this.database = new Em.EmDatabase(new Em.EmEnvironment(this.environment), this.company.Id, this.year);
            this.database.OpenDatabase(false);

            ModelList artablRecs = this.database.Artabl.LoadMany("PIN_CODE = 'XVR'");
            string paCode = string.Empty;
            if (artablRecs.Count == 0)
            {
                throw new Exception("Δεν βρέθηκαν αποθηκευτικοί χώροι");
            }
            else if (artablRecs.Count == 1)
            {
                paCode = ((Em.ArtablRec)artablRecs[0]).PaCode;
            }
            else
            {
                string[] pas = new string[artablRecs.Count];
                for (int i = 0; i < artablRecs.Count; i++)
                {
                    pas[i] = ((Em.ArtablRec)artablRecs[i]).PaCode + ": " + ((Em.ArtablRec)artablRecs[i]).PaDescr;
                }
                // Each choice is shown as "code: description" and its index maps back into
                // artablRecs. A result of -1 means no choice was made, so the run ends before any
                // transaction is opened.
                int idxPaCode = Quest.SelectOne(pas, "Χώρος μετακύλισης υπολοίπων", 0, null);
                if (idxPaCode == -1) return;
                paCode = ((Em.ArtablRec)artablRecs[idxPaCode]).PaCode;
            }

            try
            {
                this.database.Driver.BeginTransaction();

                List<PrimaryKey> allItems = this.database.Items.LoadIdentities(string.Empty, null);
                // Progress is the share of items already visited. For example, with 50 items,
                // index 25 reports 25*100/50 = 50%.
                for (int i = 0; i < allItems.Count; i++)
                {
                    string itemCode = (string)allItems[i]["ITEM"];
                    worker.ReportProgress(i*100/allItems.Count, itemCode);

                    Em.ItemRec iRec = this.database.Items.LoadRec(itemCode);
                    // Identities and records are loaded separately, so an identity whose record
                    // comes back null is skipped instead of failing the batch.
                    if (iRec == null) continue;
                    iRec.FixArapoxYpoloipa(paCode);
                }

                this.database.Driver.CommitTransaction();
            }
            catch (Exception ex) { this.database.Driver.RollbackTransaction(); throw ex; }
            finally { this.database.CloseDatabase(); }
        }
    }
}
