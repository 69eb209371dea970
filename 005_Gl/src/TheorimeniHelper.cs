/*
 * Runs the Theorimeni mode of a paged report, in which the page number and the totals of
 * transferable columns carry over from one printout to the next. The caller runs BeforeReport,
 * then lets the paginator call OnHeaderNeeded and OnFooterNeeded for each page, then runs
 * AfterReport. BeforeReport either loads the stored page number and totals and has the user
 * confirm them, or resets both. The page handlers advance the page number and print brought-in,
 * page, carried-out and grand totals. AfterReport writes the state back to Gltabl through
 * TheorimeniPageNo and TheorimeniColumnCollection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace Gl {

    internal class TheorimeniHelper {

        GlDatabase database;
        /// <summary>
        /// Page counter for the whole run: loaded or zeroed in BeforeReport, incremented by each
        /// header, saved in AfterReport.
        /// </summary>
        TheorimeniPageNo pageKeeper = new TheorimeniPageNo ();
        /// <summary>
        /// Slot number of this report's page counter inside the shared page-number record.
        /// </summary>
        int pageNo_Papar;
        /// <summary>
        /// Gltabl code under which this report's carried totals are stored.
        /// </summary>
        string totals_PaCode;
        string caption;
        TheorimeniColumnCollection columns = new TheorimeniColumnCollection ();
        int periodOneBased;
        /// <summary>
        /// DateTime.MinValue means no lock date. In that case there is no entry check and no date
        /// is recorded.
        /// </summary>
        DateTime lockDate;
        /// <summary>
        /// showTheorTotals switches the whole mode on. saveTheorTotals only decides whether
        /// AfterReport persists, so a run with show set and save cleared prints the continuation
        /// without changing the stored state.
        /// </summary>
        bool showTheorTotals;
        bool saveTheorTotals;
        /// <summary>
        /// The confirmation dialog's bound model and read-only boxes, kept in fields so the Ctrl+P
        /// handler can reach the boxes.
        /// </summary>
        IModel notifyUserVariables;
        List<QuarofenTextBox> notifyUserTextBoxes;

        public TheorimeniHelper (GlDatabase database, int pageNo_Papar, string totals_PaCode, string caption, int period_one_based, DateTime lock_date, bool show_theor_totals, bool save_theor_totals, TheorimeniColumnCollection metafColumns) {
            this.database = database;
            this.pageNo_Papar = pageNo_Papar;
            this.totals_PaCode = totals_PaCode;
            this.caption = caption;
            this.columns = metafColumns;
            periodOneBased = period_one_based;
            lockDate = lock_date;
            showTheorTotals = show_theor_totals;
            saveTheorTotals = save_theor_totals;
        }

        /// <summary>
        /// Prepares the page counter and totals before printing; false means the report should not
        /// start. In Theorimeni mode it refuses while any entry with PERMNUM 0 is dated on or
        /// before lockDate, then loads the stored state and asks the user to confirm it. Otherwise
        /// the counter starts at 0 and every column total is cleared, so the first header prints
        /// page 1.
        /// </summary>
        public bool BeforeReport (Form ownerForm) {
            if (showTheorTotals) {
                // Δεν επιτρέπεται θέωρηση όταν υπάρχουν μη λογιστικοποιημένες εγγραφές έως την ημερομηνία θέωρησης
                if (lockDate != DateTime.MinValue) {
                    EntriesTable et = database.Entries;
                    string sql = "PERMNUM = 0 AND RDATE <= " + database.Driver.FormatDate(lockDate);
                    int count = et.Count (sql);
                    if (count > 0) {
                        Quest.Inform ("Υπάρχουν μη λογιστικοποιημένες εγγραφές πριν την " +Cv.ToString (lockDate), ownerForm);
                        return false;
                    }
                }
                // Φόρτωση αριθμού σελίδας και μεταφερόμενων συνόλων της προηγούμενης θεωρημένης εκτύπωσης
                pageKeeper.Load (database, pageNo_Papar);
                // With no totals record yet, LoadTotals zeroes the transferable columns, so a
                // first run starts from zero. The dialog that follows can still change both
                // values.
                columns.LoadTotals (database, totals_PaCode);
                if (!notifyUser(ownerForm)) {
                    return false;
                }
            }
            else {
                pageKeeper.PageNo = 0;
                columns.ClearAllTotals();
            }
            return true;
        }
        
        /// <summary>
        /// Persists only when both flags are set. It must run after the last page, because PageNo
        /// then holds the last printed page number, which becomes the base for the next run. The
        /// date and period are recorded only when given: a non-MinValue date and a positive period.
        /// </summary>
        public void AfterReport () {
            if (showTheorTotals && saveTheorTotals) {
                pageKeeper.Save (database, pageNo_Papar);
                columns.SaveTotals (database, totals_PaCode);
                if (lockDate != DateTime.MinValue) {
                    GlLogic.SetTheorimeniDate(database, lockDate);
                }
                if (periodOneBased > 0) {
                    GlLogic.LockPeriod (database, periodOneBased);
                }
            }
        }

        /// <summary>
        /// Shows the stored state for confirmation. The first page shown is PageNo + 1, and each
        /// transferable column's ReportTotal appears in a read-only box. Only Cancel aborts; any
        /// other result reads the values back and stores PAGE - 1, because OnHeaderNeeded
        /// increments before printing. For example, stored page 12 is shown as 13 and kept as 12,
        /// and the first header then prints 13.
        /// </summary>
        bool notifyUser (Form ownerForm) {
            notifyUserVariables = new ModelBase ();
            notifyUserTextBoxes = new List<QuarofenTextBox> ();
            QuarofenForm modal = new QuarofenForm ();
            modal.Text = caption;
            modal.Say (01, 01, "Θεωρημένη εκτύπωση");
            modal.Line (02, 01, 100);
            modal.Say(3,01, "Τίτλος εκτύπωσης");
            modal.Show(3,22,60,"CAPTION",-1);
            modal.Say(4, 1, "Αριθμός 1ης σελίδας");
            QuarofenTextBox tb = modal.Get(4,22,08, "PAGE", 0, HorizontalAlignment.Right);
            tb.ReadOnly = true; notifyUserTextBoxes.Add (tb);
            notifyUserVariables["CAPTION"] = caption;
            notifyUserVariables["PAGE"] = pageKeeper.PageNo + 1;
            int line = 6;
            for (int i = 0; i < columns.Count; i++) {
                TheorimeniColumn c = columns[i];
                if (c.Transferable) {
                    modal.Say (line, 1, c.Caption);
                    // Keys use the collection index i, not a count of transferable columns, so the
                    // read-back loop below finds the same key for the same column.
                    tb = modal.Get (line, 22, 15, "COL_"+i, 2, HorizontalAlignment.Right);
                    tb.ReadOnly = true; notifyUserTextBoxes.Add (tb);
                    line++;
                    notifyUserVariables["COL_"+i] = c.ReportTotal;
                }
            }
            modal.Line (24, 1, 100);
            modal.Say(25, 1, "Οταν είστε έτοιμος πατήστε ENTER για να αρχίσει η εκτύπωση");
            // Pressing Ctrl+P in this dialog makes the boxes editable, letting the user override
            // the page and totals.
            modal.CommandKey += notifyUserPopup_CommandKey;
            modal.Bind(notifyUserVariables);
            bool cancelled = modal.ShowDialog (ownerForm) == DialogResult.Cancel;
            if (cancelled) {
                return false;
            }
            pageKeeper.PageNo = Cv.ToInteger (notifyUserVariables["PAGE"]) -1;
            for (int i = 0; i < columns.Count; i++) {
                TheorimeniColumn c = columns[i];
                if (c.Transferable) {
                    c.ReportTotal = Cv.ToDecimal (notifyUserVariables["COL_"+i]);
                }
            }
            return true;
        }

        /// <summary>
        /// Key handler for the confirmation dialog. On Ctrl+P it clears ReadOnly on every box in
        /// notifyUserTextBoxes and returns true; any other key returns false.
        /// </summary>
        bool notifyUserPopup_CommandKey (QuarofenForm sender, Keys keyData) {
            if (keyData == (Keys.P | Keys.Control)) {
                foreach (QuarofenTextBox tb in notifyUserTextBoxes) {
                    tb.ReadOnly = false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prints one page header. In Theorimeni mode it first emits BlankLinesOnTheorimenes empty
        /// lines, then each non-empty company header line. It increments the page number before
        /// printing it beside today's date, puts the caption in the middle slot, and prints the
        /// column headers and a separator. With transferable columns it prints the brought-in
        /// totals and reserves three footer lines, matching the separator, page totals and carried
        /// or grand totals that OnFooterNeeded prints.
        /// </summary>
        public void OnHeaderNeeded (IReportPaginator paginator) {
            if (showTheorTotals) {
                for (int i = 0; i < database.CompanySettings.BlankLinesOnTheorimenes; i++) {
                   paginator.LineFinished(null);      
                }
            }
            for (int i = 0; i < database.CompanySettings.ReportsHeaders.Length; i++) {
                if (database.CompanySettings.ReportsHeaders[i].Length > 0) {
                    paginator.AddString (database.CompanySettings.ReportsHeaders[i], 100, HorizontalAlignment.Left);
                    paginator.LineFinished (null);
                }
            }
            pageKeeper.PageNo++;
            paginator.JustifiedLine(Cv.ToString(DateTime.Today),string.Empty,"Σελίδα: " +pageKeeper.PageNo.ToString());
            paginator.JustifiedLine(string.Empty, caption, string.Empty);
            paginator.LineFinished (null);
            onPrintColumnsHeaders (paginator);
            paginator.SeparatorLine(false);
            if (showTheorTotals) {
                if (columns.HaveTransferableColumns) {
                    columns.PrintTotalsApoMetafora(paginator);
                    paginator.FooterLines = 3;
                }
            }
            else {
                // Outside Theorimeni mode no footer lines are reserved. In Theorimeni mode without
                // transferable columns, FooterLines is left as it was.
                paginator.FooterLines = 0;
            }
        }

        /// <summary>
        /// Prints the page foot; nothing is printed without transferable columns. In Theorimeni
        /// mode every page gets a separator, its page totals, then either the carried-out totals
        /// or, on the last page, the grand totals. Page totals are then cleared while ReportTotal
        /// keeps running. Otherwise only the last page prints a separator and the grand totals.
        /// </summary>
        public void OnFooterNeeded (IReportPaginator paginator, bool reportFinished) {
            if (!columns.HaveTransferableColumns) {
                return;
            }
            if (showTheorTotals) {
                paginator.SeparatorLine(false);
                columns.PrintPageTotals (paginator);
                if (reportFinished) {
                    columns.PrintGrandTotals (paginator);
                }
                else {
                    columns.PrintTotalsSeMetafora (paginator);
                }
                columns.ClearPageTotals();
            }
            else {
                if (reportFinished) {
                    paginator.SeparatorLine(false);
                    columns.PrintGrandTotals(paginator);
                }
            }
        }
        
        /// <summary>
        /// When a handler is attached, it replaces the collection's default column-header line
        /// entirely.
        /// </summary>
        public event TheorimeniPrintColumnHeadersEventHandler PrintColumnsHeaders;

        void onPrintColumnsHeaders (IReportPaginator paginator) {
            if (PrintColumnsHeaders != null) {
                PrintColumnsHeaders (paginator);
            }
            else {
                columns.PrintColumnHeaders (paginator);
            }
        }

    }

    /// <summary>
    /// One report column. Transferable marks columns whose totals are printed and carried between
    /// runs. PageTotal covers the current page, while ReportTotal is the running total including
    /// any brought-in value.
    /// </summary>
    public class TheorimeniColumn {
        public bool Transferable;
        public string Caption;
        public int X_Position;
        public int Width;
        public int Decimals;
        public bool AlignRight;
        public decimal PageTotal;
        public decimal ReportTotal;
        
        public TheorimeniColumn () : this (false, 0, string.Empty, 0, 0, false) {
        }
        
        public TheorimeniColumn (bool transferable, int paparNo, string caption, int width, int decimals, bool alignRight) {
            Transferable = transferable;
            Caption = caption;
            Width = width;
            Decimals = decimals;
            AlignRight = alignRight;
        }
        
        /// <summary>
        /// Starts a run: the page total becomes 0 and the report total takes the carried-in amount.
        /// </summary>
        public void ResetTotals (decimal initialReportTotal) {
            PageTotal = 0;
            ReportTotal = initialReportTotal;
        }
        
        /// <summary>
        /// Adds the amount to both totals. ReportTotal therefore equals the brought-in value plus
        /// every amount, while PageTotal holds only the amounts since the last ClearPageTotals. For
        /// example, with 100 carried in and 30 and 20 added on the first page, PageTotal is 50 and
        /// ReportTotal is 150.
        /// </summary>
        public void UpdateTotals (decimal amount) {
            PageTotal += amount;
            ReportTotal += amount;
        }

    }

    /// <summary>
    /// Columns in print order. The order decides the layout and also the 1-based stored slot each
    /// transferable column's total occupies.
    /// </summary>
    public class TheorimeniColumnCollection : System.Collections.CollectionBase {
        public void Add (TheorimeniColumn column) {
            List.Add (column);
        }
        
        /// <summary>
        /// Typesafe indexer.
        /// </summary>
        public TheorimeniColumn this [int index] {
            get {
                return ((TheorimeniColumn) (List[index]));
            }
        }
        
        /// <summary>
        /// True as soon as any column is transferable; false for an empty collection.
        /// </summary>
        public bool HaveTransferableColumns {
            get {
                foreach (object o in this) {
                    if (((TheorimeniColumn)o).Transferable) {
                        return true;
                    }
                }
                return false;
            }
        }

        public void PrintColumnHeaders (IReportPaginator paginator) {
            foreach (TheorimeniColumn c in this) {
                HorizontalAlignment a = c.AlignRight ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                paginator.AddString (c.Caption, c.Width, a);
            }
            paginator.LineFinished (null);
        }

        public void PrintPageTotals (IReportPaginator paginator) {
            printNumbersLine (paginator, "Σύνολα σελίδας", false);
        }

        public void PrintGrandTotals (IReportPaginator paginator) {
            printNumbersLine (paginator, "Γενικά σύνολα", true);
        }

        public void PrintTotalsSeMetafora (IReportPaginator paginator) {
            printNumbersLine (paginator, "Σε μεταφορά", true);
        }

        public void PrintTotalsApoMetafora (IReportPaginator paginator) {
            printNumbersLine (paginator, "Από μεταφορά", true);
        }

        /// <summary>
        /// Prints one totals line. The leading non-transferable columns share one label cell as
        /// wide as their combined width, and each further leading column gets a zero-width empty
        /// cell so the cell count still matches the column count. The remaining columns print their
        /// report or page total when transferable, and an empty cell of their width otherwise.
        /// Example: widths 10 and 30 non-transferable, then 15 transferable, give a label of width
        /// 40, one empty cell of width 0, then the total in width 15.
        /// </summary>
        void printNumbersLine (IReportPaginator paginator, string prefix, bool wantReportTotals) {
            int prefLen = 0;
            int prefWid = 0;
            foreach (TheorimeniColumn c in this) {
                if (c.Transferable) {
                    break;
                }
                prefLen++;
                prefWid += c.Width;
            }
            paginator.AddString (prefix, prefWid, HorizontalAlignment.Left);
            for (int i = 1; i < prefLen; i++) {
                paginator.AddEmptyCell (0);
            }
            for (int i = prefLen; i < Count; i++) {
                TheorimeniColumn c = this[i];
                if (c.Transferable) {
                    paginator.AddDecimal (wantReportTotals ? c.ReportTotal : c.PageTotal, c.Width, c.Decimals);
                }
                else {
                    paginator.AddEmptyCell (c.Width);
                }
            }
            paginator.LineFinished (null);
        }
        
        public void ClearPageTotals () {
            foreach (object o in this) {
                ((TheorimeniColumn)o).PageTotal = 0;
            }
        }

        /// <summary>
        /// Zeroes both totals of every column, transferable or not; BeforeReport uses it outside
        /// Theorimeni mode.
        /// </summary>
        public void ClearAllTotals () {
            foreach (TheorimeniColumn c in this) {
                c.PageTotal = 0;
                c.ReportTotal = 0;
            }
        }

        /// <summary>
        /// Stores each transferable column's ReportTotal as text in the record keyed gltabl_paCode,
        /// in slots 1, 2 and so on, by order among the transferable columns. A missing record is
        /// created, inserted and reloaded before the values are set, and one Update then writes
        /// them all.
        /// </summary>
        public void SaveTotals (GlDatabase database, string gltabl_paCode) {
            GltablTable s = database.Gltabl;
            GltablRec rec = (GltablRec) s.TheorTotals.LoadRec(gltabl_paCode);
            if (rec == null) {
                rec = (GltablRec) s.Create ();
                rec.PinCode = s.TheorTotals.Code;
                rec.PaCode = gltabl_paCode;
                rec.PaDescr = "Μεταφερόμενα σύνολα";
                rec.Insert();
                rec = (GltablRec) s.TheorTotals.LoadRec(gltabl_paCode);
            }
            int n = 1;
            foreach (TheorimeniColumn col in this) {
                if (col.Transferable) {
                    rec.PaParSet (n, Cv.ToString (col.ReportTotal));
                    n++;
                }
            }
            rec.Update();
        }
        
        /// <summary>
        /// Reverses SaveTotals with the same slot numbering, so changing which columns are
        /// transferable, or their order, makes old slots feed different columns. Without a record,
        /// every transferable column starts at zero. Non-transferable columns are left untouched in
        /// both cases.
        /// </summary>
        public void LoadTotals (GlDatabase database, string gltabl_paCode) {
            GltablRec rec = (GltablRec) database.Gltabl.TheorTotals.LoadRec (gltabl_paCode);
            if (rec != null) {
                int n = 1;
                foreach (TheorimeniColumn col in this) {
                    if (col.Transferable) {
                        col.PageTotal = 0;
                        col.ReportTotal = Cv.ToDecimal (rec.PaParGet(n));
                        n++;
                    }
                }
            }
            else {
                foreach (TheorimeniColumn col in this) {
                    if (col.Transferable) {
                        col.PageTotal = 0;
                        col.ReportTotal = 0;
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Page counters share the Gltabl record with code "00", and each report keeps its own slot
    /// papar_no in it.
    /// </summary>
    public class TheorimeniPageNo {

        public int PageNo;

        /// <summary>
        /// Writes PageNo into the report's slot. On first use it creates and inserts the shared
        /// record; otherwise it updates it.
        /// </summary>
        public void Save (GlDatabase database, int papar_no) {
            GltablTable s = database.Gltabl;
            GltablRec rec = (GltablRec) s.TheorTotals.LoadRec("00");
            if (rec == null) {
                rec = (GltablRec) s.Create ();
                rec.PinCode = s.TheorTotals.Code;
                rec.PaCode = "00";
                rec.PaDescr = "Αριθμοί σελίδων";
                rec.PaParSet (papar_no, PageNo.ToString());
                rec.Insert();
            }
            else {
                rec.PaParSet (papar_no, PageNo.ToString());
                rec.Update();
            }
        }
        
        /// <summary>
        /// Without a record PageNo keeps its current value, which is 0 for a new instance.
        /// </summary>
        public void Load (GlDatabase database, int papar_no) {
            GltablRec rec = (GltablRec) database.Gltabl.TheorTotals.LoadRec ("00");
            if (rec != null) {
                PageNo = Cv.ToInteger (rec.PaParGet(papar_no));
            }
        }
    }
}
