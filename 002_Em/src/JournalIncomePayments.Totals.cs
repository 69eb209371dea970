/*
 * Holds the signed cash and axiogr sums of one group and prints them as a single totals row
 * aligned with the report's columns.
 */
using System.Windows.Forms;
using EvriRio;

namespace Em
{
    partial class JournalIncomesPayments
    {
        class Totals
        {
            public Totals() { }

            private decimal cash;
            private decimal axiogr;
            public decimal Cash { get { return cash; } }
            public decimal Axiogr { get { return axiogr; } }
            public decimal Total { get { return cash + axiogr; } }

            public void Reset()
            {
                cash = 0;
                axiogr = 0;
            }

            /// <summary>
            /// The sign comes from the document code; for example, sign -1 with CashAmount 50
            /// lowers cash by 50 and Total along with it.
            /// </summary>
            public void Update(IncomePaymentBaseRec rec, int sign)
            {
                cash += sign * rec.CashAmount;
                axiogr += sign * rec.AxiogrAmount;
            }

            public bool IsZero()
            {
                return cash == decimal.Zero && axiogr == decimal.Zero;
            }

            public void Print(IReportPaginator paginator, string totalsCaption, string invCodeCaption, string fpaCaption)
            {
                // The label fills 93 columns, the combined width of the five text headers
                // (15+8+10+30+30). The four zero-width cells keep the row at eight cells like the
                // header, so the three amounts land under their titles.
                string rowHeader = totalsCaption + " " + QuarofenStr.SubStr(invCodeCaption, 0, 20) + " " + QuarofenStr.SubStr(fpaCaption, 0, 20);
                paginator.AddString(rowHeader, 93, HorizontalAlignment.Left);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddEmptyCell(0);
                paginator.AddDecimal(cash, 12, 2);
                paginator.AddDecimal(axiogr, 12, 2);
                paginator.AddDecimal(cash + axiogr, 12, 2);
                paginator.LineFinished();
            }
        }
    }
}
