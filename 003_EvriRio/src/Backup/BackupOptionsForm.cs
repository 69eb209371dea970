/*
 * A dialog that edits a BackupOptions instance through data binding. A list of backup types is
 * bound to BackupType, a company drop-down filled from the root database's Sysdata is bound to
 * CompanyId, and a year drop-down is bound to YearId. When the type list validates a choice,
 * validateType turns the company and year pickers on or off to match that type. validateType reads
 * the companyDropDown and yearDropDown fields, so both must be assigned in init.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvriRio.Backup
{
    public class BackupOptionsForm : QuarofenForm
    {
        private RootDatabase rootDatabase;
        private BackupOptions options;

        private QuarofenDropDownList companyDropDown;
        private QuarofenDropDownList yearDropDown;

        public BackupOptionsForm(RootDatabase rootDatabase, BackupOptions options)
        {
            this.rootDatabase = rootDatabase;
            this.options = options;
            this.init();
        }

        private void init()
        {
            Text = "Επιλογές Backup";
            SetSize(16, 40);

            QuarofenDropDownListOptions backupTypeOptions = UiInfoManager.GetDropDownListOptions(typeof(BackupType));
            Say(1, 1, "Τύπος");
            ListBox(2, 1, 6, 40, "BackupType", backupTypeOptions, validateType);

            QuarofenDropDownListOptions companyOptions = new QuarofenDropDownListOptions();
            List<string> companyIds = new List<string>();
            List<string> companyNames = new List<string>();
            // Ids and names come back as two parallel lists; the loop pairs them by index and
            // counts on companyIds.
            rootDatabase.Sysdata.GetCompaniesIdsAndNames(companyIds, companyNames);
            for (int i = 0; i < companyIds.Count; i++)
                companyOptions.Add(companyIds[i], companyNames[i]);
            Say(10, 1, "Εταιρία");
            companyDropDown = Select(11, 1, "CompanyId", companyOptions, validateCompany);

            // The year list starts empty, and nothing in this form adds entries to it.
            QuarofenDropDownListOptions yearOptions = new QuarofenDropDownListOptions();
            Say(13, 1, "Ετος");
            yearDropDown = Select(14, 1, "YearId", yearOptions);

            ShowMenu(new string[] { "ΟΚ", "Ακυρο" }, -1, 0, 1);

            // Bind is called last, after every control and its bound property name exist.
            Bind(options);
        }

        private bool validateType(QuarofenListBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // The chosen text is mapped back to a BackupType, with Full as the fallback when it
            // does not match.
            BackupType backupType = (BackupType)UiInfoManager.StringToEnum(typeof(BackupType), text, BackupType.Full);
            // OneYearEmproriki is in both lists, so both pickers are enabled for that type.
            companyDropDown.Enabled = backupType == BackupType.OneCompanyFull ||
                backupType == BackupType.OneYearAccounting || backupType == BackupType.OneYearBridge || backupType == BackupType.OneYearFull ||
                backupType == BackupType.OneYearEmproriki;
            // Only the OneYear types enable the year picker. OneCompanyFull enables only the
            // company picker, and Full and RootArea disable both.
            yearDropDown.Enabled = backupType == BackupType.OneYearAccounting || backupType == BackupType.OneYearBridge ||
                backupType == BackupType.OneYearFull || backupType == BackupType.OneYearEmproriki;
            // Returns true for every type, so this handler never rejects a choice; it only toggles
            // the pickers.
            return true;
        }

        private bool validateCompany(QuarofenDropDownList sender, object boundObj, ref string text, Form ownerForm)
        {
            // Accepts every company value.
            return true;
        }

    } // class

} // namespace
