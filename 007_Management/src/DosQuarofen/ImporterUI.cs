/*
 * Runs an interactive import from a DOS data folder. The user picks one of six import kinds and a
 * source folder that holds sysdata.dbf. The company-based kinds also ask for a source company and
 * year and a target company and year. The answers are stored in one ImportInfo object, which the
 * Importer built in the constructor holds by reference, so the Importer's background methods see
 * the fields RunUI sets. After a final confirmation the chosen Importer method runs under
 * Quest.Progress, any error is shown as a message, and the database objects in ImportInfo are
 * closed.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using Em;
using Gl;
using Sx;

namespace Management.DosQuarofen {
    public class ImporterUI {
        private QuarofenEnvironment environment;
        private ImportInfo importInfo;
        /// <summary>
        /// Created with the same ImportInfo instance that RunUI fills, so every field an import
        /// needs must be set before the matching Progress call starts it.
        /// </summary>
        private Importer importer;

        public ImporterUI(QuarofenEnvironment environment) {
            this.environment = environment;
            this.importInfo = new ImportInfo();
            this.importer = new Importer(this.environment, this.importInfo);
        }

        /// <summary>
        /// Returns without importing whenever a dialog is cancelled or a choice is left empty. The
        /// option index decides both the questions asked and the Importer method run: 0 commercial,
        /// 1 general ledger, 2 income-expense, 3 whole company over all years, 4 root data, 5 print
        /// forms.
        /// </summary>
        public void RunUI(Form ownerForm) {
            int selection = Quest.SelectOne(
                new string[] {"Εμπορικό μιας εταιρίας - έτους",
                "Λογιστική μιας εταιρίας - έτους",
                "Εσοδα - Εξοδα μιας εταιρίας - έτους",
                "Μια εταιρία, πλήρης",
                "Systabl, Χρήστες, Ημερολόγιο, κλπ",
                "Φόρμες εκτύπωσης"},
                "Εισαγωγή από DOS ΦΟΙΝΙΞ", 0, ownerForm);
            // A result of -1 means the selection dialog was cancelled.
            if (selection == -1)
                return;
            // Asks for the folder again until it contains sysdata.dbf; an empty or null choice
            // ends the method instead.
            while (true) {
                importInfo.sourceRootDbfsPath = Tools.SelectQuarofenPath(ownerForm);
                if (this.importInfo.sourceRootDbfsPath == null ||
                    this.importInfo.sourceRootDbfsPath.Length == 0)
                    return;
                if (System.IO.File.Exists(importInfo.sourceRootDbfsPath + "\\sysdata.dbf"))
                    break;
                Quest.Inform("Το αρχείο sysdata.dbf δεν βρέθηκε σε αυτόν τον κατάλογο", ownerForm);
            }
            if (selection == 0 || selection == 1 || selection == 2) {
                // εμπορικό, γενική, έεξ
                importInfo.sourceCompanyId = Tools.SelectCompany(importInfo.sourceRootDbfsPath, ownerForm, ref importInfo.dosSysdataEntry);
                if (importInfo.sourceCompanyId == null || importInfo.sourceCompanyId.Length == 0)
                    return;
                importInfo.sourceYearId = Tools.SelectYear(
                    importInfo.sourceRootDbfsPath, importInfo.sourceCompanyId, ownerForm);
                if (importInfo.sourceYearId == null || importInfo.sourceYearId.Length == 0)
                    return;
                // Folder of one company-year, e.g. root C:\DATA, company 01 and year 05 give
                // C:\DATA\CMP01\ET05.
                importInfo.sourceCompDbfsPath = importInfo.sourceRootDbfsPath + @"\CMP" + 
                    importInfo.sourceCompanyId + @"\ET" + importInfo.sourceYearId;
                importInfo.targetCompany = QuarofenUi.CompanySelection(environment.RootTables, environment.User, 
                    "Επιλογή εταιρίας κατάληξης", 
                    importInfo.sourceCompanyId, ownerForm);
                if (importInfo.targetCompany == null)
                    return;
                importInfo.targetYear = QuarofenUi.YearSelection(environment.RootTables, environment.User, importInfo.targetCompany,
                    "Επιλογή έτους κατάληξης", QuarofenProgram.None, true,
                    new Year(importInfo.sourceYearId), ownerForm);
                if (importInfo.targetYear == null)
                    return;
                // All three module databases are created for the target company and year whichever
                // of options 0 to 2 was chosen; only the chosen module's database is opened later.
                importInfo.emDb = new EmDatabase(new EmEnvironment(this.environment),
                    this.importInfo.targetCompany.Id, this.importInfo.targetYear);
                importInfo.glDb = new GlDatabase(new GlEnvironment(this.environment),
                    this.importInfo.targetCompany.Id, this.importInfo.targetYear);
                importInfo.sxDb = new SxDatabase(new SxEnvironment(this.environment),
                    this.importInfo.targetCompany.Id, this.importInfo.targetYear);
                importInfo.rootDb = this.environment.RootTables;
                // The answer is only stored here; the copy from sysdata happens after the final
                // confirmation.
                importInfo.updateSysdataToo = Quest.Confirm("Να ενημερωθούν τα στοιχεία της εταιρίας από το sysdata;", ownerForm);
            } else if (selection == 3) {
                // Εταιρία
                importInfo.sourceCompanyId = Tools.SelectCompany(importInfo.sourceRootDbfsPath, ownerForm, ref importInfo.dosSysdataEntry);
                if (importInfo.sourceCompanyId == null || importInfo.sourceCompanyId.Length == 0)
                    return;
                // Option 3 asks for no year, because every year folder under the source company is
                // later imported into the same year of the target company.
                importInfo.targetCompany = QuarofenUi.CompanySelection(environment.RootTables, environment.User,
                    "Επιλογή εταιρίας κατάληξης", importInfo.sourceCompanyId, ownerForm);
                if (importInfo.targetCompany == null)
                    return;
                importInfo.updateSysdataToo = Quest.Confirm("Να ενημερωθούν τα στοιχεία της εταιρίας από το sysdata;", ownerForm);
            }
            if (!Quest.Confirm(
                "Η εργασία δεν μπορεί να αναιρεθεί!\r\n" +
                "Είστε σίγουρος;",
                ownerForm
                ))
                return;
            try {
                if (selection == 0 || selection == 1 || selection == 2 || selection == 3) {
                    if (importInfo.updateSysdataToo) {
                        // The id is saved and written back after CopyFrom, so the target company
                        // keeps its own id whatever the DOS entry holds.
                        string clearId = importInfo.targetCompany.Id;
                        importInfo.targetCompany.CopyFrom(importInfo.dosSysdataEntry);
                        importInfo.targetCompany.Id = clearId;
                        importInfo.targetCompany.Update();
                    }
                }
                if (selection == 0) {
                    importInfo.emDb.OpenDatabase(false);
                    Quest.Progress("Εισαγωγή δεδομένων Εμπορικής Διαχείρισης",
                        this.importer.ImportEmBackground, importInfo, ownerForm);
                } else if (selection == 1) {
                    importInfo.glDb.OpenDatabase(false);
                    Quest.Progress("Εισαγωγή δεδομένων Γενικής Λογιστικής",
                        this.importer.ImportGlBackground, this.importInfo, ownerForm);
                } else if (selection == 2) {
                    importInfo.sxDb.OpenDatabase(false);
                    Quest.Progress("Εισαγωγή δεδομένων Εσόδων - Εξόδων",
                        this.importer.ImportSxBackground, this.importInfo, ownerForm);
                } else if (selection == 3) {
                    // The ? wildcard can also match fewer characters, so each name is checked
                    // again below and only four-character names starting with ET are kept.
                    string[] etDirs = System.IO.Directory.GetDirectories(
                        importInfo.sourceRootDbfsPath + @"\CMP" + importInfo.sourceCompanyId, "ET??");
                    foreach (string etDir in etDirs) {
                        string dirName = System.IO.Path.GetFileName(etDir);
                        if (!dirName.ToUpper().StartsWith("ET") || dirName.Length != 4)
                            continue;
                        // The two characters after ET become the year, e.g. folder ET05 gives
                        // Year("05"). That Year is the target year, and its string form is the
                        // source year id used in the path.
                        Year year = new Year(dirName.Substring(2));
                        importInfo.sourceYearId = year.ToString();
                        importInfo.targetYear = year;
                        importInfo.sourceCompDbfsPath = importInfo.sourceRootDbfsPath + @"\CMP" + importInfo.sourceCompanyId
                            + @"\ET" + importInfo.sourceYearId;
                        importInfo.emDb = new EmDatabase(new EmEnvironment(this.environment),
                            importInfo.targetCompany.Id, importInfo.targetYear);
                        importInfo.glDb = new GlDatabase(new GlEnvironment(this.environment),
                            importInfo.targetCompany.Id, importInfo.targetYear);
                        importInfo.sxDb = new SxDatabase(new SxEnvironment(this.environment),
                            importInfo.targetCompany.Id, importInfo.targetYear);
                        importInfo.rootDb = this.environment.RootTables;
                        // For each year all three databases are opened, and the commercial,
                        // general ledger and income-expense imports run in that order.
                        importInfo.emDb.OpenDatabase(false);
                        importInfo.glDb.OpenDatabase(false);
                        importInfo.sxDb.OpenDatabase(false);
                        Quest.Progress("Εισαγωγή δεδομένων Εμπορικής Διαχείρισης",
                            this.importer.ImportEmBackground, this.importInfo, ownerForm);
                        Quest.Progress("Εισαγωγή δεδομένων Γενικής Λογιστικής",
                            this.importer.ImportGlBackground, this.importInfo, ownerForm);
                        Quest.Progress("Εισαγωγή δεδομένων Εσόδων - Εξόδων",
                            this.importer.ImportSxBackground, this.importInfo, ownerForm);
                    }
                } else if (selection == 4) {
                    Quest.Progress("Εισαγωγή δεδομένων ριζικής περιοχής",
                        this.importer.ImportRootBackground, this.importInfo, ownerForm);
                } else if (selection == 5) {
                    Quest.Progress("Εισαγωγή φορμών εκτύπωσης",
                        this.importer.ImportPrintFormsBackground, this.importInfo, ownerForm);
                }
            } catch (Exception exc) {
                // An error from any step, including the sysdata copy or opening a database, is
                // shown here, and the method goes on to close the databases.
                Quest.Inform("Σφάλμα κατά την διαδικασία:\r\n" + exc.Message, ownerForm);
            }
            // Reached whether or not an error occurred; closes whichever database objects
            // ImportInfo holds now, skipping null ones (options 4 and 5 on a fresh ImportInfo set
            // none).
            if (this.importInfo.emDb != null)
                this.importInfo.emDb.CloseDatabase();
            if (this.importInfo.glDb != null)
                this.importInfo.glDb.CloseDatabase();
            if (this.importInfo.sxDb != null)
                this.importInfo.sxDb.CloseDatabase();
            Quest.Inform("Η διαδικασία ολοκληρώθηκε", ownerForm);
        }
    }

    /// <summary>
    /// Carries the user's choices and databases from RunUI to the Importer; in option 3 one
    /// instance is reused, so each year overwrites the previous year's fields.
    /// </summary>
    public class ImportInfo {
        public string sourceRootDbfsPath;
        /// <summary>
        /// Filled through the ref argument of Tools.SelectCompany; copied into the target company
        /// when updateSysdataToo is set.
        /// </summary>
        public IModel dosSysdataEntry;
        public bool updateSysdataToo;
        public string sourceCompanyId;
        public string sourceYearId;
        public string sourceCompDbfsPath;
        public Company targetCompany;
        public Year targetYear;
        public EmDatabase emDb;
        public GlDatabase glDb;
        public SxDatabase sxDb;
        public RootDatabase rootDb;
        public int ProgressTotalSteps;
        public int ProgressStepsSoFar;
    }
}
