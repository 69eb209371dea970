/*
 * Renumbers the TXN_ID of each axiogr's lines to follow date and time order, in one transaction on
 * the company and year chosen through RunnableBase. For every axiogr, onRunBackground calls
 * fixAxiogr, which builds a sort key per line with getAxLineSortableString. If two keys are equal
 * it gives up on that axiogr; otherwise it sorts the lines, numbers them from 1 and replaces the
 * stored lines. Counters and messages gathered on the way are reported by onAfterRun.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using Em;
using Gl;
using Sx;
using Kepyo;

namespace Management.Runnables {
    class FixAxLineTxnId:RunnableBase {
        EmDatabase database;
        List<PrimaryKey> axPks;
        /// <summary>
        /// Axiografa renumbered, including those with zero or one line.
        /// </summary>
        int solvedIds = 0;
        /// <summary>
        /// Axiografa left unchanged because two of their lines got the same sort key.
        /// </summary>
        List<int> unsolvedIds = new List<int>();
        List<string> messages = new List<string>();

        public FixAxLineTxnId(QuarofenEnvironment environment)
            : base(environment) {
                caption = "Διόρθωση AxLine.TxnId";
                description =
                    "Η επιλογή αυτή προσπαθεί να διορθώσει το txn_id των κινήσεων αξιογράφων,\r\n" +
                    "ώστε να είναι σε σωστή ημερολογιακή σειρά."
                    ;
        }

        protected override void onRunBackground() {
            database = new EmDatabase(new EmEnvironment(environment), company.Id, year);
            database.OpenDatabase(false);
            // Any exception rolls back the whole run and is rethrown to SafeRunProgress, which
            // shows it; only a complete pass is committed.
            database.Driver.BeginTransaction();
            try {
                this.axPks = this.database.Axiogrs.LoadIdentities(null, null);
                int cn2 = 0;
                for (int i = 0; i < this.axPks.Count; i++) {
                    // Percent done, e.g. i = 5 of 20 axiografa reports 25; with no axiografa the
                    // loop never runs.
                    cn2 = i * 100 / this.axPks.Count;
                    worker.ReportProgress(cn2, "Διόρθωση");
                    int axId = Cv.ToInteger(this.axPks[i]["AX_ID"]);
                    this.fixAxiogr(axId);
                }
            } catch (Exception ex) {
                this.database.Driver.RollbackTransaction();
                throw ex;
            }
            this.database.Driver.CommitTransaction();
            this.database.CloseDatabase();
        }

        private void fixAxiogr(int axId) {
            List<AxiogrLineRec> axlines = new List<AxiogrLineRec>();
            this.database.AxiogrLines.LoadMany("AX_ID = " + axId, null, null, axlines);
            if (axlines.Count == 0) {
                this.solvedIds++;
                return;
            }
            if (axlines.Count == 1) {
                // A single line needs no sorting and gets number 1; only the TXN_ID column is
                // written.
                axlines[0].TxnId = 1;
                axlines[0].Update("TXN_ID");
                this.solvedIds++;
                return;
            }
            // Υπολογισμός sortable string
            foreach (AxiogrLineRec axline in axlines) {
                // The key is kept on the record itself so the duplicate check and the sort below
                // can read it.
                axline["SORT_INFO"] = this.getAxLineSortableString(axline);
            }
            // Έλεγχος για ύπαρξη duplicate και σε αυτή την περίπτωση αποθήκευση στα προβληματικά
            bool hasDuplicates = false;
            List<string> sortStringList = new List<string>();
            foreach (AxiogrLineRec axline in axlines) {
                var sortInfo = Cv.ToString(axline["SORT_INFO"]);
                // Equal keys, e.g. two lines on the same date without a found time, leave their
                // order undecided, so such axiografa are not renumbered.
                if (sortStringList.Contains(sortInfo)) {
                    hasDuplicates = true;
                    break;
                }
                sortStringList.Add(sortInfo);
            }
            if (hasDuplicates) {
                this.unsolvedIds.Add(axId);
                return;
            }
            // Ταξινόμηση συναρτήσεως sortable string
            axlines.Sort(delegate(AxiogrLineRec a, AxiogrLineRec b) {
                // Keys are the date followed by a fixed-width time, so the date part is compared
                // before the time.
                return string.Compare(Cv.ToString(a["SORT_INFO"]),
                    Cv.ToString(b["SORT_INFO"]));
            }
            );
            // Εγγραφή νέας σειράς
            for (int i = 0; i < axlines.Count; i++) {
                // Numbers run 1 to n in sorted order, e.g. three lines get 1, 2, 3.
                axlines[i].TxnId = i + 1;
            }
            // Διαγραφή παλιών
            this.database.AxiogrLines.MassDelete("AX_ID = " + axId);
            // Εγγραφή νέων - είναι σε σωστή σειρά!
            foreach (AxiogrLineRec axline in axlines ) {
                // All stored lines of this axiogr were deleted just above; an exception before
                // every insert is done reaches onRunBackground, which rolls back the transaction.
                axline.Insert();
            }
            this.solvedIds++;
        }

        /// <summary>
        /// The key is the SQL-formatted invoice date plus the master record's time padded to five
        /// characters, e.g. 9:05 becomes "9:05 " and a missing time becomes five spaces.
        /// </summary>
        private string getAxLineSortableString(AxiogrLineRec rec) {
            string result = String.Empty;
            result += Cv.ToSqlDate(rec.InvDate);
            // Προσπάθεια να υπολογιστεί και η ώρα τιμολόγησης
            string time = string.Empty;
            // The time is only looked up when the invoice date falls in the database year; other
            // lines sort by date alone.
            if (rec.InvDate.Year == this.database.Year.ToInteger(true)) {
                // MasterTable names the line's source table. Transactions are keyed by INVCODE,
                // SEIRA and INVNO; incomes and payments by CASHCODE, SEIRA and NUMBER, all filled
                // from the line's InvCode, Seira and InvNo.
                if (rec.MasterTable == this.database.AxiogrTxns.Name) {
                    PrimaryKey txnPk = new PrimaryKey();
                    txnPk["INVCODE"] = rec.InvCode;
                    txnPk["SEIRA"] = rec.Seira;
                    txnPk["INVNO"] = rec.InvNo;
                    AxiogrTxnRec txn = (AxiogrTxnRec)this.database.AxiogrTxns.LoadRec(txnPk);
                    // A missing master record is noted in messages, and the line keeps an empty
                    // time rather than failing the run.
                    if (txn == null) {
                        this.messages.Add("Η εγγραφή Κίνησης αξιογράφων " +
                            rec.InvCode + "-" + rec.Seira + "-" + rec.InvNo +
                            " του αξιογράφου " + rec.AxId + " δεν βρέθηκε");
                    } else {
                        time = txn.InvTime;
                    }
                } else if (rec.MasterTable == this.database.Incomes.Name) {
                    PrimaryKey txnPk = new PrimaryKey();
                    txnPk["CASHCODE"] = rec.InvCode;
                    txnPk["SEIRA"] = rec.Seira;
                    txnPk["NUMBER"] = rec.InvNo;
                    IncomeRec txn = (IncomeRec)this.database.Incomes.LoadRec(txnPk);
                    if (txn == null) {
                        this.messages.Add("Η είσπραξη " +
                            rec.InvCode + "-" + rec.Seira + "-" + rec.InvNo +
                            " του αξιογράφου " + rec.AxId + " δεν βρέθηκε");
                    } else {
                        time = txn.InvTime;
                    }
                } else if (rec.MasterTable == this.database.Payments.Name) {
                    PrimaryKey txnPk = new PrimaryKey();
                    txnPk["CASHCODE"] = rec.InvCode;
                    txnPk["SEIRA"] = rec.Seira;
                    txnPk["NUMBER"] = rec.InvNo;
                    PaymentRec txn = (PaymentRec)this.database.Payments.LoadRec(txnPk);
                    if (txn == null) {
                        this.messages.Add("Η πληρωμή " +
                            rec.InvCode + "-" + rec.Seira + "-" + rec.InvNo +
                            " του αξιογράφου " + rec.AxId + " δεν βρέθηκε");
                    } else {
                        time = txn.InvTime;
                    }
                }
            }
            result += time.PadRight(5);
            return result;
        }

        /// <summary>
        /// Report shows the totals, any missing-record messages, then the unsolved ids joined by
        /// commas, e.g. "12, 40".
        /// </summary>
        protected override void onAfterRun(Form ownerForm) {
            StringBuilder message = new StringBuilder();
            message.Append(
                "Η εργασία ολοκληρώθηκε\r\n\r\n" +
                "Βρέθηκαν " + this.axPks.Count + " αξιόγραφα\r\n" +
                "Από αυτά, διορθώθηκαν ή επιβεβαιώθηκαν τα " + this.solvedIds + "\r\n" +
                "Προβλήματα παραμένουν σε " + this.unsolvedIds.Count + " αξιόγραφα\r\n\r\n"
                );
            if (this.messages.Count > 0) {
                message.Append("Παρουσιάστηκαν τα παρακάτω προβλήματα:\r\n");
                foreach (string s in this.messages) {
                    message.Append("- ");
                    message.Append(s);
                    message.Append("\r\n");
                }
                message.Append("\r\n");
            }
            if (this.unsolvedIds.Count == 0) {
                message.Append("Δεν υπήρξαν άλυτα αξιόγραφα\r\n");
            } else {
                message.Append("Δεν μπόρεσαν να λυθούν τα παρακάτω αξιόγραφα: \r\n");
                for (int i = 0; i < this.unsolvedIds.Count; i++) {
                    if (i > 0)
                        message.Append(", ");
                    message.Append(this.unsolvedIds[i]);
                }
                message.Append("\r\n");
                message.Append("Σε αυτά επιβεβαιώστε τις κινήσεις αν είναι στην σωστή σειρά, ώστε να βγάζουν το σωστό status.");
                message.Append("Αν όχι, διορθώστε το πεδίο TXN_ID στον πίνακα AXLINE χρησιμοποιώντας το DBU");
            }
            string result = message.ToString();
            Quest.MemoEdit("Επίλυση Txn Id", ref result, ownerForm, true);
        }
    }
}
