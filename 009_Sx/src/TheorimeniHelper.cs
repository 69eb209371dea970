/*
 * Drives the page headers, page footers and carried totals of a report printed through an
 * IReportPaginator. When showTheorTotals is set, BeforeReport loads the stored last page number
 * and the carried totals and asks the user to confirm them in a popup. OnHeaderNeeded prints the
 * company lines, the next page number, the caption, the column headers and the carried-in totals.
 * OnFooterNeeded prints the page totals and either the carried-out or the grand totals, and
 * UpdateTotals feeds the per-row amounts. AfterReport stores the final page number, the totals and
 * the lock date when saving is enabled. BeforeReport must run first and AfterReport last.
 */
namespace Sx
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    using EvriRio;
    
    
    internal class TheorimeniHelper
    {
        
        /// <summary>
        /// Holds the last printed page number; each header increments it before printing.
        /// </summary>
        private TheorimeniPageNo pageKeeper = new TheorimeniPageNo();
        
        /// <summary>
        /// The constructor replaces this with the passed collection, so totals accumulate in the
        /// caller's object.
        /// </summary>
        private MetaforaColumnCollection metaforaColumns = new MetaforaColumnCollection();
        
        private SxDatabase database;
        
        /// <summary>
        /// Parameter slot in the "00" page-number record that holds this report's page counter.
        /// </summary>
        private int pageNo_Papar;
        
        /// <summary>
        /// Record code under which this report's carried totals are stored.
        /// </summary>
        private string totals_PaCode;
        
        private string caption;
        
        private List<BookColumn> headers;
        
        /// <summary>
        /// DateTime.MinValue means AfterReport leaves the lock date unchanged.
        /// </summary>
        private DateTime lockDate;
        
        private bool showTheorTotals;
        
        private bool saveTheorTotals;
        
        private IModel notifyUserVariables;
        
        /// <summary>
        /// Kept so the Ctrl+P handler can make every popup field editable.
        /// </summary>
        private List<QuarofenTextBox> notifyUserTextBoxes;
        
        public TheorimeniHelper(SxDatabase database, int pageNo_Papar, string totals_PaCode, string caption, List<BookColumn> headers, DateTime lockDate, bool showTheorTotals, bool saveTheorTotals, MetaforaColumnCollection metaforaColumns)
        {
            this.database = database;
            this.pageNo_Papar = pageNo_Papar;
            this.totals_PaCode = totals_PaCode;
            this.caption = caption;
            this.headers = headers;
            this.metaforaColumns = metaforaColumns;
            this.lockDate = lockDate;
            this.showTheorTotals = showTheorTotals;
            this.saveTheorTotals = saveTheorTotals;
        }
        
        /// <summary>
        /// Returns false only when the user cancels the popup. Without showTheorTotals, numbering
        /// restarts at 0 and all totals are cleared, so the first header prints page 1.
        /// </summary>
        public bool BeforeReport(Form ownerForm)
        {
            if (this.showTheorTotals)
            {
                this.pageKeeper.Load(this.database, this.pageNo_Papar);
                this.metaforaColumns.LoadTotals(this.database, this.totals_PaCode);
                if (!this.notifyUser(ownerForm))
                {
                    return false;
                }
            }
            else
            {
                this.pageKeeper.PageNo = 0;
                this.metaforaColumns.ClearAllTotals();
            }
            return true;
        }
        
        /// <summary>
        /// Nothing is stored unless both showTheorTotals and saveTheorTotals are set, so a
        /// preview-style run leaves the stored page number and totals untouched.
        /// </summary>
        public void AfterReport()
        {
            if ((this.showTheorTotals && this.saveTheorTotals))
            {
                this.pageKeeper.Save(this.database, this.pageNo_Papar);
                this.metaforaColumns.SaveTotals(this.database, this.totals_PaCode);
                if ((this.lockDate != DateTime.MinValue))
                {
                    SxLogic.SetTheorimeniDate(this.database, this.lockDate);
                }
            }
        }
        
        /// <summary>
        /// Builds a popup showing the caption, the first page number and each column's carried
        /// total. The fields are read-only until Ctrl+P. Enter accepts and Esc cancels. On
        /// acceptance the edited values replace the loaded ones.
        /// </summary>
        private bool notifyUser(Form ownerForm)
        {
            this.notifyUserVariables = new ModelBase();
            this.notifyUserTextBoxes = new List<QuarofenTextBox>();
            EvriRio.QuarofenTextBox currentTextBox;
            QuarofenForm notifyUserPopup = new QuarofenForm();
            notifyUserPopup.Text = this.caption;
            notifyUserPopup.Say(1, 1, "Θεωρημένη εκτύπωση");
            notifyUserPopup.Line(2, 1, 100);
            notifyUserPopup.Say(3, 1, "Τίτλος εκτύπωσης");
            notifyUserPopup.Show(3, 22, 60, "CAPTION", -1, System.Windows.Forms.HorizontalAlignment.Left);
            notifyUserPopup.Say(4, 1, "Αριθμός 1ης σελίδας");
            currentTextBox = notifyUserPopup.Get(4, 22, 8, "PAGE", 0, System.Windows.Forms.HorizontalAlignment.Right, null);
            currentTextBox.ReadOnly = true;
            this.notifyUserTextBoxes.Add(currentTextBox);
            this.notifyUserVariables["CAPTION"] = this.caption;
            // The popup shows the first page to print, which is the stored last page plus one;
            // the read-back below subtracts it again.
            this.notifyUserVariables["PAGE"] = (this.pageKeeper.PageNo + 1);
            for (int metaforaColumnIx = 0; (metaforaColumnIx < this.metaforaColumns.Count); metaforaColumnIx++)
            {
                TheorimeniMetaforaColumn theorimeniMetaforaColumn = this.metaforaColumns[metaforaColumnIx];
                notifyUserPopup.Say((6 + metaforaColumnIx), 1, theorimeniMetaforaColumn.Caption);
                // Field names COL_0, COL_1 and so on match column indexes, so reading them back
                // below relies on the same order.
                currentTextBox = notifyUserPopup.Get((6 + metaforaColumnIx), 22, 15, "COL_" + metaforaColumnIx.ToString(), 2, System.Windows.Forms.HorizontalAlignment.Right, null);
                currentTextBox.ReadOnly = true;
                this.notifyUserTextBoxes.Add(currentTextBox);
                this.notifyUserVariables[("COL_" + metaforaColumnIx.ToString())] = theorimeniMetaforaColumn.ReportTotal;
            }
            notifyUserPopup.Line(24, 1, 100);
            notifyUserPopup.Say(25, 1, "Οταν είστε έτοιμος πατήστε ENTER για να αρχίσει η εκτύπωση");
            notifyUserPopup.CommandKey += new EvriRio.ModelFormProcessCommandKeyHandler(this.notifyUserPopup_CommandKey);
            notifyUserPopup.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.norifyUserPopup_KeyPress);
            notifyUserPopup.Bind(this.notifyUserVariables);
            if ((notifyUserPopup.ShowDialog(ownerForm) == System.Windows.Forms.DialogResult.Cancel))
            {
                return false;
            }
            // Example: stored last page 12 shows as 13. If the user types 20, PageNo becomes 19
            // and the first header prints 20.
            this.pageKeeper.PageNo = (EvriRio.Cv.ToInteger(this.notifyUserVariables["PAGE"]) - 1);
            for (int metaforaColumnIx = 0; (metaforaColumnIx < this.metaforaColumns.Count); metaforaColumnIx++)
            {
                this.metaforaColumns[metaforaColumnIx].ReportTotal = EvriRio.Cv.ToDecimal(this.notifyUserVariables[("COL_" + metaforaColumnIx.ToString())]);
            }
            return true;
        }
        
        /// <summary>
        /// Ctrl+P unlocks every field and returns true; any other key returns false.
        /// </summary>
        private bool notifyUserPopup_CommandKey(EvriRio.QuarofenForm sender, System.Windows.Forms.Keys keyData)
        {
            if ((keyData == (System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control)))
            {
                foreach (EvriRio.QuarofenTextBox textBox in this.notifyUserTextBoxes)
                {
                    textBox.ReadOnly = false;
                }
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Esc (27) and Enter (13) close the form with Cancel or OK; notifyUser decides from that
        /// result.
        /// </summary>
        private void norifyUserPopup_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            System.Windows.Forms.Form form = ((System.Windows.Forms.Form)(sender));
            if ((e.KeyChar == ((char)(27))))
            {
                form.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                form.Close();
            }
            else
            {
                if ((e.KeyChar == ((char)(13))))
                {
                    form.DialogResult = System.Windows.Forms.DialogResult.OK;
                    form.Close();
                }
            }
        }
        
        /// <summary>
        /// Blank lines from company settings are added only when showTheorTotals is set. Company
        /// header lines print only when non-empty, each 130 wide.
        /// </summary>
        public void OnHeaderNeeded(EvriRio.IReportPaginator paginator)
        {
            if (this.showTheorTotals)
            {
                for (int blankLineIx = 0; (blankLineIx < this.database.CompanySettings.BlankLinesOnTheorimenes); blankLineIx++)
                {
                    paginator.LineFinished(null);
                }
            }
            for (int linkIx = 0; (linkIx < this.database.CompanySettings.ReportsHeaders.Length); linkIx++)
            {
                if ((this.database.CompanySettings.ReportsHeaders[linkIx].Length > 0))
                {
                    paginator.AddString(this.database.CompanySettings.ReportsHeaders[linkIx], 130, System.Windows.Forms.HorizontalAlignment.Left);
                    paginator.LineFinished(null);
                }
            }
            // The counter is incremented before printing, so PageNo always equals the page just
            // headed.
            this.pageKeeper.PageNo = (this.pageKeeper.PageNo + 1);
            this.pageKeeper.Print(paginator);
            paginator.JustifiedLine(string.Empty, this.caption, string.Empty);
            paginator.LineFinished(null);
            int lineIx = 0;
            // Prints header row lineIx for every column, padding columns that have fewer lines
            // with blanks. It stops when no column has that row; columns with 2 and 3 lines give 3
            // rows.
            while (true)
            {
                bool thereWasAtLeastOneNonEmptyString = false;
                for (int headerIx = 0; (headerIx < this.headers.Count); headerIx++)
                {
                    if ((this.headers[headerIx].HeaderLines.Count > lineIx))
                    {
                        thereWasAtLeastOneNonEmptyString = true;
                        break;
                    }
                }
                if ((thereWasAtLeastOneNonEmptyString == false))
                {
                    break;
                }
                for (int headerIx = 0; (headerIx < this.headers.Count); headerIx++)
                {
                    string toBePrinted = ((this.headers[headerIx].HeaderLines.Count > lineIx) ? this.headers[headerIx].HeaderLines[lineIx] : string.Empty);
                    paginator.AddString(toBePrinted, this.headers[headerIx].Width, System.Windows.Forms.HorizontalAlignment.Center);
                }
                paginator.LineFinished(null);
                lineIx = (lineIx + 1);
            }
            paginator.SeparatorLine(false);
            if (this.showTheorTotals)
            {
                if ((this.metaforaColumns.Count > 0))
                {
                    this.metaforaColumns.PrintTotalsApoMetafora(paginator);
                    // Three footer lines match the separator and the two total lines
                    // OnFooterNeeded prints in this mode. With no columns, FooterLines is left as
                    // it was.
                    paginator.FooterLines = 3;
                }
            }
            else
            {
                paginator.FooterLines = 0;
            }
        }
        
        /// <summary>
        /// Prints nothing when there are no columns. With showTheorTotals, each page gets the page
        /// totals plus either the carried-out or the grand totals, and then the page totals
        /// restart. Otherwise only the last page gets grand totals.
        /// </summary>
        public void OnFooterNeeded(EvriRio.IReportPaginator paginator, bool reportFinished)
        {
            if ((this.metaforaColumns.Count == 0))
            {
                return;
            }
            if (this.showTheorTotals)
            {
                paginator.SeparatorLine(false);
                this.metaforaColumns.PrintPageTotals(paginator);
                if (reportFinished)
                {
                    this.metaforaColumns.PrintGrandTotals(paginator);
                }
                else
                {
                    this.metaforaColumns.PrintTotalsSeMetafora(paginator);
                }
                this.metaforaColumns.ClearPageTotals();
            }
            else
            {
                if (reportFinished)
                {
                    paginator.SeparatorLine(false);
                    this.metaforaColumns.PrintGrandTotals(paginator);
                }
            }
        }
        
        /// <summary>
        /// The array order must match the column order, and its length the column count.
        /// </summary>
        public void UpdateTotals(decimal[] totals)
        {
            this.metaforaColumns.UpdateTotals(totals);
        }
    }
}
