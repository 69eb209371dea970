using System.Data.Common;
using System.ComponentModel;
using EvriRio;

namespace Gl.Strategies {
    /// <summary>
    /// Copies parameters, settings and, optionally, the accounts and templates from an existing
    /// company database into a new one.
    /// </summary>
    public class NewCompanyStrategy {
        GlDatabase fromDatabase;
        GlDatabase toDatabase;
        bool copyGlAccounts;

        public NewCompanyStrategy(GlDatabase fromDatabase, GlDatabase toDatabase, bool copyGlAccounts) {
            this.fromDatabase = fromDatabase;
            this.toDatabase = toDatabase;
            this.copyGlAccounts = copyGlAccounts;
        }

        /// <summary>
        /// Meant to be the DoWork handler of a BackgroundWorker with progress reporting enabled.
        /// Six steps are reported against maxStep 6, so the percentage runs from 0 to 83.
        /// </summary>
        public void RunBackground(object sender, DoWorkEventArgs args) {

            BackgroundWorker worker = sender as BackgroundWorker;
            fromDatabase.Driver.GetTablesNames();

            int step = 0;
            int maxStep = 6;

            worker.ReportProgress((step++ * 100) / maxStep, "Δημιουργία πινάκων");

            // Copy parameters
            // From fromDatabase.Gltabl to toDatabase.Gltabl; excluding rows with PIN_CODE (= DTE) and (= PRD)
            worker.ReportProgress((step++ * 100) / maxStep, "Αντιγραφή παραμέτρων");
            if (fromDatabase.Driver.TableExists(fromDatabase.Gltabl.Name)) {
                fromDatabase.Gltabl.MassCopy(toDatabase);
                // The lock date (DTE) and period (PRD) rows belong to the source company and are
                // removed after the copy.
                toDatabase.Gltabl.MassDelete("PIN_CODE = 'DTE' OR PIN_CODE = 'PRD'");
            }

            // Copy settings
            // From fromDatabase.Settings to toDatabase.Settings
            worker.ReportProgress((step++ * 100) / maxStep, "Αντιγραφή ρυθμίσεων");
            if (fromDatabase.Driver.TableExists(fromDatabase.Settings.Name)) {
                // The target settings are cleared first so that the copied rows do not collide
                // with existing ones.
                toDatabase.Settings.MassDelete(null);
                fromDatabase.Settings.MassCopy(toDatabase);
            }

            worker.ReportProgress((step++ * 100) / maxStep, "Αντιγραφή λογαριασμών");
            if (fromDatabase.Driver.TableExists(fromDatabase.Accounts.Name) && copyGlAccounts) {
                // Accounts keep their structure, but the opening, period 1 to 25 and year-to-date
                // balance columns are zeroed; period 26 is not.
                string additionalSql = "apogpis = 0, apogxre = 0, apogppis = 0, apogpxre = 0";
                for (int cnt = 1; cnt <= 25; cnt++) {
                    additionalSql += ", credit" + cnt + " = 0, debit" + cnt + " = 0, pro" + cnt + " = 0";
                }
                additionalSql += ", ytdartim = 0, ytdarpis = 0, ytdslsxr = 0, ytdslspi = 0";
                fromDatabase.Accounts.MassCopy(toDatabase);
                toDatabase.Accounts.MassUpdate(additionalSql, string.Empty);
            }

            worker.ReportProgress((step++ * 100) / maxStep, "Αντιγραφή άρθρων");
            if (fromDatabase.Driver.TableExists(fromDatabase.Arthra.Name) && copyGlAccounts) {
                fromDatabase.Arthra.MassCopy(toDatabase);
            }

            worker.ReportProgress((step++ * 100) / maxStep, "Αντιγραφή γέφυρας");
            if (fromDatabase.Driver.TableExists(fromDatabase.BridgeArthra.Name) && copyGlAccounts) {
                fromDatabase.BridgeArthra.MassCopy(toDatabase);
            }

        }

    }
}
