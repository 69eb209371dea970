/*
 * Shows the bridge records of one company and year in a read-only grid, filtered by date range,
 * allowed class keys and import status, and lets the user change statuses, print the list, and
 * edit a record's stored content. Setup checks the calling program, creates the BridgeManager,
 * lays out the controls, seeds the filter model and loads the first result set. Each filter
 * handler writes to that shared model and calls refreshData, which rebuilds the "Lines" list.
 * Status changes stay on the in-memory rows until F10 runs bgPersist, while Ctrl+E writes edited
 * content at once through a GL or SX popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio.Reports.Executor;
using EvriRio.Reports.Criteria;
using EvriRio.DAL;

namespace EvriRio
{
    public class BridgeForm : QuarofenForm
    {
        /// <summary>
        /// Passed on to the report executor when printing.
        /// </summary>
        QuarofenEnvironment environment;
        /// <summary>
        /// Created in Setup for the given company and year; its database is closed in OnClosed and
        /// its driver formats values for every query built here.
        /// </summary>
        BridgeManager bridgeManager;
        /// <summary>
        /// Restricts the grid to these CLASS_KEY values; null or empty means no class restriction.
        /// </summary>
        string[] allowedClassKeys;
        /// <summary>
        /// Holds the filter values and the "Lines" list that the main grid and the report read.
        /// </summary>
        IModel formModel;
        QuarofenGrid grid;
        QuarofenGridColumnCollection gridColumns;
        /// <summary>
        /// Decides which status transitions are offered, what bgPersist writes and which edit popup
        /// opens; Setup rejects anything but Em, Gl or Sx.
        /// </summary>
        QuarofenProgram called_from_program;
        /// <summary>
        /// Set just before Close so that refreshData does nothing while the form shuts down.
        /// </summary>
        bool closing;

        public BridgeForm()
        {
            this.KeyPreview       = true;
            this.StartPosition    = FormStartPosition.WindowsDefaultLocation;
            this.Text             = "Εγγραφές Γέφυρας";
        }

        /// <summary>
        /// The order matters: the controls are laid out before Bind so the bound fields and the
        /// "Lines" grid exist, and refreshData runs last because it needs both bridgeManager and
        /// the bound model.
        /// </summary>
        public void Setup(QuarofenEnvironment environment, string compId, Year year, QuarofenProgram called_from_program, string[] allowedClassKeys)
        {
            this.environment          = environment;
            this.called_from_program  = called_from_program;

            if (this.called_from_program != QuarofenProgram.Em && this.called_from_program != QuarofenProgram.Gl && 
                this.called_from_program != QuarofenProgram.Sx)
            {
                // Thrown before bridgeManager is assigned, which is why OnClosed checks it for
                // null.
                throw new Exception("BridgeForm should be called from EM, GL or SX!");
            }

            this.allowedClassKeys     = allowedClassKeys;

            this.bridgeManager = new BridgeManager(environment, compId, year);

            doSaysAndGets();

            this.formModel = new ModelBase();
            // The default range runs from the first day of the current month up to today, so a
            // form opened mid-month lists that month's records so far.
            this.formModel["FROM_DATE"]           = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            this.formModel["TO_DATE"]             = DateTime.Today;
            // Only problematic and new records are shown at first; "N" switches a status group on
            // and "O" switches it off.
            this.formModel["ERRONEOUS_RECS"]      = "N";
            this.formModel["NEW_RECS"]            = "N";
            this.formModel["IMPORTED_RECS"]       = "O";
            this.formModel["ABANDONED_RECS"]      = "O";
            this.formModel["POST_BRIDGED_RECS"]   = "O";
            // Starts empty; refreshData fills it, and the grid built in doSaysAndGets is bound to
            // it by name.
            this.formModel["Lines"]               = new ModelList();
            this.Bind(this.formModel);

            this.refreshData();
        }

        protected override bool onBeforeEscape()
        {
            return Quest.Confirm("Ακύρωση - Είστε σίγουρος;", this);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Null when Setup threw on the calling-program check or was never called.
            if (this.bridgeManager != null)
            {
                this.bridgeManager.Database.CloseDatabase();
            }

            base.OnClosed(e);
        }

        // *************************************************************************************

        private void doSaysAndGets()
        {
            // Column keys must match the row keys that refreshData sets on each grid row.
            this.gridColumns = new QuarofenGridColumnCollection();
            this.gridColumns.Add(new QuarofenGridColumn("DATE"               , "Ημερομηνία"    ,  10, -1, HorizontalAlignment.Left, null)); 
            this.gridColumns.Add(new QuarofenGridColumn("CLASS_CAPTION"      , "Πίνακας"       ,  10, -1, HorizontalAlignment.Left, null)); 
            this.gridColumns.Add(new QuarofenGridColumn("ENTRY_CAPTION"      , "Εγγραφή"       ,  10, -1, HorizontalAlignment.Left, null));
            this.gridColumns.Add(new QuarofenGridColumn("EXTRA_INFO"         , "Σχόλιο"        ,  20, -1, HorizontalAlignment.Left, null));
            this.gridColumns.Add(new QuarofenGridColumn("CREATED_CAPTION"    , "Παραγμ.εγγρ."  ,  15, -1, HorizontalAlignment.Left, null));
            this.gridColumns.Add(new QuarofenGridColumn("IMPORT_STATUS_CAPTION", "Κατάσταση"   ,  20, -1, HorizontalAlignment.Left, null));
            this.gridColumns.Add(new QuarofenGridColumn("IMPORT_INFO"        , "Σφάλμα"        , 250, -1, HorizontalAlignment.Left, null));

            this.Say( 1,  1, "Από ημ/νία"       );
            this.Say( 2,  1, "Εως ημ/νία"       );
            this.Get(1, 14, 10, "FROM_DATE", this.dateHandler);
            this.Get(2, 14, 10, "TO_DATE", this.dateHandler);

            this.Say(1, 50, "Προβληματικές εγγραφές");
            this.Say(2, 50, "Νέες εγγραφές");
            this.Say(3, 50, "Ενημερωμένες εγγραφές");
            this.Say(4, 50, "Εγκατελειμένες εγγραφές");
            this.Say(5, 50, "Αλλαγμένες μετά γέφυρας");
            this.Get(1, 75, 1, "ERRONEOUS_RECS", this.yesNoHandler);
            this.Get(2, 75, 1, "NEW_RECS", this.yesNoHandler);
            this.Get(3, 75, 1, "IMPORTED_RECS", this.yesNoHandler);
            this.Get(4, 75, 1, "ABANDONED_RECS", this.yesNoHandler);
            this.Get(5, 75, 1, "POST_BRIDGED_RECS", this.yesNoHandler);

            this.Say(1, 78, "(N/O)");
            this.Say(2, 78, "(N/O)");
            this.Say(3, 78, "(N/O)");
            this.Say(4, 78, "(N/O)");
            this.Say(5, 78, "(N/O)");

            this.Line(6, 1, 100);

            // Read-only because statuses change only through Enter and onChangeStatus, never by
            // typing into cells.
            this.grid = this.Grid(7, 1, 17, 100, "Lines", this.gridColumns, ModelBase.DefaultFactory);
            this.grid.ReadOnly = true;

            // Enter, Ctrl+P and Ctrl+E are handled in ProcessCmdKey; Esc and F10 reach onEscape
            // and onCommit.
            this.Say(25, 1, "Enter: Αλλαγή κατάστασης   Ctrl+P: Εκτύπωση   Ctrl+E: Διόρθωση   Esc: Ακύρωση   F10: Καταχώρηση");
        }

        /// <summary>
        /// Normalises the typed date by parsing it and writing it back as text. The list is
        /// reloaded only when the calendar day actually changes, so re-entering the same date costs
        /// no query. Always accepts the input.
        /// </summary>
        bool dateHandler(QuarofenTextBox sender, Object boundObj, ref String text, Form ownerForm)
        {
            DateTime dt = Cv.ToDateTime(text);
            text = Cv.ToString(dt);

            // Compares dates only, so the time part of the stored value is ignored; the model then
            // stores the normalised text, which later conversions parse again.
            if (Cv.ToDateTime(formModel[sender.AttributeName]).Date != Cv.ToDateTime(text).Date)
            {
                formModel[sender.AttributeName] = text;
                this.refreshData();
            }

            return true;
        }

        bool yesNoHandler(QuarofenTextBox sender, Object boundObj, ref String text, Form ownerForm)
        {
            bool yes = QuarofenStr.Yes(text);
            // Every input is reduced to "N" or "O", the two values the filters test with
            // QuarofenStr.Yes.
            text = (yes ? "N" : "O");

            // Unlike dateHandler, every toggle reloads the list, even when the value does not
            // change.
            formModel[sender.AttributeName] = text;
            this.refreshData();

            return true;
        }

        /// <summary>
        /// Builds a WHERE clause as the AND of up to three groups (allowed class keys, date bounds,
        /// import statuses), loads matching records without their content and rebuilds the "Lines"
        /// rows, discarding any unsaved status changes.
        /// </summary>
        private void refreshData()
        {
            if (this.closing)
            {
                return;
            }

            List<string> sqlConditions  = new List<string>();

            // Allowed table keys

            if (allowedClassKeys != null && allowedClassKeys.Length > 0)
            {
                // Each key is quoted by the driver and the keys are ORed, so a record passes when
                // its class matches any allowed key.
                List<string> subCond = new List<string>();
                foreach (string ck in allowedClassKeys)
                {
                    subCond.Add("CLASS_KEY = " + this.bridgeManager.Database.Driver.FormatString(ck));
                }

                string cond = SqlSyntax.Or(subCond);
                sqlConditions.Add(cond);
            }

            // From and to dates

            DateTime fromDate  = Cv.ToDateTime(this.formModel["FROM_DATE"]);
            DateTime toDate    = Cv.ToDateTime(this.formModel["TO_DATE"]);

            // A date that converts to DateTime.MinValue drops that bound, leaving the range open
            // on that side; both bounds are inclusive.
            if (fromDate != DateTime.MinValue)
            {
                sqlConditions.Add("`DATE` >= " + this.bridgeManager.Database.Driver.FormatDate(fromDate));
            }

            if (toDate != DateTime.MinValue)
            {
                sqlConditions.Add("`DATE` <= " + this.bridgeManager.Database.Driver.FormatDate(toDate));
            }

            // ImportStatus conditions

            bool erroneous    = QuarofenStr.Yes(this.formModel["ERRONEOUS_RECS"]);
            bool newRecs      = QuarofenStr.Yes(this.formModel["NEW_RECS"]);
            bool importedRecs = QuarofenStr.Yes(this.formModel["IMPORTED_RECS"]);
            bool abandoned    = QuarofenStr.Yes(this.formModel["ABANDONED_RECS"]);
            bool postBridged  = QuarofenStr.Yes(this.formModel["POST_BRIDGED_RECS"]);

            // With every status group switched off the query would have no status filter, so the
            // list is emptied and no query runs.
            if (!erroneous && !newRecs && !importedRecs && !abandoned && !postBridged)
            {
                this.formModel.RelatedModelList("Lines").Clear();
                return;
            }

            // Each switch adds its status codes to one OR group; with the defaults the group tests
            // IMPORT_STATUS 2 or 0. Status -1 is never queried, so a row holding -1 can only be
            // one marked in this session.
            List<string> statusConds  = new List<string>();

            if (erroneous   )
            {
                statusConds.Add("IMPORT_STATUS = 2");
            }

            if (newRecs)
            {
                statusConds.Add("IMPORT_STATUS = 0");
            }

            if (importedRecs)
            {
                statusConds.Add("IMPORT_STATUS = 1");
            }
            
            if (abandoned)
            {
                statusConds.Add("IMPORT_STATUS = 3");
            }

            if (postBridged)
            {
                // Both post-bridge statuses, 4 and 5, fall under one switch.
                statusConds.Add("IMPORT_STATUS = 4");
                statusConds.Add("IMPORT_STATUS = 5");
            }

            if (statusConds.Count > 0)
            {
                sqlConditions.Add(SqlSyntax.Or(statusConds));
            }

            // Load the data now

            string sql = SqlSyntax.And(sqlConditions);
            ModelList recs = this.bridgeManager.GetEntriesNoContent(sql);

            // Create the Import_Status_Caption

            this.formModel.RelatedModelList("Lines").Clear();

            foreach (BridgeRec rec in recs)
            {
                IModel row = new ModelBase();

                row["CLASS_KEY"]                 = rec.ClassKey;
                row["ENTRY_KEY"]                 = rec.EntryKey;
                row["CLASS_CAPTION"]             = rec.ClassCaption;
                row["ENTRY_CAPTION"]             = rec.EntryCaption;
                row["DATE"]                      = rec.Date;
                row["EXTRA_INFO"]                = rec.ExtraInfo;
                row["IMPORT_STATUS"]             = rec.ImportStatus;
                // The loaded status is kept apart so bgPersist can tell which rows the user
                // changed.
                row["IMPORT_STATUS_ORIGINAL"]    = rec.ImportStatus;
                row["IMPORT_STATUS_CAPTION"]     = this.getStatusCaption(rec.ImportStatus);
                row["IMPORT_INFO"]               = rec.ImportInfo;
                row["CREATED_CAPTION"]           = rec.CreatedCaption;

                this.formModel.RelatedModelList("Lines").Add(row);
            }
        }

        /// <summary>
        /// Maps an import status to its grid caption; statuses -1 to 5 have fixed captions and
        /// anything else shows the number, so 7 gives "??? (7)".
        /// </summary>
        private string getStatusCaption(int status)
        {
            switch (status)
            {
                case -1: return "Απόσυρση";
                case 0:  return "Νέα";
                case 1:  return "Ενημερωμένη";
                case 2:  return "Σφάλμα";
                case 3:  return "Αγνοημένη";
                case 4:  return "Διορθ. μετά Γέφυρας";
                case 5:  return "Διαγρ. μετά Γέφυρας";
                default: return "??? (" + status.ToString() + ")";
            }
        }

        /// <summary>
        /// Cycles the selected row's status after a confirmation. It changes only the in-memory row
        /// and its caption; nothing is saved until commit.
        /// </summary>
        private void onChangeStatus()
        {
            ModelList recs = this.formModel.RelatedModelList("Lines");

            // Guards an empty grid or a cursor beyond the list, where CurrentRowNo would not index
            // a row.
            if (this.grid.CurrentRowNo < 0 || this.grid.CurrentRowNo >= recs.Count)
            {
                return;
            }

            IModel row     = recs[this.grid.CurrentRowNo];
            int    curStat = Cv.ToInteger(row["IMPORT_STATUS"]);
            int    newStat = curStat;

            // From EM, statuses 0, 2 and 3 can be withdrawn to -1 and a withdrawn row can be set
            // back to 0. Status 1 is locked, and 4 or 5 fall into the default branch and stay as
            // they are.
            if (this.called_from_program == QuarofenProgram.Em)
            {
                switch (curStat)
                {
                    case 0: 
                    case 2:
                    case 3:
                        if (Quest.Confirm("Να αποσυρθεί η εγγραφή;", this))
                        {
                            newStat = -1;
                        }

                        break;
                    case 1:
                        Quest.Inform("Η εγγραφή έχει ενημερωθεί και δεν μπορεί να αλλάξει", this);
                        break;
                    default:
                        if (curStat == -1 && 
                            Quest.Confirm("Να γίνει η εγγραφή \"Προς Ενημέρωση\";", this))
                        {
                            newStat = 0;
                        }

                        break;
                }
            }
            else
            {
                // From GL or SX, a new record (0) can be ignored (3), and a failed (2) or ignored
                // (3) one can be set back to 0; 1 is locked, and -1, 4 and 5 are left unchanged.
                switch (curStat)
                {
                    case 0: 
                        if (Quest.Confirm("Να αγνοηθεί η εγγραφή;", this))
                        {
                            newStat = 3;
                        }
                        break;
                    case 1:
                        Quest.Inform("Η εγγραφή έχει ενημερωθεί και δεν μπορεί να αλλάξει", this);
                        break;
                    case 2:
                    case 3:
                        if (Quest.Confirm("Να γίνει η εγγραφή \"Προς Ενημέρωση\";", this))
                        {
                            newStat = 0;
                        }

                        break;
                }
            }

            // Updating the caption together with the status keeps the grid text in step with the
            // value that bgPersist reads.
            if (newStat != curStat)
            {
                row["IMPORT_STATUS"]          = newStat;
                row["IMPORT_STATUS_CAPTION"]  = this.getStatusCaption(newStat);
            }
        }

        /// <summary>
        /// Enter is taken only while the grid has focus, so in the filter fields it keeps its
        /// normal handling through the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if (this.ActiveControl is QuarofenGrid)
                {
                    this.onChangeStatus();
                    return true;
                }
            }
            else if (keyData == (Keys.P | Keys.Control))
            {
                this.print();
                return true;
            }
            else if (keyData == (Keys.E | Keys.Control))
            {
                this.performEdit();
                return true;
            }

            return base.ProcessCmdKey (ref msg, keyData);
        }

        /// <summary>
        /// Marks closing before Close, so a handler that calls refreshData while the form closes
        /// does nothing.
        /// </summary>
        protected override void onEscape()
        {
            this.closing = true;
            this.Close();
        }

        protected override void onCommit()
        {
            // Runs bgPersist under a progress dialog, then closes the form the same way onEscape
            // does.
            Quest.Progress("Ενημέρωση εγγραφών", this.bgPersist, null, this);
            this.closing = true;
            this.Close();
        }

        /// <summary>
        /// Runs as the background worker's DoWork and goes through every grid row. From EM it
        /// deletes only rows marked -1 and writes no other change. From GL or SX it writes the
        /// status, import info and created caption for every row whose status differs from the
        /// loaded one.
        /// </summary>
        private void bgPersist(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker bgw  = (BackgroundWorker)sender;
            ModelList recs        = this.formModel.RelatedModelList("Lines");

            // An empty list skips the loop, so the percentage is never divided by zero.
            for (int ir = 0; ir < recs.Count; ++ir)
            {
                // Progress 

                bgw.ReportProgress(ir * 100 / recs.Count);

                // Information pertaining to the record

                IModel    row      = recs[ir];
                string    classKey = Cv.ToString(row["CLASS_KEY"    ]);
                string    entryKey = Cv.ToString(row["ENTRY_KEY"    ]);
                int       status   = Cv.ToInteger(row["IMPORT_STATUS"]);
                int       status0  = Cv.ToInteger(row["IMPORT_STATUS_ORIGINAL"]);
                string    info     = Cv.ToString(row["IMPORT_INFO"    ]);
                string    created  = Cv.ToString(row["CREATED_CAPTION"]);

                if (this.called_from_program == QuarofenProgram.Em)
                {
                    if (status == -1)
                    {
                        this.bridgeManager.DeleteEntry(classKey, entryKey);
                    }
                }
                else
                {
                    // A row toggled away and back to its loaded status compares equal and is not
                    // written.
                    if (status != status0)
                    {
                        this.bridgeManager.UpdateStatus(classKey, entryKey, status, info, created);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a report from the form model and runs it on the output the user picks; a null
        /// choice means the user cancelled and nothing is printed.
        /// </summary>
        private void print()
        {
            BridgeReport report    = new BridgeReport(this.formModel);
            Executor executor      = new Executor(report, this.environment, null, this);
            BaseCriteria criteria  = report.CreateCriteria();

            ReportOutputInfo reportInfo = executor.SelectOutput(true, null, null);
            if (reportInfo == null)
            {
                return;
            }

            executor.Execute(criteria, reportInfo);
        }

        /// <summary>
        /// Grid rows carry no content, so the full record is fetched again by class and entry key.
        /// Its content is unserialised, shown in a program-specific popup, and on OK serialised
        /// back. Only the CONTENT column is updated, at once and outside the F10 commit; the grid
        /// row and its status are not touched.
        /// </summary>
        private void performEdit()
        {
            // Current record

            ModelList recs = this.formModel.RelatedModelList("Lines");

            if (this.grid.CurrentRowNo < 0 || this.grid.CurrentRowNo >= recs.Count)
            {
                return;
            }

            // Current Row
            IModel row      = recs[this.grid.CurrentRowNo];
            string classKey = Cv.ToString(row["CLASS_KEY"]);
            string entryKey = Cv.ToString(row["ENTRY_KEY"]);

            // Record database, and FastText

            BridgeRec     rec = this.bridgeManager.GetEntry(classKey, entryKey);
            // A null record, for example one no longer in the table, ends the edit silently.
            if (rec == null)
            {
                return;
            }

            FastText     ft    = new FastText();
            ft.Unserialize(rec.Content);

            // Pop specific popup form

            if (this.called_from_program == QuarofenProgram.Gl)
            {
                if (!this.popupEditInGl(classKey, ft))
                {
                    return;
                }
            }
            else if (this.called_from_program == QuarofenProgram.Sx)
            {
                if (!this.popupEditInSx(classKey, ft))
                {
                    return;
                }
            }
            else
            {
                Quest.Inform("Η διόρθωση υποστηρίζεται στα λογιστικά προγράμματα μόνο", this);
                return;
            }

            // Reached only when the popup returned true, which needs the user to confirm with OK.
            rec.Content = ft.Serialize();
            rec.Update(new string[] { "CONTENT" });
        }

        /// <summary>
        /// Edits the mapping codes of one GL-side bridge record. Returns false for an unsupported
        /// class or when the dialog is not confirmed; on OK it writes the header mapping codes and
        /// each line's two bridge codes back into the given FastText.
        /// </summary>
        private bool popupEditInGl(string classKey, FastText ft)
        {
            // The position of classKey in this list selects one entry in each parallel array
            // below; for "arcasr" (position 2) that is CASHCODE, NUMBER, CASHDATE and a customer
            // code field CUSTNO.
            int idx = Array.IndexOf(new string[] { "armast", "apmast", "arcasr", "apcass", "axmast", "ecmast" }, classKey);
            if (idx == -1)
            {
                Quest.Inform("Δεν υποστηρίζεται διόρθωση για εγγραφές τέτοιου είδους", this);
                return false;
            }

            string[] docCodes   = { "INVCODE", "INVCODE", "CASHCODE", "CASHCODE", "INVCODE", "CASHCODE"                };
            string[] docNumbers = { "INVNO"  , "INVNO"  , "NUMBER"  , "NUMBER"  , "INVNO"  , "NUMBER"                  };
            string[] dates      = { "INVDTE" , "INVDTE" , "CASHDATE", "CASHDATE", "INVDTE" , "CASHDATE"               };
            string[] psLabels   = { "Πελάτης", "Προμηθευτής", "Πελάτης"    , "Προμηθευτής"   , "Λογαριασμός", "Λογαριασμός" };
            string[] psCodes    = { "CUSTNO" , "VENDNO"     , "CUSTNO"     , "VENDNO"        , "ACNTNO"     , "ACNTNO"         };

            // Positions 0 and 1 (armast and apmast) get item lines; the other classes get
            // payment-document lines.
            bool sales = idx == 0 || idx == 1;
            string documentCode   = docCodes[idx];
            string documentNumber = docNumbers[idx];
            string documentDate   = dates[idx];
            string personLabel    = psLabels[idx];
            string personCode     = psCodes[idx];

            // Popup

            QuarofenForm popupForm = new QuarofenForm();
            popupForm.Text = this.Text;

            popupForm.Say (1, 40, "Εγγραφή Γέφυρας");
            popupForm.Line(2, 1, 100);

            popupForm.Say (3,  1, "Κωδικός");
            popupForm.Say (3, 24, "Σειρά");
            popupForm.Say (3, 41, "Αριθμός");

            popupForm.Show(3, 11,  2, documentCode  );
            popupForm.Show(3, 32,  2, "SEIRA"       );
            popupForm.Show(3, 50,  8, documentNumber, 0, HorizontalAlignment.Right);

            // The supplier serial number VPNUM is shown only for apmast.
            if (idx == 1)
            {
                popupForm.Say (3, 66, "Α/Α Προμ.");
                popupForm.Show(3, 77, 10, "VPNUM");
            }

            popupForm.Line(4, 1, 100);

            popupForm.Say(5, 1, "Ημ/νία");
            popupForm.Say(6, 1, personLabel);
            popupForm.Say(7, 1, "Επωνυμία");

            popupForm.Show(5, 17, 10, documentDate);
            popupForm.Show(6, 17, 10, personCode);
            popupForm.Show(7, 17, 35, "COMPANY");

            // Xartography

            popupForm.Say(5, 57, "Κωδ. Άρθρου Λογιστικής");
            popupForm.Say(6, 57, "Κωδ. Γέφυρας Παραστατικού");
            popupForm.Say(7, 57, "Προθ. Λογιστικής Προσώπου");
            popupForm.Say(8, 57, "Κωδ. Γέφυρας Προσώπου");
            popupForm.Say(9, 57, "Προθ. Λογιστικής Λογ/σμού");
            popupForm.Say(10, 57, "Κωδ. Γέφυρας Λογ/σμού");

            popupForm.Get(5, 85, 15, "INV_CODE_ARTHRO_CODE");
            popupForm.Get(6, 85, 15, "INV_CODE_BRIDGE_CODE");
            popupForm.Get(7, 85, 15, "PERSON_STAT_CODE");
            popupForm.Get(8, 85, 15, "PERSON_BRIDGE_CODE");
            popupForm.Get(9, 85, 15, "ACCOUNT_STAT_CODE");
            popupForm.Get(10, 85, 15, "ACCOUNT_BRIDGE_CODE");

            // Line popup

            QuarofenGridColumnCollection gridCols = new QuarofenGridColumnCollection();
            int gridStartRow = 2;
            if (sales)
            {
                gridCols.Add(new QuarofenGridColumn("ITEM"           , "Είδος"        , 10));
                gridCols.Add(new QuarofenGridColumn("DESCRIP"        , "Περιγραφή"    , 30));
                gridCols.Add(new QuarofenGridColumn("QTY"            , "Ποσότητα"     , 10, -1, HorizontalAlignment.Right));
                gridCols.Add(new QuarofenGridColumn("PRICE"          , "Τιμή"         , 10, gridStartRow, HorizontalAlignment.Right));
                gridCols.Add(new QuarofenGridColumn("ITEM_BRIDGE_CODE"     , "Κωδ.Γεφ.Είδους"    , 15));
                gridCols.Add(new QuarofenGridColumn("VAT_BRIDGE_CODE"      , "Κωδ.Γεφ. ΦΠΑ"      , 15));
            }
            else
            {
                gridCols.Add(new QuarofenGridColumn("TYPE_DESCR"     , "Τύπος"        , 20));
                gridCols.Add(new QuarofenGridColumn("BANK_DESCR"     , "Τράπεζα"      , 20));
                gridCols.Add(new QuarofenGridColumn("NUMBER"         , "Αριθμός"      , 15));
                gridCols.Add(new QuarofenGridColumn("EXPIRATION"     , "Λήξη"         , 10));
                gridCols.Add(new QuarofenGridColumn("AXTYPE_BRIDGE_CODE", "Κωδ.Γεφ.Τύπου Αξιογράφου" , 15));
                gridCols.Add(new QuarofenGridColumn("BANK_BRIDGE_CODE"  , "Κωδ.Γεφ.Τράπεζας"        , 15));
            }

            // Appending, deleting and moving rows are switched off because the write-back matches
            // grid rows to FastText lines by position.
            QuarofenGrid grid = popupForm.Grid(12, 1, 14, 100, "Lines", gridCols, ModelBase.DefaultFactory);
            grid.AllowAppend   = false;
            grid.AllowDelete   = false;
            grid.AllowMoveRow  = false;
            grid.AllowEdit     = true;
            grid.BeforeEdit   += this.glGrid_BeforeEdit;

            // Model

            IModel popupModel = new ModelBase();
            // The model keys come from the arrays chosen above, so one layout serves both
            // invoice-style and cash-style records; values missing from the content fall back to
            // empty, zero or DateTime.MinValue.
            popupModel[documentCode]   = ft.Get(documentCode, String.Empty);
            popupModel["SEIRA"]        = ft.Get("SEIRA", 0);
            popupModel[documentNumber] = ft.Get(documentNumber, 0);
            popupModel["VPNUM"]        = ft.Get("VPNUM", String.Empty);
            popupModel[documentDate]   = ft.Get(documentDate, DateTime.MinValue);
            popupModel[personCode]     = ft.Get(personCode, String.Empty);
            popupModel["COMPANY"]      = ft.Get("COMPANY", String.Empty);

            popupModel["INV_CODE_ARTHRO_CODE"]   = ft.Get("InvCodeArthroCode", String.Empty);
            popupModel["INV_CODE_BRIDGE_CODE"]   = ft.Get("InvCodeBridgeCode", String.Empty);
            popupModel["PERSON_STAT_CODE"]       = ft.Get("PersonStatCode", String.Empty);
            popupModel["PERSON_BRIDGE_CODE"]     = ft.Get("PersonBridgeCode", String.Empty);
            popupModel["ACCOUNT_STAT_CODE"]      = ft.Get("AccountStatCode", String.Empty);
            popupModel["ACCOUNT_BRIDGE_CODE"]    = ft.Get("AccountBridgeCode", String.Empty);

            // Rows are added in the same order as the content lines, which the index-based
            // write-back after OK relies on.
            FastTextCollection lines   = ft.GetCollection("Lines");
            ModelList          gridMod = new ModelList();

            foreach (FastText line in lines)
            {
                IModel row = new ModelBase();

                if (sales)
                {
                    row["ITEM"]           = line.Get("ITEM", String.Empty);
                    row["DESCRIP"]        = line.Get("DESCRIP", String.Empty);
                    row["QTY"]            = line.Get("QTY", 0M);
                    row["PRICE"]          = line.Get("PRICE", 0M);
                    row["ITEM_BRIDGE_CODE"]     = line.Get("ItemBridgeCode", String.Empty);
                    row["VAT_BRIDGE_CODE"]      = line.Get("VatBridgeCode", String.Empty);
                }
                else
                {
                    row["TYPE_DESCR"]        = line.Get("TYPE_DESCR", String.Empty);
                    row["BANK_DESCR"]        = line.Get("BANK_DESCR", String.Empty);
                    row["NUMBER"]            = line.Get("NUMBER", String.Empty);
                    row["EXPIRATION"]        = line.Get("EXPIRATION", DateTime.MinValue);
                    row["AXTYPE_BRIDGE_CODE"]= line.Get("AxTypeBridgeCode", String.Empty);
                    row["BANK_BRIDGE_CODE"] = line.Get("BankBridgeCode", String.Empty);
                }

                gridMod.Add(row);
            }

            popupModel["Lines"] = gridMod;

            popupForm.Bind(popupModel);

            // Pop popup

            if (popupForm.ShowDialog(this) != DialogResult.OK)
            {
                return false;
            }

            // Retrieve modified values

            ft.Set("InvCodeArthroCode", Cv.ToString(popupModel["INV_CODE_ARTHRO_CODE"]));
            ft.Set("InvCodeBridgeCode", Cv.ToString(popupModel["INV_CODE_BRIDGE_CODE"]));
            ft.Set("PersonStatCode",    Cv.ToString(popupModel["PERSON_STAT_CODE"]));
            ft.Set("PersonBridgeCode",    Cv.ToString(popupModel["PERSON_BRIDGE_CODE"]));
            ft.Set("AccountStatCode",   Cv.ToString(popupModel["ACCOUNT_STAT_CODE"]));
            ft.Set("AccountBridgeCode",   Cv.ToString(popupModel["ACCOUNT_BRIDGE_CODE"]));

            for (int iMod = 0; iMod < gridMod.Count; ++iMod)
            {
                FastText line = lines[iMod];
                IModel   row  = gridMod[iMod];

                if (sales)
                {
                    line.Set("ItemBridgeCode",       Cv.ToString(row["ITEM_BRIDGE_CODE"]));
                    line.Set("VatBridgeCode",        Cv.ToString(row["VAT_BRIDGE_CODE"]));
                }
                else
                {
                    line.Set("AxTypeBridgeCode", Cv.ToString(row["AXTYPE_BRIDGE_CODE"]));
                    line.Set("BankBridgeCode",   Cv.ToString(row["BANK_BRIDGE_CODE"]));
                }
            }

            return true;
        }

        /// <summary>
        /// Only columns at position 4 and up can be edited; counting from zero these are the two
        /// bridge-code columns, the only line values copied back.
        /// </summary>
        private bool glGrid_BeforeEdit(QuarofenGrid sender, object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            return sender.CurrentColNo >= 4;
        }

        /// <summary>
        /// Edits the item categories of an SX purchase or sales record. Returns false for any other
        /// class or when the dialog is not confirmed; on OK it copies each line's CATEGORY back
        /// into the FastText by position.
        /// </summary>
        private bool popupEditInSx(string classKey, FastText ft)
        {
            if (classKey != "armast" && classKey != "apmast")
            {
                Quest.Inform("Η διόρθωση αφορά παραστατικά Αγορών και Πωλήσεων μόνο", this);
                return false;
            }

            // armast shows the customer code; any other accepted class (apmast) shows the vendor
            // code and the VPNUM field.
            bool   sales       = classKey == "armast";
            string psCodeField = sales ? "CUSTNO" : "VENDNO";
            string psLabel     = sales ? "Πελάτης" : "Προμ/τής";

            // Popup

            QuarofenForm popupForm = new QuarofenForm();
            popupForm.Text = this.Text;

            popupForm.Say (1, 40, "Εγγραφή Γέφυρας");
            popupForm.Line(2, 1, 100);

            popupForm.Say (3,  1, "Κωδικός");
            popupForm.Say (3, 24, "Σειρά");
            popupForm.Say (3, 41, "Αριθμός");
            if (!sales)
            {
                popupForm.Say (3, 66, "Α/Α Προμ.");
            }

            popupForm.Show(3, 11,  2, "INVCODE");
            popupForm.Show(3, 32,  2, "SEIRA");
            if (!sales)
            {
                popupForm.Show(3, 77, 10, "VPNUM");
            }
            popupForm.Show(3, 50,  8, "INVNO", 0, HorizontalAlignment.Right);

            popupForm.Line(4, 1, 100);

            popupForm.Say(5, 1, "Ημ/νία");
            popupForm.Say(6, 1, psLabel);
            popupForm.Say(7, 1, "Επωνυμία");

            popupForm.Show(5, 12, 10, "INVDTE");
            popupForm.Show(6, 12, 10, psCodeField);
            popupForm.Show(7, 12, 35, "COMPANY");

            // Line popup

            QuarofenGridColumnCollection gridCols = new QuarofenGridColumnCollection();
            gridCols.Add(new QuarofenGridColumn("ITEM"         , "Είδος"     , 10));
            gridCols.Add(new QuarofenGridColumn("DESCRIP"      , "Περιγραφή" , 30));
            gridCols.Add(new QuarofenGridColumn("QTY"          , "Ποσότητα"  , 10, -1, HorizontalAlignment.Right));
            gridCols.Add(new QuarofenGridColumn("PRICE"        , "Τιμή"      , 10, 2, HorizontalAlignment.Right));
            // Each category entered is checked by sxGrid_ValidateCategory, which can open a pick
            // list.
            gridCols.Add(new QuarofenGridColumn("CATEGORY"     , "Κατηγ."    ,  6, this.sxGrid_ValidateCategory));

            QuarofenGrid grid = popupForm.Grid(9, 1, 17, 100, "Lines", gridCols, ModelBase.DefaultFactory);
            // Rows cannot be added, removed or moved, so grid row i still matches content line i
            // when categories are copied back.
            grid.AllowAppend   = false;
            grid.AllowDelete   = false;
            grid.AllowMoveRow  = false;
            grid.AllowEdit     = true;
            grid.BeforeEdit   += this.sxGrid_BeforeEdit;
            grid.AfterEdit    += this.sxGrid_AfterEdit;

            // Model

            IModel popupModel = new ModelBase();
            popupModel["INVCODE"]   = ft.Get("INVCODE", String.Empty);
            popupModel["SEIRA"]     = ft.Get("SEIRA", 0);
            popupModel["INVNO"]     = ft.Get("INVNO", 0);
            if (!sales)
            {
                popupModel["VPNUM"] = ft.Get("VPNUM", String.Empty);
            }

            popupModel["INVDTE"]    = ft.Get("INVDTE", DateTime.MinValue);
            popupModel[psCodeField] = ft.Get(psCodeField, String.Empty);
            popupModel["COMPANY"]   = ft.Get("COMPANY", String.Empty);

            FastTextCollection lines   = ft.GetCollection("Lines");
            ModelList          gridMod = new ModelList();

            foreach (FastText line in lines)
            {
                IModel row = new ModelBase();
                row["ITEM"]          = line.Get("ITEM", String.Empty);
                row["DESCRIP"]       = line.Get("DESCRIP", String.Empty);
                row["QTY"]           = line.Get("QTY", 0M);
                row["PRICE"]         = line.Get("PRICE", 0M);
                row["CATEGORY"]      = line.Get("CATEGORY", String.Empty);

                gridMod.Add(row);
            }

            popupModel["Lines"] = gridMod;

            popupForm.Bind(popupModel);

            // Pop popup

            if (popupForm.ShowDialog(this) != DialogResult.OK)
            {
                return false;
            }

            // Retrieve modified values

            for (int iMod = 0; iMod < gridMod.Count; ++iMod)
            {
                FastText line = lines[iMod];
                string cat = Cv.ToString(gridMod[iMod]["CATEGORY"]);

                line.Set("CATEGORY", cat);
            }

            return true;
        }

        /// <summary>
        /// Only position 4, the CATEGORY column when counting from zero, can be edited.
        /// </summary>
        bool sxGrid_BeforeEdit(QuarofenGrid sender, Object rowModel, bool usingLetter, char specificLetter, Form ownerForm)
        {
            return sender.CurrentColNo == 4;
        }

        /// <summary>
        /// After an edit the cursor moves one row in the direction the editor was left, and a
        /// default exit also moves down, so categories can be typed row after row; other exit modes
        /// leave the cursor where it is.
        /// </summary>
        bool sxGrid_AfterEdit(QuarofenGrid sender, Object rowModel, QuarofenControlExitMode exitMode, Form ownerForm)
        {
            if (exitMode == QuarofenControlExitMode.Up)
            {
                sender.GoUp(1);
            }
            else if (exitMode == QuarofenControlExitMode.Down)
            {
                sender.GoDown(1);
            }
            else if (exitMode == QuarofenControlExitMode.Default)
            {
                sender.GoDown(1);
            }

            return true;
        }

        /// <summary>
        /// An empty category is accepted and clears the line's category; anything else must be a
        /// known code or be replaced by one chosen from the list, and cancelling the list rejects
        /// the input.
        /// </summary>
        bool sxGrid_ValidateCategory(QuarofenTextBox sender, Object boundObj, ref String text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                return true;
            }

            if (!this.selectEmItemCategory(ref text))
            {
                return false;
            }

            return true;
        }

        // Pops up a list of item categories from EM.ARTABL
        private bool selectEmItemCategory(ref string text)
        {
            // Reads the category rows from the EM database on every call; nothing is cached.
            ModelList recs = this.loadEmArtablPin("CAT");

            // Create popup items

            string[] itemLabels = new string[recs.Count];

            for (int iRow = 0; iRow < recs.Count; ++iRow)
            {
                IModel row = recs[iRow];
                string code  = Cv.ToString(row["PA_CODE"]);
                string descr = Cv.ToString(row["PA_DESCR"]);

                // An exact match with an existing code accepts the text at once without showing
                // the list.
                if (text.Length > 0 && text == code)
                {
                    return true;
                }

                // Codes are padded to two characters so the chosen code can be cut back out of the
                // label; code "05" with its description gives "05: " plus the description, and
                // picking it returns "05".
                itemLabels[iRow] = code.PadRight(2) + ": " + descr;
            }

            int idx = Quest.SelectOne(itemLabels, "Κατηγορία είδους", 0, this);
            if (idx == -1)
            {
                return false;
            }

            text = itemLabels[idx].Substring(0, 2);

            return true;
        }

        // Loads records from EM.ARTABL
        private ModelList loadEmArtablPin(string pin_code)
        {
            // Database

            DatabaseDriver driver          = DatabaseDriver.Create(this.bridgeManager.Database.Environment.Connection);
            // Addresses the "em" database of the same company and year as the bridge database,
            // through a separate connection of its own.
            DatabaseName emDerDatabaseName = new DatabaseName(this.bridgeManager.Database.CompanyId, 
                                                              this.bridgeManager.Database.Year, 
                                                              "em");
            ModelList recs = new ModelList();

            try
            {
                driver.Connect();
                driver.OpenDatabase(emDerDatabaseName);

                // The value is quoted with the bridge database's driver, not with the new one.
                driver.ExecuteQuery("SELECT * FROM artabl WHERE pin_code = " + this.bridgeManager.Database.Driver.FormatString(pin_code), ModelBase.DefaultFactory, recs);
            }
            finally
            {
                // The finally block closes and disconnects even when the query fails; the
                // exception still reaches the caller.
                driver.CloseDatabase();
                driver.Disconnect();
            }

            return recs;
        }

    }
}
