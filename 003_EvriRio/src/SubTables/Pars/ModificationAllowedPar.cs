/*
 * Holds a one-character permission code, chosen from Ο, Δ or Ν in the first drop-down, followed by
 * an FHMCODE value. The second drop-down is shown only when showFHM is true. onScatter trims
 * position 0 into ALLOWED and the text from position 1 onward into FHMCODE. onGather writes
 * ALLOWED padded to one character, followed directly by FHMCODE.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class ModificationAllowedPar : BasePar
    {
        QuarofenDropDownListOptions options;
        QuarofenDropDownListOptions options1;
        /// <summary>
        /// Set once from showFHM. When it is false the FHMCODE control is not created, although
        /// onScatter and onGather still carry the field.
        /// </summary>
        bool sFHM;

        public ModificationAllowedPar(int paparNo, string caption, bool showFHM = false) : base(paparNo, caption)
        {
            options = new QuarofenDropDownListOptions();
            options.Add("Ο", "Άπαγορεύεται");
            options.Add("Δ", "Δικαιώματα χρήστη");
            options.Add("Ν", "Επιτρέπεται");

            options1 = new QuarofenDropDownListOptions();
            options1.Add("ELZAB", "ELZAB");
            options1.Add("SYNTHEX", "SYNTHEX");

            sFHM = showFHM;

            dataLength = 12;
        }

        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "ALLOWED"]    = QuarofenStr.SubStr(value, 0, 1).Trim();
            formModel[varPrefix + "FHMCODE"]    = QuarofenStr.SubStr(value, 1, 22).Trim();
        }


        protected override string onGather(IModel formModel)
        {
            return Cv.ToString(formModel[varPrefix + "ALLOWED"]).PadRight(1) +
                   Cv.ToString(formModel[varPrefix + "FHMCODE"]).PadRight(1);
        }


        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;

            createSelectControl(form, row, ref col, varPrefix + "ALLOWED", options);
            if (sFHM)
            {
                // Leaves a one-column gap before the Φ.Η.Μ caption, then adds eight more columns
                // after it before the FHMCODE drop-down.
                col++;
                createCaption(form, row, ref col, "Φ.Η.Μ");
                col += 8;
                createSelectControl(form, row, ref col, varPrefix + "FHMCODE", options1);
            }



            row++;
        }
    }
}
