/*
 * Prints a cover sheet for the trial balance as three identical pages. Each page shows the tax
 * office and taxpayer details from the header data, the fiscal period, the four first-level totals
 * passed to the constructor, and signature lines. The totals arrive ready-made and are only
 * formatted here. onRun prints the page three times with PageFinished between copies and
 * ReportFinished after the last, and print turns each string into one left-aligned output line.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Executor;
using EvriRio.Reports.Criteria;

namespace Gl
{
    class IsozygioKepyoAddendumReport : ReportBase
    {
        private IsozygioKepyoHeaderData headerData;
        /// <summary>
        /// The four totals are fixed at construction and the report does no arithmetic of its own,
        /// so they must already be final when the addendum is created.
        /// </summary>
        private Decimal xreTotal;
        private Decimal pisTotal;
        private Decimal xreBalance;
        private Decimal pisBalance;

        public IsozygioKepyoAddendumReport( IsozygioKepyoHeaderData headerData, Decimal xreTotal, Decimal pisTotal, Decimal xreBalance, Decimal pisBalance )
        {
            this.headerData = headerData;

            this.xreTotal = xreTotal;
            this.pisTotal = pisTotal;
            this.xreBalance = xreBalance;
            this.pisBalance = pisBalance;
            
            // A monospaced font keeps the space-padded labels and the PadLeft(16) amounts in
            // aligned columns.
            FontName = "Courier New";
            FontSize = 9f;
            Caption = "Συνοδευτικό Ισοζυγίου ΚΕΠΥΟ";
        }

        protected override void onRun( IReportPaginator paginator )
        {
            // PageFinished is called only between copies and the last copy ends with
            // ReportFinished instead, so no empty fourth page is started.
            printSinglePage( paginator );
            paginator.PageFinished();
            printSinglePage( paginator );
            paginator.PageFinished();
            printSinglePage( paginator );
            paginator.ReportFinished();
        }

        private void printSinglePage( IReportPaginator paginator )
        {
            print( paginator, string.Empty );
            print( paginator, string.Empty );
            print( paginator, string.Empty );
            // These Length checks need the header strings to be non-null; an empty tax office,
            // folder number or phone prints an underscore blank to be filled in by hand.
            print( paginator, "Πρός την Δ.Ο.Υ.: " + (headerData.DoyDescr.Length > 0 ? headerData.DoyDescr : "_________________________________") );
            print( paginator, string.Empty );
            print( paginator, "ΣΤΟΙΧΕΙΑ ΕΠΙΤΗΔΕΥΜΑΤΙΑ" );
            print( paginator, "Αριθμός Φορολ. Μητρώου    : " + headerData.AFM );
            print( paginator, "Αριθμός φακέλου           : " + (headerData.FolderNo.Length > 0 ? headerData.FolderNo : "_________________________________") );
            print( paginator, "Επώνυμο ή Επωνυμία        : " + headerData.Company );
            print( paginator, "Ονομα                     : " + headerData.FirstName );
            print( paginator, "Ονομα Πατρός ή συζύγου    : " + headerData.FatherName );
            print( paginator, "Επάγγελμα                 : " + headerData.JobDescr );
            print( paginator, "Διεύθυνση                 : " + headerData.City + " " + headerData.StreetName + " "
                                        + headerData.StreetNo + " " + (headerData.ZipCode.Length > 0 ? "TK " : "") + headerData.ZipCode );
            print( paginator, "Τηλέφωνο                  : " + (headerData.Phone.Length > 0 ? headerData.Phone : "_________________________________") );
            paginator.SeparatorLine( false );
            print( paginator, string.Empty );
            print( paginator, string.Empty );
            print( paginator, "Διαχειριστικό έτος " + Cv.ToString( headerData.FromDate ) + " εως " + Cv.ToString( headerData.ToDate ) );
            print( paginator, "Υποβάλουμε το τελευταίο προσωρινό ή οριστικό ισοζύγιο των λογαριασμών" );
            print( paginator, "όλων των βαθμίδων, σύμφωνα με τις διατάξεις της παρ. 1 του άρθρου 19α" );
            print( paginator, "του N. 2459/1997 (Φ. Ε. Κ 17Α)." );
            print( paginator, string.Empty );
            // The empty brackets are boxes for ticking the submission method by hand.
            print( paginator, "Το ισοζύγιο υποβάλεται μηχανογραφικά [   ]. Πλήθος δισκετών    [   ]." );
            print( paginator, "                       χειρόγραφα    [   ]." );
            print( paginator, string.Empty );
            print( paginator, string.Empty );
            print( paginator, "Σύνολα πρωτοβαθμίων" );
            // Amounts are rendered with two decimals and right-aligned in 16 characters so digits
            // line up across the four lines; for example, a 7-character amount gets 9 leading
            // spaces.
            print( paginator, "Χρέωσης                : " + Cv.ToString( xreTotal, 2 ).PadLeft(16) );
            print( paginator, "Πίστωσης               : " + Cv.ToString( pisTotal, 2 ).PadLeft(16) );
            print( paginator, "Χρεωστικού υπολοίπου   : " + Cv.ToString( xreBalance, 2 ).PadLeft(16) );
            print( paginator, "Πιστωτικού υπολοίπου   : " + Cv.ToString( pisBalance, 2 ).PadLeft(16) );
            print( paginator, string.Empty );
            print( paginator, string.Empty );
            print( paginator, string.Empty );
            // The QuarofenStr.Space calls supply the indents that push the receipt-date line and
            // the two signature captions into their columns on the monospaced page.
            print( paginator, QuarofenStr.Space( 40 ) + "Ημερομηνία παραλαβής: _________________" );
            print( paginator, string.Empty );
            print( paginator, QuarofenStr.Space( 10 ) + "Για την παραλαβή" + QuarofenStr.Space( 34 ) + "Ο Υποβάλλων" );
        }

        private void print( IReportPaginator paginator, string line )
        {
            // Passing line.Length as the width fits the whole string without padding or cutting.
            // Finishing the line with a null record makes every call exactly one output line not
            // tied to any data row, and an empty string gives a blank line.
            paginator.AddString( line, line.Length, HorizontalAlignment.Left );
            paginator.LineFinished( (Record) null );
        }

    }
}
