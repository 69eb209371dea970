/*
 * Stores one value chosen from drop-down options that the caller supplies. The value is kept
 * exactly as read and written, with no slicing.
 */
using PDF = PdfSharp.Pdf;
using System;

namespace EvriRio.SubTables.Pars
{
    public class GenericSelectPar : BasePar
    {
        QuarofenDropDownListOptions options;

        
        public GenericSelectPar(int paparNo, string caption, QuarofenDropDownListOptions options) : base(paparNo, caption)
        {
            this.options = options;

            // The data width is the length of the longest option key. For example, keys "", "A"
            // and "BC" give 2; with no options the width stays 0.
            dataLength = 0;
            foreach (string option in options.Keys)
                dataLength = Math.Max(dataLength, option.Length);
        }


        protected override void onScatter(string value, IModel formModel)
        {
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
            createSelectControl(form, row, ref col, varPrefix + "GENERIC", options);
            row++;
        }
    }
}
