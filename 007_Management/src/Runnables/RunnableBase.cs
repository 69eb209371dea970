/*
 * Base for maintenance tasks that run in the background on one company and year. Its public
 * methods are steps a caller takes, each returning false when the user declines or cancels.
 * SafeRunProgress runs onBeforeRun, then onRunBackground under Quest.Progress, then onAfterRun,
 * turning any exception into an error message and a false result. Subclasses set caption and
 * description and override these hooks.
 */
using System;
using System.Text;
using System.Data.Common;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;
using Em;
using Gl;
using Sx;
using Kepyo;

namespace Management.Runnables {
    class RunnableBase {
        protected QuarofenEnvironment environment;
        protected Company company;
        protected Year year;
        // during background execution
        protected BackgroundWorker worker;
        // ui
        protected string caption = "Εργασία";
        protected string description = "";
        protected StringBuilder executionResults = new StringBuilder();
        
        public RunnableBase(QuarofenEnvironment environment) {
            this.environment = environment;
        }
        public bool ShowDescription(Form ownerForm) {
            return Quest.Confirm(description + "\r\n" + "Είστε σίγουρος;", ownerForm);
        }

        /// <summary>
        /// Sets company and year, which subclasses use in onRunBackground; if the company dialog is
        /// cancelled, the year is not asked for.
        /// </summary>
        public bool SelectCompanyAndYear(Form ownerForm) {
            this.company = QuarofenUi.CompanySelection(environment.RootTables, environment.User, "Επιλογή εταιρίας", null, ownerForm);
            if (this.company == null)
                return false;
            this.year = QuarofenUi.YearSelection(environment.RootTables, environment.User, company, "Ετος χρήσης", QuarofenProgram.None, true, Year.Current, ownerForm);
            if (this.year == null)
                return false;
            return true;
        }

        public virtual bool AskOtherQuestions(Form ownerForm) {
            return true;
        }

        public bool AskFinalWarning(Form ownerForm) {
            return Quest.Confirm(
                "Η εργασία δεν μπορεί να αναιρεθεί\r\n" +
                "Είστε σίγουρος;",
                ownerForm);
        }

        public bool SafeRunProgress(Form ownerForm) {
            try {
                if (!this.onBeforeRun(ownerForm))
                    return false;
                // No argument object is passed to the work; if onBeforeRun returns false the work
                // is skipped and the method reports false.
                Quest.Progress(this.caption, workEventHandler, null, ownerForm);
                this.onAfterRun(ownerForm);
            } catch (Exception exc) {
                Quest.Inform("Σφάλμα κατά την διαδικασία:\r\n" + exc.Message, ownerForm);
                return false;
            }
            return true;
        }

        public void ShowExecutionResults(Form ownerForm) {
            // Shows nothing unless a subclass added lines through logExecutionInfo.
            if (this.executionResults.Length == 0)
                return;
            string s = this.executionResults.ToString();
            Quest.MemoEdit(this.caption, ref s, ownerForm, true);
        }

        private void workEventHandler(object sender, DoWorkEventArgs e) {
            // Stores the worker so onRunBackground can report progress; it is only set once the
            // work starts.
            this.worker = (BackgroundWorker)sender;
            this.onRunBackground();
        }

        // CAN BE OVERRIDEN
        protected virtual bool onBeforeRun(Form ownerForm) {
            return true;
        }

        protected virtual void onRunBackground() { }

        protected virtual void onAfterRun(Form ownerForm) { }

        protected void logExecutionInfo(string line) {
            this.executionResults.AppendLine(line);
        }
    }
}
