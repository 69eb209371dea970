/*
 * Splits the transaction parameter into a two-character type and two four-character replacement
 * values, packed without separators, and edits all three on one row. onScatter trims each slice.
 * onGather cuts each field to its width and pads it, so the positions stay fixed whatever was
 * typed.
 */
namespace EvriRio.SubTables.Pars
{
    /// <summary>
    /// dataLength is 10, matching the ten characters read and written: type 2, replacement
    /// code 4, replacement series 4.
    /// </summary>
    public class IntrastatTransactionTypePar : BasePar
    {
        public IntrastatTransactionTypePar(int paparNo) : base(paparNo, "Intrastat")
        {
            dataLength = 10;
        }


        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "TXN_TYPE"]   = QuarofenStr.SubStr(value, 0, 2).Trim();
            formModel[varPrefix + "REPL_CODE"]  = QuarofenStr.SubStr(value, 2, 4).Trim();
            formModel[varPrefix + "REPL_SEIRA"] = QuarofenStr.SubStr(value, 6, 4).Trim();
        }


        protected override string onGather(IModel formModel)
        {
            // For example, TXN_TYPE 1, REPL_CODE AB and an empty REPL_SEIRA give "1 AB      ".
            // That is 2 + 4 + 4 characters, which onScatter reads back at offsets 0, 2 and 6.
            return QuarofenStr.SubStr(formModel[varPrefix + "TXN_TYPE"],   0, 2).PadRight(2) +
                   QuarofenStr.SubStr(formModel[varPrefix + "REPL_CODE"],  0, 4).PadRight(4) +
                   QuarofenStr.SubStr(formModel[varPrefix + "REPL_SEIRA"], 0, 4).PadRight(4);
        }



        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            int col = 1;
            createCaption(form, row, ref col, "Intrastat");
            col = getsCol;


            createCaption(form, row, ref col, "Φύση συν/γής");
            createTextControl(form, row, ref col, varPrefix + "TXN_TYPE", 2);
            // The two extra columns after each text box keep the next caption from sitting against
            // it.
            col += 2;

            createCaption(form, row, ref col, "Κωδικός αντικατάστασης");
            createTextControl(form, row, ref col, varPrefix + "REPL_CODE", 4);
            col += 2;

            createCaption(form, row, ref col, "Σειρά αντικατάστασης");
            createTextControl(form, row, ref col, varPrefix + "REPL_SEIRA", 4);
            row++;
        }
    }
}
