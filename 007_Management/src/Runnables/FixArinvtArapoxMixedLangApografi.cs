/*
 * Merges duplicate ARAPOX storage rows that name the same item under two spellings of its code.
 * Item codes from ARINVT and ARAPOX are compared after QuarofenStr.KeyboardNeutral and
 * upper-casing, and ARAPOX rows are grouped by that neutral code together with APXCODE. A group is
 * kept only when it holds both a row whose code equals the ARINVT code and a row whose code
 * differs. For each such group the Ap fields of the differing row are copied onto the matching
 * row, which is updated, and the differing row is deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using Em;

namespace Management.Runnables
{
    class FixArinvtArapoxMixedLangApografi : RunnableBase
    {
        public FixArinvtArapoxMixedLangApografi(QuarofenEnvironment environment) : base(environment)
        {
            caption = "Διόρθωση απογραφής arapox, λόγω γλώσσας";
            description =
@"Η επιλογή αυτή λειτουργεί στο arapox και μεταφέρει την απογραφή ενός κωδικού στην άλλη γλώσσα (που είναι ίδιος με grsort, αλλά διαφορετικός με mysql) στην εγγραφή που είναι στην ίδια γλώσσα.
Διορθώνει το πρόβλημα που πρωτοεμφανίστηκε στον Φ με MySQL
";
        }

        /// <summary>
        /// Errors from the fix are logged with their message and are not rethrown, so the database
        /// is closed either way.
        /// </summary>
        protected override void onRunBackground()
        {
            EmDatabase em = new EmDatabase(new EmEnvironment(environment), company.Id, year);
            em.OpenDatabase();
            try
            {
                fixItBackground(worker, em);
            }
            catch (Exception exc)
            {
                logExecutionInfo("Παρουσιάστηκε σφάλμα κατά την διαδικασία: " + exc.Message);
            }
            em.CloseDatabase();
        }

        private void fixItBackground(BackgroundWorker worker, EmDatabase em)
        {
            if (!em.DatabaseExists())
                return;
            List<arinvtInfo> arinvtInfos = new List<arinvtInfo>();
            List<arapoxInfo> arapoxInfos = new List<arapoxInfo>();
            worker.ReportProgress(1, "Φόρτωση κωδικών ειδών (arinvt)");
            em.Driver.ExecuteQuery("SELECT ITEM FROM ARINVT",
                (reader) =>
                {
                    arinvtInfo inf = new arinvtInfo();
                    inf.ItemCode = reader.GetString(0);
                    // This neutral, upper-cased form is the key that ties ARAPOX rows back to an
                    // ARINVT item, whatever spelling the rows carry.
                    inf.KbNeutralCode = QuarofenStr.KeyboardNeutral(inf.ItemCode).ToUpper();
                    arinvtInfos.Add(inf);
                }
            );
            logExecutionInfo("Φορτώθηκαν " + arinvtInfos.Count + " κλειδιά από το arinvt");
            em.Driver.ExecuteQuery("SELECT ITEM,APXCODE FROM ARAPOX",
                (reader) =>
                {
                    arapoxInfo inf = new arapoxInfo();
                    inf.ItemCode = reader.GetString(0);
                    inf.KbNeutralCode = QuarofenStr.KeyboardNeutral(inf.ItemCode).ToUpper();
                    inf.ApxCode = reader.GetString(1);
                    arapoxInfos.Add(inf);
                }
            );
            logExecutionInfo("Φορτώθηκαν " + arapoxInfos.Count + " κλειδιά από το arapox");

            List<errorPair> errorPairs = new List<errorPair>();
            foreach (arapoxInfo arapoxInfo in arapoxInfos)
            {
                // Groups are found by a linear search on neutral code and storage code, so two
                // ARAPOX rows share a group only when both keys agree.
                errorPair ep = errorPairs.Find(p => p.KbNeutralCode == arapoxInfo.KbNeutralCode && p.ApxCode == arapoxInfo.ApxCode);
                if (ep == null)
                {
                    ep = new errorPair();
                    ep.KbNeutralCode = arapoxInfo.KbNeutralCode;
                    ep.ApxCode = arapoxInfo.ApxCode;
                    // The first ARINVT item with the same neutral code is taken. If there is none,
                    // the row is logged and no group is created, so another row with the same key
                    // searches and logs again.
                    arinvtInfo ainf = arinvtInfos.Find(ai => ai.KbNeutralCode == arapoxInfo.KbNeutralCode);
                    if (ainf == null)
                    {
                        logExecutionInfo("Ο κωδικός είδους '" + arapoxInfo.ItemCode + "' από το arapox δεν βρέθηκε στο αρχείο αποθήκης, ψάχνοντας με keyboard neutral κωδικό '" + arapoxInfo.KbNeutralCode + "'");
                        continue;
                    }

                    ep.ArinvtItemCode = ainf.ItemCode;

                    errorPairs.Add(ep);
                }
                // A row whose code equals the ARINVT code fills the same-language side and any
                // other row fills the different-language side; a later row of either kind replaces
                // an earlier one in the group.
                if (ep.ArinvtItemCode == arapoxInfo.ItemCode)
                    ep.ArapoxSameLangCode = arapoxInfo.ItemCode;
                else
                    ep.ArapoxDifferentLangCode = arapoxInfo.ItemCode;
            }

            // Groups missing either side need no merge. The index steps back after RemoveAt
            // because the next group has moved into position i.
            for (int i = 0; i < errorPairs.Count; i++)
            {
                if (errorPairs[i].ArapoxSameLangCode == null
                    || errorPairs[i].ArapoxDifferentLangCode == null)
                {
                    errorPairs.RemoveAt(i);
                    i--;
                }
            }

            logExecutionInfo("Βρέθηκαν " + errorPairs.Count + " περιπτώσεις διγλωσσίας");
            logExecutionInfo("");

            for (int i = 0; i < errorPairs.Count; i++)
            {
                // Percentage of groups handled so far; Count is at least 1 whenever this line
                // runs.
                worker.ReportProgress(i * 100 / errorPairs.Count);
                errorPair ep = errorPairs[i];
                logExecutionInfo(ep.ArapoxSameLangCode.ToLower() + " και " + ep.ArapoxDifferentLangCode.ToLower() + ", Αποθ. Χώρος " + ep.ApxCode + ", Κωδικός arinvt: " + ep.ArinvtItemCode.ToLower() ?? "");

                // Both keys share the storage code and differ only in ITEM, so each key selects
                // one ARAPOX record.
                PrimaryKey pkkalo = new PrimaryKey();
                pkkalo["ITEM"] = ep.ArapoxSameLangCode;
                pkkalo["APXCODE"] = ep.ApxCode;

                PrimaryKey pkkako = new PrimaryKey();
                pkkako["ITEM"] = ep.ArapoxDifferentLangCode;
                pkkako["APXCODE"] = ep.ApxCode;

                ItemStorageRec kalo = (ItemStorageRec)em.ItemStorages.LoadRec(pkkalo);
                ItemStorageRec kako = (ItemStorageRec)em.ItemStorages.LoadRec(pkkako);

                // If either record can no longer be loaded, the group is only logged and both rows
                // stay as they are.
                if (kalo == null)
                    logExecutionInfo("Η εγγραφή " + pkkalo.ToString() + " δεν βρέθηκε");
                else if (kako == null)
                    logExecutionInfo("Η εγγραφή " + pkkako.ToString() + " δεν βρέθηκε");
                else
                {
                    // All six Ap fields are copied as they are. The logged figures are ApEis minus
                    // ApEx, so ApEisQty 12 with ApExQty 2 logs a quantity of 10.
                    kalo.ApAutoQty = kako.ApAutoQty;
                    kalo.ApAutoAj = kako.ApAutoAj;
                    kalo.ApEisQty = kako.ApEisQty;
                    kalo.ApEisAj = kako.ApEisAj;
                    kalo.ApExQty = kako.ApExQty;
                    kalo.ApExAj = kako.ApExAj;

                    // The target is updated before the source row is deleted, so the figures are
                    // stored on the surviving row before the other row disappears.
                    kalo.Update();
                    kako.Delete();
                    logExecutionInfo("Τέθηκε απογραφή: ποσ. " + (kalo.ApEisQty - kalo.ApExQty) + ", αξία " + (kalo.ApEisAj - kalo.ApExAj));
                    logExecutionInfo("");
                }
            }
        }

        private class arinvtInfo
        {
            public String ItemCode;
            public String KbNeutralCode;
        }

        private class arapoxInfo
        {
            public String ItemCode;
            public String ApxCode;
            public String KbNeutralCode;
        }

        private class errorPair
        {
            public String KbNeutralCode;
            public String ApxCode;
            public String ArinvtItemCode;
            public String ArapoxSameLangCode, ArapoxDifferentLangCode;
        }
    }
}
