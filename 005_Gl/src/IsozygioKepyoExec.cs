/*
 * Runs the trial balance export as a chain of user dialogs, any of which can stop the rest. Header
 * data is loaded from company settings, edited, and saved back before anything else. The user may
 * then revise which accounts take part, and those flags are written in one transaction through a
 * background handler. The main report runs with chosen criteria and an output defaulting to a
 * filename from the header data in code page 737. After non-screen output, an optional addendum
 * reuses the header data and the main report's totals.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Executor;
using EvriRio.Reports.Criteria;

namespace Gl
{
    class IsozygioKepyoExec
    {
        private GlDatabase database;
        private Form ownerForm;

        public IsozygioKepyoExec( GlDatabase database, Form ownerForm )
        {
            this.database = database;
            this.ownerForm = ownerForm;
        }

        public void Run()
        {
            IsozygioKepyoHeaderData headerData = new IsozygioKepyoHeaderData( database );
            headerData.FromCompanyData( database.CompanySettings.IsozygioKepyoHeaderData );
            // Cancelling the header edit returns before anything is saved, so the stored settings
            // stay as they were.
            if( !headerData.LetUserEditData( ownerForm ) )
                return;

            // Settings are persisted here, before the report runs, so the edits survive even if a
            // later dialog is cancelled.
            database.CompanySettings.IsozygioKepyoHeaderData = headerData.ToCompanyData();
            database.Settings.Save( database.CompanySettings );
            
            if( Quest.Confirm( "Να ελεγθεί η συμμετοχή των λογαριασμών;", ownerForm ) )
            {
                // Answering no to the question skips this step and keeps the stored flags, while
                // cancelling the selection aborts the whole run.
                if( !this.letUserChangeKepyoAccounts() )
                    return;
            }

            // Display the isozigio report
            bool includeZeroBalances = Quest.Confirm( "Να συμπεριληφθούν οι λογαριασμοί με υπόλοιπο μηδέν;", ownerForm );

            IsozygioKepyoReport report = new IsozygioKepyoReport( database, headerData, includeZeroBalances );
            Executor executor = new Executor( report, database.Environment, database.PresetCriteria, ownerForm );

            BaseCriteria criteria = executor.LetUserSelectCriteria();
            if( criteria == null )
                return;

            string filename = headerData.GetFilename();
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(737);

            ReportOutputInfo outputInfo = executor.SelectOutput( true, filename, encoding );
            if( outputInfo == null )
                return;

            // The report's total properties are read for the addendum only after Execute has run
            // on it.
            executor.Execute( criteria, outputInfo );

            bool printAddendum = false;
            // No cover sheet is offered after screen output, only after file or print output.
            if( outputInfo.Type != ReportOutputType.Screen )
                printAddendum = Quest.Confirm( "Εκτύπωση συνοδευτικού;", ownerForm );

            if( !printAddendum )
                return;

            executor = new Executor( new IsozygioKepyoAddendumReport( headerData, report.XreTotal, report.PisTotal, report.XreBalance, report.PisBalance ),
                                     database.Environment, database.PresetCriteria, ownerForm );

            criteria = executor.LetUserSelectCriteria();
            if( criteria == null )
                return;

            // The addendum gets no default filename or encoding, unlike the main report.
            outputInfo = executor.SelectOutput( true, null, null );
            if( outputInfo == null )
                return;

            executor.Execute( criteria, outputInfo );
        }

        /// <summary>
        /// Builds a checklist from all accounts ordered by account code and lets the user toggle
        /// participation. It returns false on cancel without touching the database, and true after
        /// the commit. Any exception rolls back every flag change and is rethrown.
        /// </summary>
        protected bool letUserChangeKepyoAccounts()
        {
            // Load all accounts along with the description and participation flag
            ModelList isoAccounts = database.Accounts.LoadMany( string.Empty, "GLACNT", "GLACNT,GLDESC,ISOKEPYO" );

            // Create a modelList to select from with the fields account, caption and selected
            ModelList selectAccounts = new ModelList();
            for( int i = 0; i < isoAccounts.Count; i++ )
            {
                AccountRec accountRec = (AccountRec) isoAccounts[i];
                IModel model = new ModelBase();

                model["account"] = accountRec.Account;
                // PadRight(15) lines up the descriptions in a column; longer account codes are not
                // cut, so their descriptions just shift right.
                model["caption"] = accountRec.Account.PadRight(15) + " " + accountRec.Description;
                // Each checkbox starts from the flag currently stored on the account.
                model["selected"] = accountRec.IsoKepyo;

                selectAccounts.Add( model );
            }

            // Select accounts
            if( !Quest.SelectMany( "Συμμετοχή λογαριασμών", selectAccounts, "caption", "selected", ownerForm ) )
                return false;

            // Save to database
            database.Driver.BeginTransaction();
            try
            {
                Quest.Progress( "Αποθήκευση συμμετοχής λογαριασμών", new DoWorkEventHandler( this.saveKepyoAccoutns_Bg ), selectAccounts, ownerForm );
                database.Driver.CommitTransaction();
                return true;
            }
            catch
            {
                database.Driver.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Every listed account is reloaded and its flag written, whether or not the user changed
        /// it.
        /// </summary>
        private void saveKepyoAccoutns_Bg( object sender, DoWorkEventArgs args )
        {
            BackgroundWorker backgroundWorker = (BackgroundWorker) sender;
            ModelList selectAccounts = args.Argument as ModelList;

            for( int i = 0; i < selectAccounts.Count; i++ )
            {
                // Multiplying before dividing keeps the integer percentage from collapsing to 0,
                // and it is reported before item i is saved; for example, 4 accounts give 0, 25,
                // 50 and 75. An empty list never enters the loop, so there is no division by zero.
                backgroundWorker.ReportProgress( i * 100 / selectAccounts.Count );
                string account = Cv.ToString( selectAccounts[i]["account"] );
                bool isoKepyo = Cv.ToBool( selectAccounts[i]["selected"] );

                AccountRec accountRec = this.database.Accounts.LoadRec( account );
                accountRec.IsoKepyo = isoKepyo;
                // Only the ISOKEPYO column is named in the update, so the other fields of the
                // reloaded record are not written back.
                accountRec.Update( "ISOKEPYO" );
            }
        }
    }
}
