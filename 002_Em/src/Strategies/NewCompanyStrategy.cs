/*
 * Fills a new company database from an existing one while running on a background worker, and
 * reports a status text before each of twelve steps. Settings and the parameter table are always
 * copied, and then chosen parameter fields are blanked for groups of PIN_CODE values. Items,
 * customers, vendors, price lists and comments are copied only when copyEmEntities is set. After
 * copying, items, customers and vendors have a fixed list of fields set to zero, empty strings or
 * the minimum date literal.
 */
using System.ComponentModel;
using EvriRio;

namespace Em.Strategies
{
    public class NewCompanyStrategy
    {
        private EmDatabase fromDatabase, toDatabase;
        private bool copyEmEntities;

        public NewCompanyStrategy(EmDatabase fromDatabase, EmDatabase toDatabase, bool copyEmEntities)
        {
            this.fromDatabase = fromDatabase;
            this.toDatabase = toDatabase;
            this.copyEmEntities = copyEmEntities;
        }

        /// <summary>
        /// Used as a DoWork handler, so sender must be a BackgroundWorker with
        /// WorkerReportsProgress enabled, since ReportProgress throws otherwise. Each percentage is
        /// steps * 100 / 12 in integer division, taken before the increment. The twelve reports
        /// therefore run 0, 8, 16, 25, 33, 41, 50, 58, 66, 75, 83, 91, and none reaches 100.
        /// </summary>
        public void RunBackground(object sender, DoWorkEventArgs args)
        {
            var worker = sender as BackgroundWorker;
            int steps = 0, totalSteps = 12;
            worker.ReportProgress(steps++ * 100 / totalSteps, "Δημιουργία πινάκων");

            // Copy settings
            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή ρυθμίσεων...");
            // The target's settings are deleted before the source's are copied in, so rows already
            // in the target do not mix with the copied ones.
            toDatabase.Settings.MassDelete();
            fromDatabase.Settings.MassCopy(toDatabase);
            // These update fragments are shared by the steps below. params01_30 blanks PA_PAR01 to
            // PA_PAR30 and params03_13 blanks PA_PAR03 to PA_PAR13. The other two reset customer
            // and vendor fields, and item fields.
            string params01_30 = "PA_PAR01='', PA_PAR02='', PA_PAR03='', PA_PAR04='', PA_PAR05= '', PA_PAR06= '', PA_PAR07= '', PA_PAR08= '', PA_PAR09='', PA_PAR10='', PA_PAR11='', PA_PAR12='', PA_PAR13='', PA_PAR14='', PA_PAR15='', PA_PAR16='', PA_PAR17='', PA_PAR18='', PA_PAR19='', PA_PAR20='', PA_PAR21='', PA_PAR22='', PA_PAR23='', PA_PAR24='', PA_PAR25='', PA_PAR26='', PA_PAR27='', PA_PAR28='', PA_PAR29='', PA_PAR30=''";
            string params03_13 = "PA_PAR03='', PA_PAR04='', PA_PAR05='', PA_PAR06='', PA_PAR07='', PA_PAR08='', PA_PAR09='', PA_PAR10='', PA_PAR11='', PA_PAR12='', PA_PAR13=''";
            string clcSuppCustFields = "apxrevsh = 0, appistvsh = 0, ytdslsxr = 0, ytdslspi = 0, ytdartim = 0, ytdarpis = 0, ytdxr = 0, ytdpi = 0, ypoloipo = 0, onoffer = 0, onorder = 0, ondelap = 0, ytdxondr = 0, ytdlian = 0, ldate = '0001-01-01', lastpay = '0001-01-01', entered = '0001-01-01', ypoloipa = '', istoriko = ''";
            string itemFields = "cost = 0, vorderqty = 0, vofferqty = 0, vdelapqty = 0, vorderaj = 0, vofferaj = 0, vdelapaj = 0, corderqty = 0, cofferqty = 0, cdelapqty = 0, corderaj = 0, cofferaj = 0, cdelapaj = 0, cxondraj = 0, cxondrqty = 0, clianaj = 0, clianqty = 0, vxondraj = 0, vxondrqty = 0, vlianaj = 0, vlianqty = 0, ytdeisqty = 0, ytdeisaj = 0, ytdexqty = 0, ytdexaj = 0, apeisqty = 0, apeisaj = 0, apexqty = 0, apexaj = 0, ypol_qty = 0, ypol_mean_value = 0, orderqty = 0, cfdate = '0001-01-01', vfdate = '0001-01-01', cldate = '0001-01-01', vldate = '0001-01-01', ypolqty = '', ypolaj = '', istqty = '', istaj = ''";

            // Copy parameters
            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή παραμέτρων (1)");
            toDatabase.Artabl.MassDelete();
            fromDatabase.Artabl.MassCopy(toDatabase);

            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή παραμέτρων (2)");
            // The eight codes listed here lose their description as well as all thirty parameters.
            // The two codes in the next step keep their description.
            toDatabase.Artabl.MassUpdate("PA_DESCR='', " + params01_30,
                "PIN_CODE = 'SIN' OR PIN_CODE = 'SOT' OR PIN_CODE = 'EI1' OR PIN_CODE = 'PL1' OR PIN_CODE = 'SPA' OR PIN_CODE = 'SDI' OR PIN_CODE = 'EC1' OR PIN_CODE = 'ATS'");

            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή παραμέτρων (3)");
            toDatabase.Artabl.MassUpdate(params01_30, "PIN_CODE = 'SLM' OR PIN_CODE = 'SL1'");

            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή παραμέτρων (4)");
            // Only PA_PAR15 is blanked for these two codes.
            toDatabase.Artabl.MassUpdate("PA_PAR15=''", "PIN_CODE = 'EIS' OR PIN_CODE = 'PLR'");

            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή παραμέτρων (5)");
            // The filter names two code values, one written in Latin and one in Greek letters.
            // Both keep parameters 01, 02 and 14 onward.
            toDatabase.Artabl.MassUpdate(params03_13, "PIN_CODE = 'FPA' OR PIN_CODE = 'ΦΠΑ'");

            // Copy Entities
            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή ειδών");
            // When copyEmEntities is false, this step and the entity steps after it still report
            // progress but copy nothing.
            if (copyEmEntities)
            {
                fromDatabase.Items.MassCopy(toDatabase);
                // The reset runs on the target, so it must come after the copy.
                toDatabase.Items.MassUpdate(itemFields, string.Empty);
                fromDatabase.ItemCodes.MassCopy(toDatabase);
                fromDatabase.Recipes.MassCopy(toDatabase);
            }

            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή πελατών");
            if (copyEmEntities)
            {
                fromDatabase.Customers.MassCopy(toDatabase);
                // Customers and vendors share the same reset fragment.
                toDatabase.Customers.MassUpdate(clcSuppCustFields, string.Empty);
            }

            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή προμηθευτών");
            if (copyEmEntities)
            {
                fromDatabase.Vendors.MassCopy(toDatabase);
                toDatabase.Vendors.MassUpdate(clcSuppCustFields, string.Empty);
            }

            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή τιμοκαταλόγων");
            if (copyEmEntities)
            {
                fromDatabase.ItemCustomers.MassCopy(toDatabase);
                fromDatabase.ItemVendors.MassCopy(toDatabase);
            }

            worker.ReportProgress(steps++ * 100 / totalSteps, "Αντιγραφή σχολίων");
            if (copyEmEntities)
            {
                fromDatabase.Comments.MassCopy(toDatabase);
            }
        }
    }
}
