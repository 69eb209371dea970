/*
 * Holds the session-wide selections of a running program (connection point, root tables, default
 * printer, license, user, company and year) as settable properties, each paired with a protected
 * virtual notifier and a public event. A setter compares the new value with the stored one using
 * != and, only when they differ, stores it and calls its notifier. The notifier raises the event
 * when at least one handler is attached, and subclasses may override it. The copy constructor
 * takes over all seven values from another instance through the same setters.
 */
using System;
using System.Drawing.Printing;
using EvriRio.License;
using EvriRio.DAL;

namespace EvriRio
{
    /// <summary>
    /// Contains all information about the user's state. No guarantee that user IDs or any
    /// other data remain existing or valid (if there is no record with the specific ID the
    /// calling code should assume 0/blank/null - whatever), and thus it should be used only
    /// to remember preferences and modification state.
    /// </summary>
    public class QuarofenEnvironment
    {
        private DAL.ConnectionPoint connection;
        private RootDatabase rootTables;
        /// <summary>
        /// The printer name starts as an empty string, while the other six fields begin at their
        /// type's default.
        /// </summary>
        private string defaultPrinter = String.Empty;
        private License.QuarofenLicense license;
        private UserRec user;
        private Company company;
        private Year year;

        public QuarofenEnvironment() { }
        /// <summary>
        /// Copies through the property setters, but a newly built object has no handlers yet, so
        /// none of the change events reaches anyone; a null other throws NullReferenceException at
        /// the first read.
        /// </summary>
        public QuarofenEnvironment(QuarofenEnvironment other)
        {
            this.Connection = other.Connection;
            this.RootTables = other.RootTables;
            this.DefaultPrinter = other.DefaultPrinter;
            this.License = other.License;
            this.User = other.User;
            this.Company = other.Company;
            this.Year = other.Year;
        }

        /// <summary>
        /// Assigning a value that != reports as equal to the current one does nothing, so repeated
        /// assignment raises no event; every property below follows the same pattern.
        /// </summary>
        public DAL.ConnectionPoint Connection { get { return this.connection; } set { if (value != this.connection) { this.connection = value; this.onConnectionChanged(); } } }
        protected virtual void onConnectionChanged() { if (this.ConnectionChanged != null) { this.ConnectionChanged.Invoke(this, EventArgs.Empty); } }
        public event EventHandler ConnectionChanged;
        public RootDatabase RootTables { get { return this.rootTables; } set { if (this.rootTables != value) { this.rootTables = value; this.onRootTablesChanged(); } } }
        protected virtual void onRootTablesChanged() { if (this.RootTablesChanged != null) { this.RootTablesChanged.Invoke(this, EventArgs.Empty); } }
        public event EventHandler RootTablesChanged;
        public String DefaultPrinter { get { return this.defaultPrinter; } set { if (value != this.defaultPrinter) { this.defaultPrinter = value; this.onDefaultPrinterChanged(); } } }
        protected virtual void onDefaultPrinterChanged() { if (this.DefaultPrinterChanged != null) { this.DefaultPrinterChanged.Invoke(this, EventArgs.Empty); } }
        public event EventHandler DefaultPrinterChanged;
        public QuarofenLicense License { get { return this.license; } set { if (value != this.license) { this.license = value; this.onLicenseChanged(); } } }
        protected virtual void onLicenseChanged() { if (LicenseChanged != null) { LicenseChanged.Invoke(this, EventArgs.Empty); } }
        public event EventHandler LicenseChanged;
        public UserRec User { get { return this.user; } set { if (this.user != value) { this.user = value; this.onUserChanged(); } } }
        protected virtual void onUserChanged() { if (this.UserChanged != null) { this.UserChanged.Invoke(this, EventArgs.Empty); } }
        public event EventHandler UserChanged;
        public Company Company { get { return this.company; } set { if (value != this.company) { this.company = value; this.onCompanyChanged(); } } }
        protected virtual void onCompanyChanged() { if (this.CompanyChanged != null) { this.CompanyChanged.Invoke(this, EventArgs.Empty); } }
        public event EventHandler CompanyChanged;
        public Year Year { get { return this.year; } set { if (value != this.year) { this.year = value; this.onYearChanged(); } } }
        protected virtual void onYearChanged() { if (this.YearChanged != null) { this.YearChanged.Invoke(this, EventArgs.Empty); } }
        public event EventHandler YearChanged;
    }
}
