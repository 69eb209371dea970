/*
 * Keeps a list of numeric report columns. Each column carries a running page total and a running
 * report total. Callers feed per-row amounts through UpdateTotals and print the totals as labelled
 * lines. They clear the page totals after each page and store the report totals in a TheorTotals
 * record found by a code. Column order matters throughout: it fixes the index of each amount in
 * UpdateTotals and the parameter number each total uses in SaveTotals and LoadTotals.
 */
namespace Sx
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Windows.Forms;
    using EvriRio;
    
    
    /// <summary>
    /// One column's layout, together with the two totals that MetaforaColumnCollection accumulates
    /// for it.
    /// </summary>
    public class TheorimeniMetaforaColumn
    {
        
        /// <summary>
        /// Label shown beside this column's total in the confirmation popup.
        /// </summary>
        public string Caption;
        
        /// <summary>
        /// Only the first column's position is read; it sets the width of the label printed before
        /// the totals.
        /// </summary>
        public int X_Position;
        
        public int Width;
        
        public int Decimals;
        
        /// <summary>
        /// Reset to zero by ClearPageTotals, so it holds only the amounts added since the last
        /// clear.
        /// </summary>
        public decimal PageTotal;
        
        /// <summary>
        /// Never cleared per page; this is the value that is printed as carried or grand totals and
        /// that is saved and loaded.
        /// </summary>
        public decimal ReportTotal;
    }
    
    public class MetaforaColumnCollection
        : CollectionBase
    {
        
        /// <summary>
        /// Columns are appended, so the call order fixes each column's index and parameter number.
        /// </summary>
        public void Add(string caption, int x_position, int width, int decimals)
        {
            TheorimeniMetaforaColumn th = new TheorimeniMetaforaColumn();
            th.Caption = caption;
            th.X_Position = x_position;
            th.Width = width;
            th.Decimals = decimals;
            this.List.Add(th);
        }
        
        public TheorimeniMetaforaColumn this[int index]
        {
            get
            {
                return ((TheorimeniMetaforaColumn)(this.List[index]));
            }
        }
        
        public void PrintPageTotals(EvriRio.IReportPaginator paginator)
        {
            this.printAnyTotals(paginator, "ΣΥΝΟΛΑ ΣΕΛΙΔΑΣ", false);
        }
        
        public void PrintGrandTotals(EvriRio.IReportPaginator paginator)
        {
            this.printAnyTotals(paginator, "ΓΕΝΙΚΑ ΣΥΝΟΛΑ", true);
        }
        
        public void PrintTotalsSeMetafora(EvriRio.IReportPaginator paginator)
        {
            this.printAnyTotals(paginator, "ΣΕ ΜΕΤΑΦΟΡΑ", true);
        }
        
        public void PrintTotalsApoMetafora(EvriRio.IReportPaginator paginator)
        {
            this.printAnyTotals(paginator, "ΑΠΟ ΜΕΤΑΦΟΡΑ", true);
        }
        
        /// <summary>
        /// An empty collection prints nothing, not even the label. The label fills the space before
        /// the first column, e.g. X_Position 40 gives a 39-wide field. Then each column's total
        /// follows in its own width and decimals. Only PrintPageTotals passes false; the other
        /// three print ReportTotal.
        /// </summary>
        private void printAnyTotals(EvriRio.IReportPaginator paginator, string prefix, bool report_totals)
        {
            if ((this.Count == 0))
            {
                return;
            }
            paginator.AddString(prefix, (this[0].X_Position - 1), HorizontalAlignment.Left);
            foreach (TheorimeniMetaforaColumn theorimeniMetaforaColumn in this)
            {
                if (report_totals)
                {
                    paginator.AddDecimal(theorimeniMetaforaColumn.ReportTotal, theorimeniMetaforaColumn.Width, theorimeniMetaforaColumn.Decimals);
                }
                else
                {
                    paginator.AddDecimal(theorimeniMetaforaColumn.PageTotal, theorimeniMetaforaColumn.Width, theorimeniMetaforaColumn.Decimals);
                }
            }
            paginator.LineFinished(null);
        }
        
        /// <summary>
        /// Adds totals[i] to both totals of column i, e.g. {10, 5} adds 10 to column 0 and 5 to
        /// column 1. If the assertion is passed over, a shorter array throws
        /// IndexOutOfRangeException and extra entries are ignored.
        /// </summary>
        public void UpdateTotals(decimal[] totals)
        {
            Trace.Assert((totals.Length == this.List.Count), "MetaforaColumnCollection.UpdateTotals(): parameter length does not match columns");
            int ix = 0;
            foreach (TheorimeniMetaforaColumn theorimeniMetaforaColumn in this)
            {
                theorimeniMetaforaColumn.PageTotal += totals[ix];
                theorimeniMetaforaColumn.ReportTotal += totals[ix];
                ix++;
            }
        }
        
        /// <summary>
        /// ReportTotal is left alone so the carried amount keeps growing across pages.
        /// </summary>
        public void ClearPageTotals()
        {
            foreach (object theorimeniMetaforaColumn in this)
            {
                ((TheorimeniMetaforaColumn)(theorimeniMetaforaColumn)).PageTotal = default(decimal);
            }
        }
        
        public void ClearAllTotals()
        {
            foreach (TheorimeniMetaforaColumn theorimeniMetaforaColumn in this)
            {
                theorimeniMetaforaColumn.PageTotal = default(decimal);
                theorimeniMetaforaColumn.ReportTotal = default(decimal);
            }
        }
        
        /// <summary>
        /// A missing record is created, inserted and then loaded again, so the final Update works
        /// on the stored row. Column i's ReportTotal is written as text into parameter i+1.
        /// </summary>
        public void SaveTotals(SxDatabase database, string sxtabl_paCode)
        {
            SxtablRec rec = ((SxtablRec)(database.Sxtabl.TheorTotals.LoadRec(sxtabl_paCode)));
            if ((rec == null))
            {
                rec = ((SxtablRec)(database.Sxtabl.Create()));
                rec.PinCode = database.Sxtabl.TheorTotals.Code;
                rec.PaCode = sxtabl_paCode;
                rec.PaDescr = "Μεταφερόμενα σύνολα";
                rec.Insert();
                rec = ((SxtablRec)(database.Sxtabl.TheorTotals.LoadRec(sxtabl_paCode)));
            }
            int par_no = 1;
            foreach (TheorimeniMetaforaColumn theorimeniMetaforaColumn in this)
            {
                rec.PaParSet(par_no, EvriRio.Cv.ToString(theorimeniMetaforaColumn.ReportTotal));
                par_no++;
            }
            rec.Update();
        }
        
        /// <summary>
        /// Page totals always restart at zero. Report totals come from parameters 1, 2 and so on in
        /// column order, or are zeroed when no record exists for the code.
        /// </summary>
        public void LoadTotals(SxDatabase database, string sxtabl_paCode)
        {
            SxtablRec rec = ((SxtablRec)(database.Sxtabl.TheorTotals.LoadRec(sxtabl_paCode)));
            if ((rec != null))
            {
                int par_no = 1;
                foreach (TheorimeniMetaforaColumn theorimeniMetaforaColumn in this)
                {
                    theorimeniMetaforaColumn.PageTotal = default(decimal);
                    theorimeniMetaforaColumn.ReportTotal = EvriRio.Cv.ToDecimal(rec.PaParGet(par_no));
                    par_no++;
                }
            }
            else
            {
                foreach (TheorimeniMetaforaColumn theorimeniMetaforaColumn in this)
                {
                    theorimeniMetaforaColumn.PageTotal = default(decimal);
                    theorimeniMetaforaColumn.ReportTotal = default(decimal);
                }
            }
        }
    }
}
