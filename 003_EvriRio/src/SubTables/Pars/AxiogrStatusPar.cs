/*
 * Stores six one-character status flags as a six-character string, with one flag per position and
 * no separators, and edits each flag with its own yes/no control. onScatter reads positions 0 to 5
 * into IN_HAND, DELAYED, STAMPED, PAID, LIXIARIO and PENDING in that order. onGather joins them in
 * the same order, so reordering either side shifts every later flag.
 */
using System.Windows.Forms;
using PDF = PdfSharp.Pdf;

namespace EvriRio.SubTables.Pars
{
    public class AxiogrStatusPar : BasePar
    {
        public AxiogrStatusPar(int paparNo) : base(paparNo, "Κατάσταση αξιογράφου")
        {
            dataLength = 6;
        }


        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "IN_HAND"]    = QuarofenStr.SubStr(value, 0, 1);
            formModel[varPrefix + "DELAYED"]    = QuarofenStr.SubStr(value, 1, 1);
            formModel[varPrefix + "STAMPED"]    = QuarofenStr.SubStr(value, 2, 1);
            formModel[varPrefix + "PAID"]       = QuarofenStr.SubStr(value, 3, 1);
            formModel[varPrefix + "LIXIARIO"]   = QuarofenStr.SubStr(value, 4, 1);
            formModel[varPrefix + "PENDING"]    = QuarofenStr.SubStr(value, 5, 1);
        }


        protected override string onGather(IModel formModel)
        {
            // SubStr keeps at most the first character of each flag, and PadRight(1) turns an
            // empty flag into a space. Each flag therefore holds exactly one position in the
            // six-character result.
            return QuarofenStr.SubStr(formModel[varPrefix + "IN_HAND"], 0, 1).PadRight(1) +
                   QuarofenStr.SubStr(formModel[varPrefix + "DELAYED"], 0, 1).PadRight(1) +
                   QuarofenStr.SubStr(formModel[varPrefix + "STAMPED"], 0, 1).PadRight(1) +
                   QuarofenStr.SubStr(formModel[varPrefix + "PAID"],    0, 1).PadRight(1) +
                   QuarofenStr.SubStr(formModel[varPrefix + "LIXIARIO"],0, 1).PadRight(1) +
                   QuarofenStr.SubStr(formModel[varPrefix + "PENDING"], 0, 1).PadRight(1);
        }


        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            // col is reset to getsCol before each control and row is advanced after it, so each
            // flag gets its own line. The caption sits only beside the first flag, and row comes
            // back to the caller six lines further down.
            int col = 1;
            createCaption(form, row, ref col, "Καταστάσεις");


            col = getsCol;
            createYesNoControl(form, row, ref col, varPrefix + "IN_HAND", "Εις χείρας");
            row++;

            col = getsCol;
            createYesNoControl(form, row, ref col, varPrefix + "DELAYED", "Καθηστερημένο");
            row++;

            col = getsCol;
            createYesNoControl(form, row, ref col, varPrefix + "STAMPED", "Σφραγισμένο");
            row++;

            col = getsCol;
            createYesNoControl(form, row, ref col, varPrefix + "PAID", "Εξοφλημένο");
            row++;

            col = getsCol;
            createYesNoControl(form, row, ref col, varPrefix + "LIXIARIO", "Εμφάνιση στο ληξιάριο");
            row++;

            col = getsCol;
            createYesNoControl(form, row, ref col, varPrefix + "PENDING", "Σε εκκρεμότητα");
            row++;
        }
    }
}
