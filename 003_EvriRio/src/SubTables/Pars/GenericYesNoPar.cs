/*
 * Holds a one-character yes/no parameter, copied unchanged to and from the YESNO field. It is
 * edited by a yes/no control whose caption the caller supplies separately from the row caption.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class GenericYesNoPar : BasePar
    {
        /// <summary>
        /// The text shown on the yes/no control itself, as opposed to caption, which labels the
        /// row.
        /// </summary>
        string checkBoxCaption;
        public GenericYesNoPar(int paparNo, string caption, string checkBoxCaption) : base(paparNo, caption)
        {
            dataLength = 1;
            this.checkBoxCaption = checkBoxCaption;
        }


        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "YESNO"]  = value;
        }

        protected override string onGather(IModel formModel)
        {
            return Cv.ToString(formModel[varPrefix + "YESNO"]);
        }



        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;
            createYesNoControl(form, row, ref col, varPrefix + "YESNO", checkBoxCaption);
            row++;
        }
    }
}
