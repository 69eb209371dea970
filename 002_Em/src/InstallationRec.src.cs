/*
 * Wraps one installation header row and manages its item lines through the master/detail base
 * class. Typed properties map to header columns, and the Related* properties follow the relations
 * InstallationsTable declares. The on* overrides tell the base which lines table to use, how to
 * filter it by INSTNO and which header values to copy onto each line. Before every insert or
 * update the keyboard-neutral search text is rebuilt. Print reads the category's PrintFormInfo
 * through findPrintingParameters, loads the lines if needed and sends header and per-line macros
 * to the print executor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Em.Artabl;
using Em.Artabl.Records;
using EvriRio;
using EvriRio.PrintForms;

namespace Em
{
    /// <summary>
    /// Clear runs in the constructor so a new record starts with empty fields before any property
    /// is read.
    /// </summary>
    public class InstallationRec : MasterDetailMasterRec
    {
        public InstallationRec(Table table) : base(table)
        {
            Clear();
        }

        public String InstallationNo
        {
            get { return strField("INSTNO"); }
            set { setField("INSTNO", value); }
        }

        public String Description
        {
            get { return strField("DESCRIP"); }
            set { setField("DESCRIP", value); }
        }

        public String CustNo
        {
            get { return strField("CUSTNO"); }
            set { setField("CUSTNO", value); }
        }

        public String CustCompany
        {
            get { return strField("CUST_COMPANY"); }
            set { setField("CUST_COMPANY", value); }
        }

        public String CustAddress1
        {
            get { return strField("CUST_ADDRESS1"); }
            set { setField("CUST_ADDRESS1", value); }
        }

        public String CustAddress2
        {
            get { return strField("CUST_ADDRESS2"); }
            set { setField("CUST_ADDRESS2", value); }
        }

        public String CustCity
        {
            get { return strField("CUST_CITY"); }
            set { setField("CUST_CITY", value); }
        }

        public String CustZip
        {
            get { return strField("CUST_ZIP"); }
            set { setField("CUST_ZIP", value); }
        }

        public String CustPhone1
        {
            get { return strField("CUST_PHONE1"); }
            set { setField("CUST_PHONE1", value); }
        }

        public String CustPhone2
        {
            get { return strField("CUST_PHONE2"); }
            set { setField("CUST_PHONE2", value); }
        }

        public String Category
        {
            get { return strField("CATEGORY"); }
            set { setField("CATEGORY", value); }
        }

        public DateTime Activation
        {
            get { return dateField("ACTIVATION"); }
            set { setField("ACTIVATION", value); }
        }

        public DateTime Termination
        {
            get { return dateField("TERMINATION"); }
            set { setField("TERMINATION", value); }
        }

        public DateTime WarrantyStart
        {
            get { return dateField("WARRANTY_START"); }
            set { setField("WARRANTY_START", value); }
        }

        public DateTime WarrantyEnd
        {
            get { return dateField("WARRANTY_END"); }
            set { setField("WARRANTY_END", value); }
        }

        public String Technician
        {
            get { return strField("TECHNICIAN"); }
            set { setField("TECHNICIAN", value); }
        }

        public String Dromologio
        {
            get { return strField("DROM"); }
            set { setField("DROM", value); }
        }

        public String ShipVia
        {
            get { return strField("SHIPVIA"); }
            set { setField("SHIPVIA", value); }
        }

        public String KeyboardNeutralSearch
        {
            get { return strField("KB_NEUTRAL_SEARCH"); }
            set { setField("KB_NEUTRAL_SEARCH", value); }
        }

        public String Notes
        {
            get { return strField("NOTES"); }
            set { setField("NOTES", value); }
        }

        /// <summary>
        /// The cast matches the "category" relation, which reads artabl rows filtered by
        /// PIN_CODE='NST'.
        /// </summary>
        public InstallationCategoryArtablRec RelatedCategory
        {
            get { return (InstallationCategoryArtablRec)getRelatedModel("category"); }
        }

        public CustomerRec RelatedCustomer
        {
            get { return (CustomerRec)getRelatedModel("cust"); }
        }

        public TechnicianArtablRec RelatedTechnician
        {
            get { return (TechnicianArtablRec)getRelatedModel("technician"); }
        }

        public DromologiaArtablRec RelatedDromologio
        {
            get { return (DromologiaArtablRec)getRelatedModel("drom"); }
        }

        /// <summary>
        /// Must match the name set in InstallationItemsTable, since the base class uses it to find
        /// the detail table.
        /// </summary>
        protected override string onGetLinesTableName()
        {
            return "installationItems";
        }

        /// <summary>
        /// Copies the header's INSTNO, DESCRIP and CUSTNO onto each line and assigns its line
        /// number, so the lines' composite key and customer index stay consistent with the header.
        /// </summary>
        protected override void onSetLineInheritedFields(Record rec, int lineNo)
        {
            InstallationItemRec lineRec = (InstallationItemRec)rec;
            lineRec.InstNo = InstallationNo;
            lineRec.Descrip = Description;
            lineRec.CustNo = CustNo;
            lineRec.LineNo = lineNo;
        }

        /// <summary>
        /// The code goes through the driver's FormatString, so it reaches the SQL filter in the
        /// driver's literal form rather than as bare text.
        /// </summary>
        protected override string onGetLinesFilter()
        {
            return "INSTNO = " + table.Database.Driver.FormatString(InstallationNo);
        }

		/// <summary>
		/// Asks the database whether the current code is used elsewhere. On refusal it fills msg
		/// with the captions of the blocking tables joined by ", ". On success msg is left
		/// untouched.
		/// </summary>
		public Boolean CanChangeCode(ref String msg)
		{
			List<Table> invalidTables = new List<Table>();
			if (!table.Database.CanChangeCode(this, InstallationNo, invalidTables))
			{
				List<String> invalidTableCaptions = invalidTables.ConvertAll(t => t.Caption);
				msg = "Ο κωδικός δεν μπορεί να αλλάξει γιατί η εγκατάσταση έχει κινήσεις\r\n\r\n(Πίνακες " + String.Join(", ", invalidTableCaptions) + ")";
				return false;
			}
			return true;
		}

		/// <summary>
		/// The old code is captured before the property is overwritten. Without that, the
		/// MassUpdate call and the cascade would only see the new code.
		/// </summary>
		public void ChangeCode(String newCode)
		{
			String oldCode = this.InstallationNo;
			String myFilter = "INSTNO = " + table.Database.Driver.FormatString(newCode);
			// MassUpdate receives the new-code expression first and the old-code expression
			// second. After that, the record's own code is set and the change is cascaded to
			// referencing tables.
			Table.MassUpdate(myFilter, "INSTNO = " + table.Database.Driver.FormatString(oldCode));
			this.InstallationNo = newCode;
			table.Database.CascadeChangeCode(this, oldCode, newCode);
		}

        protected override void onBeforeInsert()
        {
            base.onBeforeInsert();

            // The search text joins code, description, customer number and company with spaces. It
            // is rebuilt on every insert and update, so it never lags behind those four fields.
            KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(InstallationNo + " " + Description + " " + CustNo + " " + CustCompany);
        }

        protected override void onBeforeUpdate()
        {
            base.onBeforeUpdate();

            KeyboardNeutralSearch = QuarofenStr.KeyboardNeutral(InstallationNo + " " + Description + " " + CustNo + " " + CustCompany);
        }

        /// <summary>
        /// With ignoreErrors true, a missing form code or printer makes the method return silently;
        /// otherwise each case throws with its own message.
        /// </summary>
        public void Print(Boolean ignoreErrors)
        {
            String printFormCode;
            String printerName;
            Int32 trayNum;
            Int32 copies;

            findPrintingParameters(out printFormCode, out printerName, out trayNum, out copies);

            if (String.IsNullOrEmpty(printFormCode))
            {
                if (ignoreErrors)
                {
                    return;
                }
                throw new Exception("Η φόρμα εκτύπωσης δεν βρέθηκε");
            }
            if (printerName == null || printerName.Length == 0)
            {
                if (ignoreErrors)
                {
                    return;
                }
                throw new Exception("Δεν βρέθηκε εκτυπωτής");
            }

            // Lines are loaded only when none are in memory, so lines already held by the record
            // are printed as they are, without a reload.
            if (RelatedModelList("Lines") == null || RelatedModelList("Lines").Count == 0)
            {
                LoadLines();
            }

            CompanyData myCompanyData = ((EmDatabase)table.Database).CompanySettings.GetCompanyData();

            PrintFormMacros myMacros = new PrintFormMacros();
            // The header macros get the full line list, and each line below gets its own macros as
            // well; both are passed to the executor.
            EmPrintFormMacros.GeneratePrintFormMacros(myMacros, table, this, null, RelatedModelList("Lines"), default(EvriRio.Gsis.TaxMachineType));

            // One macro set is built per line, in list order, with this header passed as the
            // second record.
            List<PrintFormMacros> lineMacrosList = new List<PrintFormMacros>();
            foreach (Record lineRec in RelatedModelList("Lines"))
            {
                PrintFormMacros lineMacros = new PrintFormMacros();
                EmPrintFormMacros.GeneratePrintFormMacros(lineMacros, lineRec.Table, lineRec, this, RelatedModelList("Lines"), default(EvriRio.Gsis.TaxMachineType));
                lineMacrosList.Add(lineMacros);
            }

            ExecutorParams jobParams = new ExecutorParams(table.Database.Environment.RootTables);
            jobParams.JobCaption = "Εγκατάσταση " + InstallationNo;
            jobParams.PrinterName = printerName;
            // "NST" is the same code the category relation filters on, so form codes are looked up
            // in that domain.
            jobParams.PrintFormDomain = "NST";
            jobParams.PrintFormCode = printFormCode;
            jobParams.Copies = copies;
            jobParams.TrayNum = trayNum;

            new Executor().PrintAsForm(jobParams, myCompanyData, myMacros, lineMacrosList);
        }

        /// <summary>
        /// Parses the category's PrintFormInfo as fixed positions. Characters 0–3 hold the form
        /// code, character 5 holds the copy count, and the text from position 6 holds an optional
        /// printer prefix and an optional '&gt;' tray. For example, "INV1 2LASER&gt;3" gives form
        /// "INV1", 2 copies, tray 2 and a printer found by prefix "LASER".
        /// </summary>
        protected void findPrintingParameters(out String printFormCode, out String printerName, out Int32 trayNum, out Int32 copies)
        {
            printerName = null;
            trayNum = 0;
            copies = 1;
            String printInfo;

            printInfo = RelatedCategory.PrintFormInfo;

            // Όνομα φόρμας (τα πρώτα 4 γράμματα του PrintFormInfo).
            printFormCode = QuarofenStr.SubStr(printInfo, 0, 4).Trim();
            // With no form code the method stops here, leaving printerName null, trayNum 0 and
            // copies 1. Print then treats the empty form code as the failure.
            if (printFormCode.Length == 0)
            {
                return;
            }

            // Αντίγραφα της πλήρους εκτύπωσης (1 ή παραπάνω) – το έκτο γράμμα του PrintFormInfo
            copies = Cv.ToInteger(QuarofenStr.SubStr(printInfo, 5, 1));
            // A copy count below 1 is raised to 1.
            copies = Math.Max(copies, 1);

            // Το υπόλοιπο PrintFormInfo
            String rest = QuarofenStr.SubStr(printInfo, 6, 999).Trim();

            // Δίσκος εξόδου (αριθμός που ακολουθεί το '>')
            trayNum = 0;
            Int32 pos = rest.IndexOf(">");
            if (pos != -1)
            {
                trayNum = Cv.ToInteger(QuarofenStr.SubStr(rest, pos + 1, 999).Trim());
                // The number after '>' is reduced by one, so ">3" yields tray 2. Without '>' the
                // tray stays 0.
                trayNum = trayNum - 1;
                // Cuts the '>' part off, so only the printer prefix remains in rest.
                rest = QuarofenStr.SubStr(rest, 0, pos);
            }

            // Το εκτυπωτικό (δεν συμπεριλαμβάνει το '>')
            printerName = string.Empty;
            if (rest.Length > 0)
            {
                printerName = PrinterManager.FindPrinterByPrefix(rest);
            }

            // Printer fallback runs in order: prefix match, then the environment's default
            // printer, then the Windows default. Each step runs only if the previous one left the
            // name null or empty.
            if (printerName == null || printerName.Length == 0)
            {
                printerName = table.Database.Environment.DefaultPrinter;
            }
            if (printerName == null || printerName.Length == 0)
            {
                printerName = PrinterManager.GetWindowsDefaultPrinter();
            }
        }
    }
}
