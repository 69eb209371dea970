/*
 * Holds a one-character type code, edited through a drop-down with the two keys Ε and Π.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class AxiogrTypePar : BasePar
    {
        public AxiogrTypePar(int paparNo) : base(paparNo, "Τύπος αξιογράφου")
        {
            dataLength = 1;
        }


        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "TYPE"] = QuarofenStr.SubStr(value, 0, 1);
            // A Latin or Greek letter in either case that CharClass accepts is rewritten to the
            // Greek capital the drop-down uses as its key. A value stored as a Latin E or P
            // therefore still selects an entry, and any other value is left as read.
            var type = Cv.ToString(formModel[varPrefix + "TYPE"]);
            if (QuarofenStr.CharClass(type, "EeΕε"))
                formModel[varPrefix + "TYPE"] = "Ε";
            else
            if (QuarofenStr.CharClass(type, "PpΠπ"))
                formModel[varPrefix + "TYPE"] = "Π";
        }


        protected override string onGather(IModel formModel)
        {
            return QuarofenStr.SubStr(formModel[varPrefix + "TYPE"], 0, 1).PadRight(1);
        }


        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            var pars = new QuarofenDropDownListOptions();
            pars.Add("Ε", "Εισπρακτέo (τρίτου)");
            pars.Add("Π", "Πληρωτέο (έκδοσής μας)");

            int col = 1;
            createCaption(form, row, ref col, "Τύπος");


            col = getsCol;
            createSelectControl(form, row, ref col, varPrefix + "TYPE", pars);
            row++;
        }
    }
}
