/*
 * Splits a sixteen-character parameter into an abbreviation, a suggested series number, two
 * four-character codes and two flags, and puts all of them on one edit row. onScatter trims each
 * slice and onGather pads each value back to its width, so values that fit their widths come back
 * to the same positions.
 */
using System.Windows.Forms;
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    /// <summary>
    /// dataLength is 16, matching the sixteen characters onGather writes: abbreviation 4, series 2, code 4,
    /// series 4, and two flags.
    /// </summary>
    public class EmAbbrSeriesPar : BasePar
    {
        public EmAbbrSeriesPar(int paparNo) : base(paparNo, "Συντομογραφία")
        {
            dataLength = 16;
        }

        protected override void onScatter(string value, IModel formModel)
        {
            // Inner spaces are removed as well as outer ones. An abbreviation read as "A B" is
            // held as "AB" and written back as "AB" plus two spaces.
            formModel[varPrefix + "ABBR"]           = QuarofenStr.SubStr(value, 0, 4).Trim().Replace(" ", "");
            // The series is held as an integer rather than as text. onGather right-aligns it in
            // two positions, so 7 is written as " 7".
            formModel[varPrefix + "SUGG_SERIES"]    = Cv.ToInteger(QuarofenStr.SubStr(value, 4, 2));
            formModel[varPrefix + "GSISCODE"]       = QuarofenStr.SubStr(value, 6, 4).Trim();
            formModel[varPrefix + "GSISSEIRA"]      = QuarofenStr.SubStr(value, 10, 4).Trim();
            formModel[varPrefix + "ISKAYSIMO"]      = QuarofenStr.SubStr(value, 14, 1).Trim();
            formModel[varPrefix + "AFMNEEDED"]      = QuarofenStr.SubStr(value, 15, 1).Trim();
        }


        protected override string onGather(IModel formModel)
        {
            return Cv.ToString(formModel[varPrefix + "ABBR"]).PadRight(4) +
                   Cv.ToString(formModel[varPrefix + "SUGG_SERIES"]).PadLeft(2) +
                   Cv.ToString(formModel[varPrefix + "GSISCODE"]).PadLeft(4) +
                   Cv.ToString(formModel[varPrefix + "GSISSEIRA"]).PadLeft(4) +
                   Cv.ToString(formModel[varPrefix + "ISKAYSIMO"]).PadLeft(1) +
                   Cv.ToString(formModel[varPrefix + "AFMNEEDED"]).PadLeft(1);
        }

        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;
            createTextControl(form, row, ref col, varPrefix + "ABBR", 4);

            createCaption(form, row, ref col, "Προτεινόμενη σειρά", true);
            // Series_Validate is passed as this box's validator. The right alignment matches the
            // right-aligned storage in onGather.
            createTextControl(form, row, ref col, varPrefix + "SUGG_SERIES", 2, Series_Validate).TextAlign = HorizontalAlignment.Right;

            createCaption(form, row, ref col, "Κωδικός Παραστ. ΓΓΠΣ", true);
            createTextControl(form, row, ref col, varPrefix + "GSISCODE",4);

            createCaption(form, row, ref col, "Σειρά ΓΓΠΣ", true);
            createTextControl(form, row, ref col, varPrefix + "GSISSEIRA", 4);

            createYesNoControl(form, row, ref col, varPrefix + "ISKAYSIMO", "Καυσίμων");
            createYesNoControl(form, row, ref col, varPrefix + "AFMNEEDED", "Απαιτείται ΑΦΜ");
            row++;
        }


        /// <summary>
        /// An empty entry is left alone. Any other text is converted to an integer, passed through
        /// QuarofenMath.InRange with the bounds 1 and 15, and written back as text. The method
        /// always returns true, so an entry is adjusted rather than refused.
        /// </summary>
        private bool Series_Validate(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            if (text.Length == 0) return true;
            int value = Cv.ToInteger(text);
            value = QuarofenMath.InRange(value, 1, 15);
            text = Cv.ToString(value);
            return true;
        }
    }
}
