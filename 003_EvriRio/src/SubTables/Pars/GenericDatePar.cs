/*
 * Keeps a ten-character date parameter as one value that is never split. It is edited in a single
 * ten-character text box whose validator reformats the entry.
 */
using System.Windows.Forms;
using PDF = PdfSharp.Pdf;

namespace EvriRio.SubTables.Pars
{
    public class GenericDatePar : BasePar
    {
        public GenericDatePar(int paparNo, string caption) : base(paparNo, caption)
        {
            dataLength = 10;
        }


        protected override void onScatter(string value, IModel formModel)
        {
            // The whole string is stored unchanged, so onGather returns exactly what was read
            // unless the user edits it.
            formModel[varPrefix + "GENERIC"]    = value;
        }


        protected override string onGather(IModel formModel)
        {
            return Cv.ToString(formModel[varPrefix + "GENERIC"]);
        }



        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;
            createTextControl(form, row, ref col, varPrefix + "GENERIC", 10, DateValidate);
            row++;
        }

        /// <summary>
        /// Converts the text to a DateTime with Cv and back to text, so the stored value is Cv's
        /// text form of the parsed date. The method always returns true, so no entry is refused.
        /// </summary>
        bool DateValidate(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            System.DateTime date = Cv.ToDateTime(text);
            text = Cv.ToString(date);
            return true;            
        }
    }
}
