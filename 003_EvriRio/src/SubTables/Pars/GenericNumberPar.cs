/*
 * Holds a numeric parameter as a single value whose stored width equals the edit width the caller
 * gives. It is edited in a right-aligned text box that reformats the number on validation.
 */
using System.Windows.Forms;
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class GenericNumberPar : BasePar
    {
        int editLength;
        /// <summary>
        /// The number of decimal places passed to Cv.ToString. The value -1 selects the
        /// one-argument Cv.ToString form instead of a fixed count.
        /// </summary>
        int decimals;
        public GenericNumberPar(int paparNo, string caption, int editLength, int decimals) : base(paparNo, caption)
        {
            dataLength = editLength;
            this.editLength = editLength;
            this.decimals = decimals;
            
        }
        


        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "NUMBER"]     = value;
        }


        protected override string onGather(IModel formModel)
        {
            return Cv.ToString(formModel[varPrefix + "NUMBER"]);
        }



        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;
            createTextControl(form, row, ref col, varPrefix + "NUMBER", editLength, NumberValidate).TextAlign = HorizontalAlignment.Right;
            row++;
        }

        /// <summary>
        /// Parses the text as a decimal and rewrites it, using decimals as the count unless
        /// decimals is -1. The method always returns true.
        /// </summary>
        bool NumberValidate(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            decimal number = Cv.ToDecimal(text);
            if (decimals == -1)
                text = Cv.ToString(number);
            else
                text = Cv.ToString(number, decimals);
            return true;
        }

    }
}
