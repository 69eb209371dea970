/*
 * Builds a tab-delimited journal file of sales or purchase documents and prints it as a report. In
 * modes 0 and 1, onRun opens its own database connection and loads document-type, payment-mode and
 * VAT-rate lookups from ARTABL. It then writes one line to textFileName for each positive VAT slot
 * of each selected document. Next it reads that file back and prints each line either split into
 * fixed columns (modes 0 and 2) or as it stands (mode 1). Modes 0 and 2 also print per-type totals
 * from the static parastData lists, which are filled while the file is written. Prepare must run
 * before onRun, because it stores the criteria and the branch code used for every line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;
using Em.Artabl.Records;
using EvriRio.DAL;

namespace Em
{
	internal class JournalCSV : EmReportBase
	{
        /// <summary>
        /// isSales picks each sales/purchase pair of tables, fields and captions below. txtFileName
        /// is the file that onRun writes, reads or both. The what value selects the mode: 0 builds
        /// the file and prints it in columns with totals, 1 builds it and prints the raw lines, and
        /// 2 prints an existing file in columns with totals.
        /// </summary>
        public JournalCSV(bool isSales, EmDatabase database, string txtFileName, int what)
			: base(database)
		{
			this.isSales = isSales;

            // This caption is only provisional, because Prepare replaces it with the chosen
            // journal's description and date range.
            Caption = "Ημερολόγιο Γέφυρας " + (isSales ? "Πωλήσεων" : "Αγορών") + " CSV";
			personTableName = isSales ? "arcust" : "apvend";
			personFieldName = isSales ? "CUSTNO" : "VENDNO";
			personCaption = isSales ? "Πελάτης" : "Προμηθευτής";
			personCaptionGen = isSales ? "Πελάτη" : "Προμηθευτή";
			journalSubtable = isSales ? database.Artabl.SaleJournals : database.Artabl.PurchJournals;
			invCodeSubtable = isSales ? database.Artabl.SaleTypes : database.Artabl.PurchTypes;

			personTable = database.GetTable(personTableName);
			// masterTable (armast or apmast) supplies the primary keys of the documents that
			// fillTempTable exports.
			masterTable = database.GetTable(isSales ? "armast" : "apmast");
            
            textFileName = txtFileName;
            whatToDo = what;
		}

		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, isSales);
		}

		/// <summary>
		/// Accepts only the Criteria type returned by CreateCriteria and throws on anything else.
		/// It stores those criteria for fillTempTable and builds the caption from the journal
		/// description plus whichever date bounds are set, where DateTime.MinValue counts as unset.
		/// </summary>
		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, System.Windows.Forms.Form ownerForm)
		{
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");

			this.criteria = (Criteria)criteria;
            foreach (ArtablRec record in invCodeSubtable.LoadRecords())
            {
                invCodeSigns[record.PaCode] = QuarofenStr.Sign(record.PaPar08, 0, 1);
            }

			Caption = journalSubtable.GetDescription(this.criteria.JournalCode);
            Caption += " Γέφυρας CSV";

			if (this.criteria.FromDate != DateTime.MinValue)
				Caption += " από " + Cv.ToString(this.criteria.FromDate);

			if (this.criteria.ToDate != DateTime.MinValue)
				Caption += " εως " + Cv.ToString(this.criteria.ToDate);

            // The branch code kept here is written unchanged, apart from padding, into the
            // YPOKATAST field of every exported line.
            ypokat = this.criteria.Ypokat;

			return true;
		}

		/// <summary>
		/// Headers are printed only in modes 0 and 2, and their widths match the column widths used
		/// by workOnTextLine. Raw mode 1 output therefore has no column titles.
		/// </summary>
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
            if ( (whatToDo == 0) || (whatToDo == 2) )
            {
                base.standardPageHeader(paginator);
                paginator.AddString("Ημ/νία", 10, System.Windows.Forms.HorizontalAlignment.Center);
                paginator.AddString("Υπ", 2, System.Windows.Forms.HorizontalAlignment.Left);
                if (isSales)
                { paginator.AddString("ΑΦΜ Πελ. ", 9, System.Windows.Forms.HorizontalAlignment.Left); }
                else
                { paginator.AddString("ΑΦΜ Προμ.", 9, System.Windows.Forms.HorizontalAlignment.Left); }
                paginator.AddString("Τυπ", 3, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("ΣΕ", 2, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("Αριθμ.", 6, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("Μ", 1, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("Επωνυμία", 40, System.Windows.Forms.HorizontalAlignment.Center);
                paginator.AddString("ΔΟΥ", 15, System.Windows.Forms.HorizontalAlignment.Center);
                paginator.AddString("Διεύθυνση", 30, System.Windows.Forms.HorizontalAlignment.Center);
                paginator.AddString("Πόλη", 20, System.Windows.Forms.HorizontalAlignment.Center);
                paginator.AddString("Ε", 1, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("% ΦΠΑ", 5, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("Καθ.αξία", 11, System.Windows.Forms.HorizontalAlignment.Center);
                paginator.AddString("ΦΠΑ", 11, System.Windows.Forms.HorizontalAlignment.Center);
                paginator.LineFinished(null);
                paginator.AddString("----------", 10, System.Windows.Forms.HorizontalAlignment.Center);
                paginator.AddString("--", 2, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString(new string('-', 9), 9, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("---", 3, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("--", 2, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("------", 6, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("-", 1, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString(new string('-', 40), 40, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString(new string('-', 15), 15, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString(new string('-', 30), 30, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString(new string('-', 20), 20, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("-", 1, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString("-----", 5, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString(new string('-', 11), 11, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.AddString(new string('-', 11), 11, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.LineFinished(null);
            }
		}

        /// <summary>
        /// Opens a separate connection to the same database for the raw SQL used while building the
        /// file. The finally block closes and disconnects it even if building throws. In mode 2 it
        /// connects and closes without doing anything else, so the existing file and any parastData
        /// totals from an earlier build in this process are left as they are.
        /// </summary>
        private void prepareTempFile()
        {
                var dd = DatabaseDriver.Create(database.Environment.Connection);
            try
            {
                dd.Connect();
                dd.OpenDatabase(database.DbName);

                // fillArtablDict must run first: it clears the parastData totals and fills the
                // lookups that fillTempTable reads for every line it writes.
                if (whatToDo < 2)
                {
                    fillArtablDict(dd);
                    fillTempTable(dd);
                }
            }
            finally
            {
                dd.CloseDatabase();
                dd.Disconnect();
            }
        }

        protected override void onRun(IReportPaginator paginator)
		{
            prepareTempFile();
            // In mode 2 nothing is written first, so the file must already exist or ReadAllLines
            // throws.
            var lines = File.ReadAllLines(textFileName);
            for (int mindx = 0; mindx < lines.Length; mindx++)
            {
                // Cancelling returns at once, which skips ReportFinished and the deletion below
                // and leaves the text file on disk.
                if (paginator.Canceled) return;
                // Uses integer percent, e.g. line index 25 of 50 gives 50. An empty file never
                // enters the loop, so there is no division by zero.
                paginator.NotifyProgress(mindx * 100 / lines.Length);

                if (whatToDo != 1) { workOnTextLine(paginator, lines[mindx]); }
                else { copyTextLine(paginator, lines[mindx]); }
            }

            if ((whatToDo == 0) || (whatToDo == 2))
            {
                paginator.AddString(new string('-', 180), 180, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.LineFinished(null);

                printCSVTotals(paginator);
            }

            paginator.ReportFinished();

            // The file is removed in every mode except 2, and any failure to delete it is ignored.
            if (whatToDo != 2)
            {
                try { File.Delete(textFileName); }
                catch { }
            }
		}

        /// <summary>
        /// Prints the whole line as one field at its own length, with its tab characters left in
        /// place.
        /// </summary>
        private void copyTextLine(IReportPaginator paginator, string txtLine)
        {
                paginator.AddString(txtLine, txtLine.Length, System.Windows.Forms.HorizontalAlignment.Left);
                paginator.LineFinished(null);
        }

        /// <summary>
        /// Expects at least 15 tab-separated fields in the order that fillSalePurchRecord writes
        /// them; a shorter line throws IndexOutOfRangeException. The last three fields are numeric
        /// and are right-aligned.
        /// </summary>
        private void workOnTextLine(IReportPaginator paginator, string txtLine)
        {
            var dtParts = txtLine.Split('\t');
            paginator.AddString(dtParts[0], 10, System.Windows.Forms.HorizontalAlignment.Left);   // PARASTDATE
            paginator.AddString(dtParts[1], 2, System.Windows.Forms.HorizontalAlignment.Left);    // YPOKATAST
            paginator.AddString(dtParts[2], 9, System.Windows.Forms.HorizontalAlignment.Left);    // AFMPELATH
            paginator.AddString(dtParts[3], 3, System.Windows.Forms.HorizontalAlignment.Left);    // TYPOSPARAST
            paginator.AddString(dtParts[4], 2, System.Windows.Forms.HorizontalAlignment.Left);    // SEIRAPARAST
            paginator.AddString(dtParts[5], 6, System.Windows.Forms.HorizontalAlignment.Left);    // ARPARAST
            paginator.AddString(dtParts[6], 1, System.Windows.Forms.HorizontalAlignment.Left);    // METRHTOIS
            paginator.AddString(dtParts[7], 40, System.Windows.Forms.HorizontalAlignment.Left);   // EPONYMIA
            paginator.AddString(dtParts[8], 15, System.Windows.Forms.HorizontalAlignment.Left);   // DOY
            paginator.AddString(dtParts[9], 30, System.Windows.Forms.HorizontalAlignment.Left);  // DIEYUYNSH
            paginator.AddString(dtParts[10], 20, System.Windows.Forms.HorizontalAlignment.Left);   // POLH
            paginator.AddString(dtParts[11], 1, System.Windows.Forms.HorizontalAlignment.Left);   // TYPOSEIDOYS
            paginator.AddString(dtParts[12], 5, System.Windows.Forms.HorizontalAlignment.Right);   // SYNTFPA
            paginator.AddString(dtParts[13], 11, System.Windows.Forms.HorizontalAlignment.Right);   // AKSIA
            paginator.AddString(dtParts[14], 11, System.Windows.Forms.HorizontalAlignment.Right);  // FPA
            paginator.LineFinished(null);
        }

        /// <summary>
        /// Prints one row per document type whose count is above zero, then a grand total row. The
        /// amounts are multiplied by the type's sign, e.g. sign -1 with totals 120.00 and 28.80
        /// prints -120.00 and -28.80 and subtracts them from the grand totals. The count is never
        /// signed.
        /// </summary>
        private void printCSVTotals(IReportPaginator paginator)
        {
            decimal totalAmount = 0;
            decimal totalFpa = 0;
            int totalCount = 0;
            decimal mcAmount = 0;
            decimal mcFpa = 0;
            int mcSign = 0;

            paginator.AddString("ΚΩΔ", 3, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Παραστατικό", 40, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Πλήθος", 6, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Σύνολο Αξία", 11, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("Σύνολο ΦΠΑ", 11, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.LineFinished(null);
            paginator.AddString("----", 3, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(new string('-', 40), 40, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("------", 6, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(new string('-', 11), 11, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(new string('-', 11), 11, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.LineFinished(null);

            // Rows follow parastData's index order, which is the order in which the document types
            // came back from the ARTABL query.
            int totalLines = parastData.getItemCount();
            for (int i = 0; i < totalLines; i++)
            {
                if (parastData.getCount(i) > 0)
                {
                    paginator.AddString(parastData.getJournalCSVCode(i), 3, System.Windows.Forms.HorizontalAlignment.Left);
                    paginator.AddString(parastData.getDesc(i), 40, System.Windows.Forms.HorizontalAlignment.Left);
                    paginator.AddInteger(parastData.getCount(i), 6);
                    mcSign = parastData.getSign(i);
                    mcAmount = parastData.getAmount(i) * mcSign;
                    mcFpa = parastData.getFpa(i) * mcSign;
                    paginator.AddDecimal(mcAmount, 11, 2);
                    paginator.AddDecimal(mcFpa, 11, 2);
                    totalAmount += mcAmount;
                    totalFpa += mcFpa;
                    totalCount += parastData.getCount(i);
                    paginator.LineFinished(null);
                }
            }
            paginator.AddString("----", 3, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(new string('-', 40), 40, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString("------", 6, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(new string('-', 11), 11, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddString(new string('-', 11), 11, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.LineFinished(null);
            paginator.AddString("Σύνολα", 44, System.Windows.Forms.HorizontalAlignment.Left);
            paginator.AddInteger(totalCount, 6);
            paginator.AddDecimal(totalAmount, 11, 2);
            paginator.AddDecimal(totalFpa, 11, 2);
            paginator.LineFinished(null);
        }

        /// <summary>
        /// Rebuilds the three lookups read while writing lines: document types with their CSV code
        /// and sign go into parastData, payment-term codes with a payment mode go into troposPlir,
        /// and VAT codes with their rate go into syntFPA.
        /// </summary>
        private void fillArtablDict(DatabaseDriver dd)
        {
            String Code = "";
            String JournalCSV = "";
            String Desc = "";
            Int32 Sign;
            String Fpapar = "";
            Decimal SynthFpa = 0;
            String tropos = "2";
            String izgari = "NnΝν";
            List<IModel> recs = new List<IModel>();

            // parastData is static and outlives each run, so it must be cleared here or every type
            // would be added again and its old totals kept.
            parastData.clearLists();
            troposPlir = new Dictionary<String, String>();
            syntFPA = new Dictionary<String, Decimal>();

            string itemFilter = "";
            if (isSales)
            {
                itemFilter = "SELECT PA_CODE, PA_DESCR, PA_PAR07 FROM ARTABL WHERE PIN_CODE='PVL'";
            }
            else
            {
                itemFilter = "SELECT PA_CODE, PA_DESCR, PA_PAR07 FROM ARTABL WHERE PIN_CODE='AGR'";
            }
            dd.ExecuteQuery(itemFilter, EvriRio.ModelBase.DefaultFactory, recs);
            foreach (IModel rec in recs)
            {
                Code = Cv.ToString(rec["PA_CODE"]);
                Desc = Cv.ToString(rec["PA_DESCR"]);
                // This sign later decides whether a type's totals count as positive or negative in
                // printCSVTotals.
                Sign = QuarofenStr.Sign(Cv.ToString(rec["PA_PAR07"]), 0, 1);
                // The CSV type code is the ARTABL code with a side prefix, e.g. code "TP" gives
                // "0TP" for sales and "1TP" for purchases.
                if (isSales)
                {
                    JournalCSV = "0" + Code;
                }
                else
                {
                    JournalCSV = "1" + Code;
                }
                parastData.addToLists(Code, JournalCSV, Desc, Sign);
            }

            recs.Clear();
            itemFilter = "SELECT PA_CODE, PA_PAR01 FROM ARTABL WHERE PIN_CODE='TRM'";
            dd.ExecuteQuery(itemFilter, EvriRio.ModelBase.DefaultFactory, recs);
            foreach (IModel rec in recs)
            {
                Code = Cv.ToString(rec["PA_CODE"]);
                Fpapar = Cv.ToString(rec["PA_PAR01"]);
                // Only the first character of a non-empty PA_PAR01 is checked. izgari holds upper
                // and lower case N in both Latin and Greek letters, so a match gives mode "1" and
                // any other character gives "2".
                if (Fpapar.Length > 0)
                {
                    Fpapar = Fpapar.Substring(0, 1);
                    if (izgari.IndexOf(Fpapar) > -1)
                    { 
                        tropos = "1"; 
                    }
                    else
                    {
                        tropos = "2";
                    }
                }
                // Dictionary.Add throws ArgumentException if two TRM rows share a PA_CODE, and the
                // same holds for FPA rows at syntFPA.Add.
                troposPlir.Add(Code, tropos);
            }

            recs.Clear();
            itemFilter = "SELECT PA_CODE, PA_PAR01 FROM ARTABL WHERE PIN_CODE='FPA'";
            dd.ExecuteQuery(itemFilter, EvriRio.ModelBase.DefaultFactory, recs);
            foreach (IModel rec in recs)
            {
                Code = Cv.ToString(rec["PA_CODE"]);
                // Rates are keyed by PA_CODE, and fillSalePurchRecord looks up "01" to "08", so
                // VAT slot n takes its rate from the FPA row whose code is "0n".
                SynthFpa = Cv.ToDecimal(rec["PA_PAR01"]);
                syntFPA.Add(Code, SynthFpa);
            }
        }

        private void createTempTable(DatabaseDriver dd)
        {
            string cmdStr = "CREATE TABLE IF NOT EXISTS TMPCSVTABLE(";
            cmdStr += "PARASTDATE CHAR(10),";       // Ημερομηνία παραστατικού
            cmdStr += "YPOKATAST CHAR(2),";         // Κωδικός υποκαταστήματος
            cmdStr += "AFMPELATH CHAR(9),";         // Αφμ πελάτη ή προμηθευτή
            cmdStr += "TYPOSPARAST CHAR(3),";       // Κωδικός παραστατικού
            cmdStr += "SEIRAPARAST CHAR(2),";       // Σειρά παραστατικού
            cmdStr += "ARPARAST CHAR(6),";          // Αριθμός παραστατικού
            cmdStr += "METRHTOIS CHAR(1),";         // Τρόπος πληρωμής
            cmdStr += "EPONYMIA CHAR(40),";         // Επωνυμία
            cmdStr += "DOY CHAR(15),";              // Δ.Ο.Υ
            cmdStr += "DIEYUYNSH CHAR(30),";        // Διεύθυνση
            cmdStr += "POLH CHAR(20),";             // Πόλη
            cmdStr += "TYPOSEIDOYS CHAR(1),";       // Τύπος είδους
            cmdStr += "SYNTFPA REAL,";              // Συντελεστής ΦΠΑ
            cmdStr += "AKSIA REAL,";                // Αξία
            cmdStr += "FPA REAL);";                 // ΦΠΑ
            dd.ExecuteNonQuery(cmdStr);

            string delStr = "DELETE FROM TMPCSVTABLE;";
            dd.ExecuteNonQuery(delStr);
        }

        /// <summary>
        /// Overwrites textFileName and writes the documents selected by the criteria in the order
        /// of the chosen sort. The using block disposes the writer, so the file is flushed before
        /// onRun reads it back. GetSqlFilter throws if the chosen journal no longer exists.
        /// </summary>
        private void fillTempTable(DatabaseDriver dd)
        {
            using (StreamWriter outputFile = new StreamWriter(textFileName))
            {
                var primaryKeys = masterTable.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());
                for (int indx = 0; indx < primaryKeys.Count; indx++)
                {
                    fillSalePurchRecord(primaryKeys[indx], dd, outputFile);
                }
            }
        }

        /// <summary>
        /// Writes one line for each of VAT slots 1 to 8 whose net amount is positive. Each line
        /// repeats the same 12 document fields and then adds rate, amount and VAT, giving 15
        /// fields. Afterwards the document's summed amounts and a count of one are added to its
        /// type in parastData; the count rises even when no slot was positive.
        /// </summary>
        private void fillSalePurchRecord(PrimaryKey primKey, DatabaseDriver dd, StreamWriter swr)
        {
            String Delimchar = "\t";
            List<IModel> invList = getInvData(primKey, dd);
            // The row for this key, and below the person row for its code, are expected to exist,
            // because indexing an empty result list throws.
            IModel invModel = invList[0];

            string thePersonCode = "";
            if (isSales)
            {
                thePersonCode = Cv.ToString(invModel["CUSTNO"]);
            }
            else
            {
                thePersonCode = Cv.ToString(invModel["VENDNO"]);
            }

            IModel persModel = getCustData(thePersonCode, dd)[0];
            
            String skipLine = "";
            DateTime PARASTDATE = Cv.ToDateTime(invModel["INVDTE"]);
            string YPOKATAST = ypokat;
            // A one-character branch code is left-padded with a space, e.g. "1" becomes " 1".
            // Longer codes pass through unchanged.
            if (YPOKATAST.Length == 1) { YPOKATAST = " " + YPOKATAST; }
            string AFMPELATH = fixCorLength(Cv.ToString(persModel["AFM"]), 9);
            string theInvCode = Cv.ToString(invModel["INVCODE"]);
            // Looks the document type up by INVCODE and truncates the result to 3 characters, e.g.
            // "0ABC" becomes "0AB". The field is empty when INVCODE is not among the loaded types.
            string TYPOSPARAST = fixCorLength(parastData.getJournalCSVCode(theInvCode), 3);
            string SEIRAPARAST = fixCorLength(Cv.ToString(invModel["SEIRA"]), 2);
            string ARPARAST = fixCorLength(Cv.ToString(invModel["INVNO"]), 6);
            // A document without payment terms (no TRM row) is written with the default mode "2".
            string METRHTOIS = troposPlir.TryGetValue(Cv.ToString(invModel["PTERMS"]), out string tropos) ? tropos : "2";
            // The name comes from the document's COMPANY field, not from the person record. Quotes
            // are doubled before truncating, so the added quote counts toward the 40-character
            // limit.
            string EPONYMIA = fixCorLength((fixSingleQuote(Cv.ToString(invModel["COMPANY"]))), 40);
            string DOY = fixCorLength(fixSingleQuote(Cv.ToString(persModel["GLLINK"])), 15);
            string DIEYUYNSH = fixCorLength(fixSingleQuote(Cv.ToString(persModel["ADDRESS1"])), 30);
            string POLH = fixCorLength(fixSingleQuote(Cv.ToString(persModel["CITY"])), 20);
            string TYPOSEIDOYS = "2";

            // In a custom .NET format the "/" is replaced by the current culture's date separator.
            String partLine = PARASTDATE.ToString("dd/MM/yyyy") + Delimchar;
            partLine += YPOKATAST + Delimchar + AFMPELATH + Delimchar;
            partLine += TYPOSPARAST + Delimchar + SEIRAPARAST + Delimchar;
            partLine += ARPARAST + Delimchar + METRHTOIS + Delimchar;
            partLine += EPONYMIA + Delimchar + DOY + Delimchar;
            partLine += DIEYUYNSH + Delimchar + POLH + Delimchar;
            partLine += TYPOSEIDOYS + Delimchar;

            Decimal TotalAmount = 0;
            Decimal TotalFpa = 0;
            Decimal Amount;
            Decimal Fpa;
            // Each slot adds the base and EP parts. For example, SUB1 100 plus EPSUB1 20 gives
            // 120, and TAX1 24 plus EPTAX1 4.80 gives 28.80; with FPA rate 24 the line ends
            // "24.00\t120.00\t28.80". A zero or negative slot writes nothing and stays out of the
            // totals.
            Amount = (Cv.ToDecimal(invModel["SUB1"]) + Cv.ToDecimal(invModel["EPSUB1"]));
            Fpa = (Cv.ToDecimal(invModel["TAX1"]) + Cv.ToDecimal(invModel["EPTAX1"]));
            if (Amount > 0)
            {
                Decimal SYNTFPA = getSyntFPA("01");
                skipLine = getAksiaStr(SYNTFPA, Amount, Fpa, Delimchar);
                swr.WriteLine(partLine + skipLine);
                TotalAmount += Amount;
                TotalFpa += Fpa;
            }
            Amount = (Cv.ToDecimal(invModel["SUB2"]) + Cv.ToDecimal(invModel["EPSUB2"]));
            Fpa = (Cv.ToDecimal(invModel["TAX2"]) + Cv.ToDecimal(invModel["EPTAX2"]));
            if (Amount > 0)
            {
                Decimal SYNTFPA = getSyntFPA("02");
                skipLine = getAksiaStr(SYNTFPA, Amount, Fpa, Delimchar);
                swr.WriteLine(partLine + skipLine);
                TotalAmount += Amount;
                TotalFpa += Fpa;
            }
            Amount = (Cv.ToDecimal(invModel["SUB3"]) + Cv.ToDecimal(invModel["EPSUB3"]));
            Fpa = (Cv.ToDecimal(invModel["TAX3"]) + Cv.ToDecimal(invModel["EPTAX3"]));
            if (Amount > 0)
            {
                Decimal SYNTFPA = getSyntFPA("03");
                skipLine = getAksiaStr(SYNTFPA, Amount, Fpa, Delimchar);
                swr.WriteLine(partLine + skipLine);
                TotalAmount += Amount;
                TotalFpa += Fpa;
            }
            Amount = (Cv.ToDecimal(invModel["SUB4"]) + Cv.ToDecimal(invModel["EPSUB4"]));
            Fpa = (Cv.ToDecimal(invModel["TAX4"]) + Cv.ToDecimal(invModel["EPTAX4"]));
            if (Amount > 0)
            {
                Decimal SYNTFPA = getSyntFPA("04");
                skipLine = getAksiaStr(SYNTFPA, Amount, Fpa, Delimchar);
                swr.WriteLine(partLine + skipLine);
                TotalAmount += Amount;
                TotalFpa += Fpa;
            }
            Amount = (Cv.ToDecimal(invModel["SUB5"]) + Cv.ToDecimal(invModel["EPSUB5"]));
            Fpa = (Cv.ToDecimal(invModel["TAX5"]) + Cv.ToDecimal(invModel["EPTAX5"]));
            if (Amount > 0)
            {
                Decimal SYNTFPA = getSyntFPA("05");
                skipLine = getAksiaStr(SYNTFPA, Amount, Fpa, Delimchar);
                swr.WriteLine(partLine + skipLine);
                TotalAmount += Amount;
                TotalFpa += Fpa;
            }
            Amount = (Cv.ToDecimal(invModel["SUB6"]) + Cv.ToDecimal(invModel["EPSUB6"]));
            Fpa = (Cv.ToDecimal(invModel["TAX6"]) + Cv.ToDecimal(invModel["EPTAX6"]));
            if (Amount > 0)
            {
                Decimal SYNTFPA = getSyntFPA("06");
                skipLine = getAksiaStr(SYNTFPA, Amount, Fpa, Delimchar);
                swr.WriteLine(partLine + skipLine);
                TotalAmount += Amount;
                TotalFpa += Fpa;
            }
            Amount = (Cv.ToDecimal(invModel["SUB7"]) + Cv.ToDecimal(invModel["EPSUB7"]));
            Fpa = (Cv.ToDecimal(invModel["TAX7"]) + Cv.ToDecimal(invModel["EPTAX7"]));
            if (Amount > 0)
            {
                Decimal SYNTFPA = getSyntFPA("07");
                skipLine = getAksiaStr(SYNTFPA, Amount, Fpa, Delimchar);
                swr.WriteLine(partLine + skipLine);
                TotalAmount += Amount;
                TotalFpa += Fpa;
            }
            Amount = (Cv.ToDecimal(invModel["SUB8"]) + Cv.ToDecimal(invModel["EPSUB8"]));
            Fpa = (Cv.ToDecimal(invModel["TAX8"]) + Cv.ToDecimal(invModel["EPTAX8"]));
            if (Amount > 0)
            {
                Decimal SYNTFPA = getSyntFPA("08");
                skipLine = getAksiaStr(SYNTFPA, Amount, Fpa, Delimchar);
                swr.WriteLine(partLine + skipLine);
                TotalAmount += Amount;
                TotalFpa += Fpa;
            }
            // Both calls match on the trimmed code, so an INVCODE with no loaded type changes
            // nothing.
            parastData.addToTotala(theInvCode, TotalAmount, TotalFpa);
            parastData.increaseCounter(theInvCode);
        }

        /// <summary>
        /// Builds a WHERE clause from every primary key column, doubling any single quotes in the
        /// values. For example, INVCODE TP and INVNO 12 give " WHERE INVCODE='TP' AND INVNO='12' ".
        /// </summary>
        private List<IModel> getInvData(PrimaryKey pkey, DatabaseDriver dd)
        {
            List<IModel> invList = new List<IModel>();
            string whereStr = " WHERE ";
            foreach (System.Collections.Generic.KeyValuePair<string, object> kvp in pkey)
            {
                whereStr += (kvp.Key + "='" + Convert.ToString(kvp.Value).Replace("'", "''") + "' AND ");
            }
            // Cutting 4 characters removes the final "AND ", which leaves a trailing space.
            if (whereStr.Length > 6)
            { whereStr = whereStr.Substring(0, whereStr.Length - 4); }

            string numCustStr = "";
            string fldCustStr = "";
            if (isSales)
            {
                numCustStr = "ARMAST";
                fldCustStr = "CUSTNO";
            }
            else
            {
                numCustStr = "APMAST";
                fldCustStr = "VENDNO";
            }

            string itemFilter = "SELECT INVCODE, SEIRA, INVNO, INVDTE, " + fldCustStr + ", COMPANY, PTERMS, TAX1,TAX2,TAX3,TAX4,TAX5,TAX6,TAX7,TAX8, SUB1,SUB2,SUB3,SUB4,SUB5,SUB6,SUB7,SUB8, EPTAX1, EPTAX2, EPTAX3, EPTAX4, EPTAX5, EPTAX6, EPTAX7, EPTAX8, EPSUB1, EPSUB2, EPSUB3, EPSUB4, EPSUB5, EPSUB6, EPSUB7, EPSUB8 FROM " + numCustStr + whereStr;
            dd.ExecuteQuery(itemFilter, EvriRio.ModelBase.DefaultFactory, invList);
            return invList;
        }

        /// <summary>
        /// Fetches the tax number, address, city and GLLINK (written out as the tax office) of the
        /// customer or vendor with this code, doubling any quotes in the code.
        /// </summary>
        private List<IModel> getCustData(string custNo, DatabaseDriver dd)
        {
            List<IModel> custList = new List<IModel>();
            string custStr = "";
            string ncustStr = "";
            if (isSales) { custStr = "ARCUST"; ncustStr = "CUSTNO"; }
            else { custStr = "APVEND"; ncustStr = "VENDNO"; };
            string itemFilter = "SELECT AFM, ADDRESS1, CITY, GLLINK FROM " + custStr + " WHERE " + ncustStr + "='" + custNo.Replace("'", "''") + "'";
            dd.ExecuteQuery(itemFilter, EvriRio.ModelBase.DefaultFactory, custList);
            return custList;
        }

        /// <summary>
        /// Returns 0 for a VAT slot that has no FPA row, so that line shows a rate of "0.00".
        /// </summary>
        private Decimal getSyntFPA(String vatKey)
        {
            if (syntFPA.ContainsKey(vatKey))
            {
                return syntFPA[vatKey];
            }
            return 0;
        }

        /// <summary>
        /// Doubles only the first single quote: "A'B" becomes "A''B", and "a'b'c" becomes "a''b'c".
        /// </summary>
        private string fixSingleQuote(string inStr)
        {
            int pos = inStr.IndexOf("'");
            if (pos > -1)
            {
                return (inStr.Substring(0, pos) + "'" + inStr.Substring(pos));
            }
            return inStr;
        }

        /// <summary>
        /// Trims, then truncates to len characters, and never pads, e.g. "  ABCD " with len 3 gives
        /// "ABC".
        /// </summary>
        private string fixCorLength(string instr, int len)
        {
            string retStr = instr.Trim();
            if (retStr.Length > len)
            {
                retStr = retStr.Substring(0, len);
            }
            return retStr;
        }

        /// <summary>
        /// Formats all three values with two decimals and no group separators, using the current
        /// culture's decimal mark. For example, 24 gives "24.00", 1234.5 gives "1234.50" and -5
        /// gives "-5.00".
        /// </summary>
        private string getAksiaStr(Decimal syntfpa, Decimal aksia, Decimal fpa, String delimChar)
        {
            return (syntfpa.ToString("#0.00") + delimChar + aksia.ToString("#######0.00") + delimChar + fpa.ToString("#######0.00"));
        }

		/// <summary>
		/// Selection screen for this report: sort order, a required journal, a date range, and a
		/// two-character branch code that defaults to "01".
		/// </summary>
		public class Criteria : BaseCriteria
		{
            public Criteria(EmDatabase database, bool isSales)
                : base(database, (isSales ? "Ημερολόγια Γέφυρας Πωλήσεων CSV" : "Ημερολόγια Γέφυρας Αγορών CSV"), (isSales ? "journalsBridgeVerificationSalesCSV" : "journalsBridgeVerificationPurchasesCSV"))
			{
				this.isSales = isSales;
				personCaption = isSales ? "Πελάτης" : "Προμηθευτής";
				personCaptionGen = isSales ? "πελάτη" : "προμηθευτή";
				journalsSubTable = isSales ? database.Artabl.SaleJournals : database.Artabl.PurchJournals;
				personTable = isSales ? database.Customers : database.Vendors;
				personFieldName = isSales ? "CUSTNO" : "VENDNO";
				init();
			}
            
            private void init()
			{
				Orders.Add(new Order("Ημερομηνία", "invdte, invcode, seira, invno"));
				Orders.Add(new Order("Κωδικό " + personCaptionGen, personFieldName + ", invdte, invcode, seira, invno"));
				Orders.Add(new Order("Επωνυμία", "company, invdte, invcode, seira, invno"));
				Orders.Add(new Order("Παραστατικό", "invcode, seira, invno"));
				Orders.Add(new Order("Παραστατικό - Ημερομηνία", "invcode, invdte, seira, invno"));
                
				// The default date range ends today, and its start comes from
				// QuarofenDate.StartOfMonth.
				dateCriterio = new DateRangeCriterio("Ημερομηνία", "Date", QuarofenDate.StartOfMonth(DateTime.Today), DateTime.Today);
				codeCriterio = new LookupRangeCriterio(personCaption, "Code", personTable, personFieldName, 10, "COMPANY", 20);
				nameCriterio = new LookupRangeCriterio("Επωνυμία", "Name", personTable, "COMPANY", 30);

                // Limited to 2 characters; fillSalePurchRecord left-pads a one-character value
                // with a space.
                ypokatCriterio = new StringCriterio("Κωδικός Υποκαταστήματος", "Ypokat", 2, "01");
                
				criteria.Add(new OrderCriterio("Ταξινόμηση με", orders));
				criteria.Add(new GapCriterio());
				criteria.Add(new SingleLookupCriterio("Ημερολόγιο", "Journal", ((EmDatabase)Database).Artabl, "PA_CODE", 4, "PA_DESCR", 30, journalsSubTable.GetSqlFilter()));
				criteria.Add(dateCriterio);
				criteria.Add(new GapCriterio());
				criteria.Add(ypokatCriterio);
			}
                        
            public bool ShowTxnsLines
			{
				get { return boolField("ShowTxnsLines"); }
				set { setField("ShowTxnsLines", value); }
			}

			public bool ShowTotalsOnly
			{
				get { return boolField("ShowTotalsOnly"); }
				set { setField("ShowTotalsOnly", value); }
			}

			public bool TotalsPerDay
			{
				get { return boolField("TotalsPerDay"); }
				set { setField("TotalsPerDay", value); }
			}

			public bool TxnsSubtotalsAnalysis
			{
				get { return boolField("TxnsSubtotalsAnalysis"); }
				set { setField("TxnsSubtotalsAnalysis", value); }
			}
            
            public string JournalCode
			{
				// Reads the value stored under "Journal", the variable name of the
				// SingleLookupCriterio added in init.
				get { return Cv.ToString(this["Journal"]); }
				set { setField("Journal", value); }
			}

			public DateTime FromDate
			{
				// The keys are built from the date criterio's variable name, so "Date" gives
				// "DateFrom" here and "DateTo" for ToDate.
				get { return Cv.ToDateTime(this[dateCriterio.VariableName + "From"]); }
				set { setField(dateCriterio.VariableName + "From", value); }
			}

			public DateTime ToDate
			{
				get { return Cv.ToDateTime(this[dateCriterio.VariableName + "To"]); }
				set { setField(dateCriterio.VariableName + "To", value); }
			}

            public string Ypokat
            {
                get { return Cv.ToString(this["Ypokat"]); }
                set {  }
            }

			/// <summary>
			/// A null or empty journal is rejected with a message before the base validation runs.
			/// </summary>
			protected override bool onValidate(System.Windows.Forms.Form ownerForm)
			{
				if (JournalCode == null || JournalCode.Length == 0)
				{
					Quest.Inform("Πρέπει να επιλέξετε ημερολόγιο", ownerForm);
					return false;
				}

				return base.onValidate(ownerForm);
			}

			/// <summary>
			/// Reloads the chosen journal, throwing if it is not found, and combines its INVCODE
			/// filter with the person code range, the name range and the INVDTE date range.
			/// </summary>
			protected override string onGetSqlFilter()
			{
				JournalArtablRec rec = (JournalArtablRec)journalsSubTable.LoadRec(JournalCode);

				if (rec == null)
				{
					throw new Exception("Το ημερολόγιο δεν βρέθηκε");
				}

				return SqlSyntax.And(new List<string>
					{
						rec.GetSqlFilter("INVCODE"),
						codeCriterio.GetSqlFilter(Database.Driver, this, personFieldName),
						nameCriterio.GetSqlFilter(Database.Driver, this, "COMPANY"),
						dateCriterio.GetSqlFilter(Database.Driver, this, "INVDTE")
					});
			}

			private bool isSales;
			private string personCaption;
			private string personCaptionGen;
			private SubTable journalsSubTable;
			private Table personTable;
			private string personFieldName;
			private LookupRangeCriterio codeCriterio;
			private LookupRangeCriterio nameCriterio;
			private DateRangeCriterio dateCriterio;
			private StringCriterio ypokatCriterio;
		}

        private bool isSales;
		private string personTableName;
		private string personFieldName;
		private string personCaption;
        private string personCaptionGen;

		private SubTable journalSubtable;
		private SubTable invCodeSubtable;
		private Table personTable;
		private Table masterTable;
        Dictionary<string, int> invCodeSigns = new Dictionary<string, int>();
        private string ypokat;

        private Dictionary<String, String> troposPlir;
        private Dictionary<String, Decimal> syntFPA;

        private string textFileName;
        private int whatToDo;
        private Criteria criteria;

        /// <summary>
        /// Per-document-type registry held as parallel lists that share the same index. Because it
        /// is static, one copy is shared by every JournalCSV in the process, and only clearLists
        /// resets it. Code lookups compare trimmed values in a linear scan.
        /// </summary>
        private static class parastData
        {
            public static void clearLists()
            {
                Code.Clear();
                JournalCSVCode.Clear();
                Desc.Clear();
                AbDesc.Clear();
                Sign.Clear();
                TotalAmount.Clear();
                TotalFpa.Clear();
                Count.Clear();
            }

            public static void addToLists(String code, String journalCSV, String desc, Int32 sign)
            {
                Code.Add(code);
                JournalCSVCode.Add(journalCSV);
                Desc.Add(desc);
                Sign.Add(sign);
                TotalAmount.Add(0);
                TotalFpa.Add(0);
                Count.Add(0);
            }

            /// <summary>
            /// Updates only the first entry whose trimmed code matches, and does nothing when no
            /// code matches.
            /// </summary>
            public static void addToTotala(String code, Decimal amount, Decimal fpa)
            {
                for (int I = 0; I < Code.Count(); I++)
                {
                    if (Code[I].Trim() == code.Trim())
                    {
                        TotalAmount[I] += amount;
                        TotalFpa[I] += fpa;
                        return;
                    }
                }
            }

            public static void increaseCounter(String code)
            {
                for (int I = 0; I < Code.Count(); I++)
                {
                    if (Code[I].Trim() == code.Trim())
                    {
                        Count[I]++;
                        return;
                    }
                }
           }

            /// <summary>
            /// Scans the whole list and returns the last match, or "" when there is none.
            /// </summary>
            public static String getJournalCSVCode(String code)
            {
                string retStr = "";
                for (int I = 0; I < Code.Count(); I++)
                {
                    if (Code[I].Trim() == code.Trim())
                    {
                        retStr = JournalCSVCode[I];
                    }
                }
                return retStr;
            }

            /// <summary>
            /// This index overload is what printCSVTotals uses, and the index must be below
            /// getItemCount.
            /// </summary>
            public static String getJournalCSVCode(int index)
            {
                return JournalCSVCode[index];
            }

            public static int getItemCount()
            {
                return Code.Count;
            }

            public static string getDesc(int index)
            {
                return Desc[index];
            }

            public static int getSign(int index)
            {
                return Sign[index];
            }

            public static decimal getAmount(int index)
            {
                return TotalAmount[index];
            }

            public static decimal getFpa(int index)
            {
                return TotalFpa[index];
            }

            public static int getCount(int index)
            {
                return Count[index];
            }

            private static List<String> Code = new List<String>();
            private static List<String> JournalCSVCode = new List<String>();
            private static List<String> Desc = new List<String>();
            private static List<String> AbDesc = new List<String>();
            private static List<Int32> Sign = new List<Int32>();
            private static List<Decimal> TotalAmount = new List<Decimal>();
            private static List<Decimal> TotalFpa = new List<Decimal>();
            private static List<Int32> Count = new List<Int32>();
        }
    }
}
