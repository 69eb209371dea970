/*
 * Copies customers, vendors and JOB-coded parameter rows from the runnable's current company and
 * year (an EmDatabase) into a chosen target company and year (an SxDatabase). onBeforeRun collects
 * the target and options into copyInfo. onRunBackground copies everything inside one target
 * transaction and calls copyOnePerson_background for each customer and vendor. onAfterRun reports
 * the counters that the background phase built up in copyInfo. A record whose insert or update
 * throws is skipped silently and counted neither as copied nor as ignored.
 */
using System;
using System.Windows.Forms;
using Em;
using EvriRio;
using Sx;

namespace Management.Runnables {
    class CopyPersons : RunnableBase {
        /// <summary>
        /// Shared by the three run phases: the UI phase fills the target and IgnoreExisting, the
        /// background phase increments the counters, and the after-run phase reads them.
        /// </summary>
        private copyPersonsInfo_struct copyInfo;

        public CopyPersons(QuarofenEnvironment environment)
            : base(environment) {
        }

        protected override bool onBeforeRun(Form ownerForm) {
            // Cancelling any prompt here returns false, which stops the run before the background
            // phase starts.
            copyInfo.TargetComp=QuarofenUi.CompanySelection(
                environment.RootTables,
                environment.User,
                "Εταιρία προορισμού (Εσοδα-Εξοδα)",
                null,
                ownerForm
            );
            if(copyInfo.TargetComp==null)
                return false;
            copyInfo.TargetYear=QuarofenUi.YearSelection(
                environment.RootTables,
                environment.User,
                copyInfo.TargetComp,
                "Ετος προορισμού (Εσοδα-Εξοδα)",
                QuarofenProgram.Sx,
                true,
                year,
                ownerForm
            );
            if(copyInfo.TargetYear==null)
                return false;
            // Yes makes customers and vendors that already exist in the target be skipped; no
            // makes them be overwritten. Jobs that already exist are skipped either way.
            copyInfo.IgnoreExisting=Quest.Confirm("Να αγνοηθούν οι υπάρχουσες εγγραφές;",ownerForm);
            if(!Quest.Confirm("Εκτέλεση;",ownerForm))
                return false;
            return base.onBeforeRun(ownerForm);
        }
        protected override void onRunBackground() {
            EmDatabase emDatabase=new EmDatabase(new EmEnvironment(environment),company.Id,year);
            SxDatabase sxDatabase=new SxDatabase(new SxEnvironment(environment),copyInfo.TargetComp.Id,copyInfo.TargetYear);

            emDatabase.OpenDatabase(false);
            sxDatabase.OpenDatabase(false);

            // These counts drive the progress bar only. The JOB condition must match the one used
            // when job keys are loaded below, or the percentages drift.
            int nCustCount=emDatabase.Customers.Count(null);
            int nVendCount=emDatabase.Vendors.Count(null);
            int nJobCount=emDatabase.Artabl.Count("PIN_CODE = 'JOB'");

            int curProgress=0;
            // Each item reports curProgress*100/total before it is processed. With 200 items the
            // 50th reports 49*100/200 = 24 and the last reports 99, so the loop never reports 100.
            int totalProgress=nCustCount+nVendCount+nJobCount;

            // With nothing to copy, both databases are closed and no transaction is opened.
            // Returning here also avoids a division by zero in the progress formula.
            if(totalProgress==0) {
                emDatabase.CloseDatabase();
                sxDatabase.CloseDatabase();
                return;
            }

            // All copying shares one target transaction. A failure rolls everything back, closes
            // both databases and is rethrown.
            try {
                sxDatabase.Driver.BeginTransaction();
                // Keys are loaded in code order. Each key holds the code under the same field name
                // that copyOnePerson_background rebuilds its own key from.
                foreach(PrimaryKey custId in emDatabase.Customers.LoadIdentities(string.Empty,"CUSTNO")) {
                    string custCode=(string)custId["CUSTNO"];
                    worker.ReportProgress((curProgress++)*100/totalProgress,"Πελάτης "+custCode);
                    copyOnePerson_background(true,custCode,emDatabase.Customers,sxDatabase.Customers);
                }
                foreach(PrimaryKey vendId in emDatabase.Vendors.LoadIdentities(string.Empty,"VENDNO")) {
                    string vendCode=(string)vendId["VENDNO"];
                    worker.ReportProgress((curProgress++)*100/totalProgress,"Προμ. "+vendCode);
                    copyOnePerson_background(false,vendCode,emDatabase.Vendors,sxDatabase.Vendors);
                }
                foreach(PrimaryKey jobId in emDatabase.Artabl.LoadIdentities("PIN_CODE = 'JOB'","PA_CODE")) {
                    string jobCode=(string)jobId["PA_CODE"];
                    worker.ReportProgress((curProgress++)*100/totalProgress,"Επάγγελμα "+jobCode);
                    // A job is matched in the target by the source key itself. Unlike customers
                    // and vendors, an existing job is never overwritten, whatever IgnoreExisting
                    // says.
                    if(sxDatabase.Sxtabl.RecExists(jobId)) {
                        copyInfo.JobsIgnored++;
                        continue;
                    }
                    ArtablRec sourceRec=(ArtablRec)emDatabase.Artabl.LoadRec(jobId);
                    SxtablRec targetRec=(SxtablRec)sxDatabase.Sxtabl.Create();
                    targetRec.PinCode=sourceRec.PinCode;
                    targetRec.PaCode=sourceRec.PaCode;
                    targetRec.PaDescr=sourceRec.PaDescr;
                    targetRec.PaPar01=sourceRec.PaPar01;
                    // A failed insert only leaves JobsCopied unchanged; the loop and the
                    // transaction carry on.
                    try {
                        targetRec.Insert();
                        copyInfo.JobsCopied++;
                    } catch {
                        // ignore
                    }
                }

                sxDatabase.Driver.CommitTransaction();
            } catch {
                sxDatabase.Driver.RollbackTransaction();
                emDatabase.CloseDatabase();
                sxDatabase.CloseDatabase();
                throw;
            }

            emDatabase.CloseDatabase();
            sxDatabase.CloseDatabase();
        }
        /// <summary>
        /// Copies one customer (is_custs true) or one vendor by code. The key is rebuilt from the
        /// code alone, and the record is skipped when it exists and IgnoreExisting is set.
        /// Otherwise a fresh target record is filled and inserted, or updated when the code already
        /// exists. Exceptions from RecExists or LoadRec fall outside the inner try, so they reach
        /// the caller's catch and roll back the whole copy.
        /// </summary>
        private void copyOnePerson_background(bool is_custs,string code,Table sourceTable,Table targetTable) {
            string codeField=is_custs ? "CUSTNO" : "VENDNO";
            PrimaryKey id=new PrimaryKey();
            id[codeField]=code;
            bool targetExists=targetTable.RecExists(id);
            if(targetExists && copyInfo.IgnoreExisting) {
                if(is_custs)
                    copyInfo.CustsIgnored++;
                else
                    copyInfo.VendsIgnored++;
                return;
            }

            Record sourceRec=sourceTable.LoadRec(id);
            Record targetRec=(Record)targetTable.Create();
            // Only these fields are carried over, under the same names on both sides. The code
            // field comes first, so the new record carries its key.
            foreach(string fieldname in new string[] { codeField,"AFMCNT","AFM","COMPANY","JOB","ADDRESS1","ADDRESS2","STATCODE","CITY","BLOCKED","TAX","ZIP","GLLINK","CONTACT1","CONTACT2","TITLE","PHONE1","PHONE2","FAX","PTERMS","PRICECODE","TERR","SALESMN","DISC","DROM","LIMIT" }) {
                targetRec[fieldname]=sourceRec[fieldname];
            }

            // Update or Insert is chosen by targetExists. A throw from either is swallowed, and
            // then no counter is incremented.
            try {
                if(targetExists)
                    targetRec.Update();
                else
                    targetRec.Insert();
                if(is_custs)
                    copyInfo.CustsCopied++;
                else
                    copyInfo.VendsCopied++;
            } catch {
                // ignore
            }
        }
        /// <summary>
        /// Shows the six counters in a memo dialog, then hands over to the base class.
        /// </summary>
        protected override void onAfterRun(Form ownerForm) {
            string memoText="Η εργασία ολοκληρώθηκε.\r\n"
                +"Αντιγράφηκαν "+copyInfo.CustsCopied+" πελάτες και "+copyInfo.VendsCopied+" προμηθευτές\r\n"
                +"Αγνοήθηκαν "+copyInfo.CustsIgnored+" πελάτες και "+copyInfo.VendsIgnored+" προμηθευτές\r\n"
                +"Αντιγράφηκαν "+copyInfo.JobsCopied+" επαγγέλματα και αγνοήθηκαν "+copyInfo.JobsIgnored+".";
            Quest.MemoEdit(caption,ref memoText,ownerForm,true);
            base.onAfterRun(ownerForm);
        }

        /// <summary>
        /// A value type kept in a field and always changed through that field, so increments land
        /// in copyInfo itself rather than in a copy.
        /// </summary>
        private struct copyPersonsInfo_struct {
            public Company TargetComp;
            public Year TargetYear;
            public bool IgnoreExisting;
            public int CustsCopied;
            public int CustsIgnored;
            public int VendsCopied;
            public int VendsIgnored;
            public int JobsCopied;
            public int JobsIgnored;
        }
    }
}
