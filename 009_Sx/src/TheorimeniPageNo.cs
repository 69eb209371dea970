/*
 * Keeps a report's page counter, prints it with today's date, and stores it in parameter papar_no
 * of the TheorTotals record coded "00", so each parameter number holds its own counter in one
 * shared record.
 */
namespace Sx
{
    using System;
    using EvriRio;
    
    
    public class TheorimeniPageNo
    {
        
        public int PageNo;
        
        /// <summary>
        /// Date on the left, page number on the right, nothing in the middle.
        /// </summary>
        public void Print(EvriRio.IReportPaginator paginator)
        {
            string pageNoString = ("Σελίδα: " + this.PageNo.ToString());
            string systemDateString = EvriRio.Cv.ToString(DateTime.Today);
            paginator.JustifiedLine(systemDateString, string.Empty, pageNoString);
        }
        
        /// <summary>
        /// A missing "00" record is created and inserted with this counter already set; otherwise
        /// only this parameter is updated.
        /// </summary>
        public void Save(SxDatabase database, int papar_no)
        {
            SxtablRec rec = ((SxtablRec)(database.Sxtabl.TheorTotals.LoadRec("00")));
            if ((rec == null))
            {
                rec = ((SxtablRec)(database.Sxtabl.Create()));
                rec.PinCode = database.Sxtabl.TheorTotals.Code;
                rec.PaCode = "00";
                rec.PaDescr = "Αριθμοί σελίδων";
                rec.PaParSet(papar_no, this.PageNo.ToString());
                rec.Insert();
            }
            else
            {
                rec.PaParSet(papar_no, this.PageNo.ToString());
                rec.Update();
            }
        }
        
        /// <summary>
        /// When no "00" record exists, PageNo keeps its current value.
        /// </summary>
        public void Load(SxDatabase database, int papar_no)
        {
            SxtablRec rec = ((SxtablRec)(database.Sxtabl.TheorTotals.LoadRec("00")));
            if ((rec != null))
            {
                this.PageNo = EvriRio.Cv.ToInteger(rec.PaParGet(papar_no));
            }
        }
    }
}
