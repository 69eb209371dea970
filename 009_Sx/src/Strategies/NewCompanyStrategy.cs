/*
 * Copies setup data from one company database into another on a background worker, reporting
 * progress between groups. The Sxtabl and Settings tables are copied whenever they exist in the
 * source. The expense and income books, customers, vendors and bridge parameters are copied only
 * when copyBook is set. The running figures of the copied books and persons are then reset in the
 * target.
 */
namespace Sx.Strategies
{
    using System.ComponentModel;
    using EvriRio;
    
    
    public class NewCompanyStrategy
    {
        
        private SxDatabase fromDatabase;
        
        private SxDatabase toDatabase;
        
        private bool copyBook;
        
        /// <summary>
        /// copyBook decides whether the book, person and bridge tables are copied; the parameter
        /// tables are copied either way.
        /// </summary>
        public NewCompanyStrategy(SxDatabase fromDatabase, SxDatabase toDatabase, bool copyBook)
        {
            this.fromDatabase = fromDatabase;
            this.toDatabase = toDatabase;
            this.copyBook = copyBook;
        }
        
        /// <summary>
        /// Matches DoWorkEventHandler and must be raised by a BackgroundWorker that reports
        /// progress, or the ReportProgress calls fail. Percentages come from step*100/7 with
        /// integer division: 0, 14, 28, 42, 57 and 71.
        /// </summary>
        public void RunBackground(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker backgroundWorker = (sender as BackgroundWorker);
            int step = 0;
            int totalSteps = 7;
            backgroundWorker.ReportProgress(((step++ * 100) 
                            / totalSteps), "Δημιουργία πινάκων");
            backgroundWorker.ReportProgress(((step++ * 100) 
                            / totalSteps), "Αντιγραφή παραμέτρων");
            
            // Each copy is guarded by a table check on the source, so a missing source table is
            // skipped without error.
            if (this.fromDatabase.Driver.TableExists(this.fromDatabase.Sxtabl.Name))
            {
                this.fromDatabase.Sxtabl.MassCopy(this.toDatabase);
            }
            
            backgroundWorker.ReportProgress(((step++ * 100) 
                            / totalSteps), "Αντιγραφή παραμέτρων");
            if (this.fromDatabase.Driver.TableExists(this.fromDatabase.Settings.Name))
            {
                // Target settings are deleted before copying, unlike Sxtabl, which is copied into
                // the target without a delete.
                this.toDatabase.Settings.MassDelete(null);
                this.fromDatabase.Settings.MassCopy(this.toDatabase);
            }
            
            backgroundWorker.ReportProgress(((step++ * 100) 
                            / totalSteps), "Αντιγραφή Βιβλίων");
            // SET list for MassUpdate that zeroes the twelve month columns of a copied book.
            string resetMonthTotalSet = "mon1 = 0, mon2 = 0, mon3 = 0, mon4 = 0, mon5 = 0, mon6 = 0, mon7 = 0, mon8 = 0, mon9 = 0, mon10 = 0, mon11 = 0, mon12 = 0";
            if ((this.fromDatabase.Driver.TableExists(this.fromDatabase.ExpensesBook.Name) 
                        && this.copyBook))
            {
                this.fromDatabase.ExpensesBook.MassCopy(this.toDatabase);
                this.toDatabase.ExpensesBook.MassUpdate(resetMonthTotalSet, string.Empty);
            }
            
            if ((this.fromDatabase.Driver.TableExists(this.fromDatabase.IncomesBook.Name) 
                        && this.copyBook))
            {
                this.fromDatabase.IncomesBook.MassCopy(this.toDatabase);
                this.toDatabase.IncomesBook.MassUpdate(resetMonthTotalSet, string.Empty);
            }
            
            backgroundWorker.ReportProgress(((step++ * 100) 
                            / totalSteps), "Αντιγραφή προσώπων");
            // SET list that zeroes the persons' running amounts, sets the two date columns to the
            // minimum date and empties the two text columns.
            string resetFullPersonsSet = "apxrevsh = 0, appistvsh = 0, ytdslsxr = 0, ytdslspi = 0, ytdartim = 0, ytdarpis = 0, ytdxr = 0, ytdpi = 0, onoffer = 0, onorder = 0, ondelap = 0, ytdxondr = 0, ytdlian = 0, ldate = '0001-01-01', lastpay = '0001-01-01', ypoloipa = '', istoriko = ''";
            if ((this.fromDatabase.Driver.TableExists(this.fromDatabase.Customers.Name) 
                        && this.copyBook))
            {
                this.fromDatabase.Customers.MassCopy(this.toDatabase);
                this.toDatabase.Customers.MassUpdate(resetFullPersonsSet, string.Empty);
            }
            
            if ((this.fromDatabase.Driver.TableExists(this.fromDatabase.Vendors.Name) 
                        && this.copyBook))
            {
                this.fromDatabase.Vendors.MassCopy(this.toDatabase);
                this.toDatabase.Vendors.MassUpdate(resetFullPersonsSet, string.Empty);
            }
            
            backgroundWorker.ReportProgress(((step++ * 100) 
                            / totalSteps), "Αντιγραφή γέφυρας");
            if ((this.fromDatabase.Driver.TableExists(this.fromDatabase.BridgeParams.Name) 
                        && this.copyBook))
            {
                this.fromDatabase.BridgeParams.MassCopy(this.toDatabase);
            }
        }
    }
}
