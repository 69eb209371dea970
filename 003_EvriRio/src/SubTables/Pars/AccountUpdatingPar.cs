/*
 * Maps one account parameter string onto four form-model fields and back, and lays out the editors
 * for them. onScatter reads fixed positions: column at 0, sign at 2, update flag at 4 and the
 * default account at 6 to 17, with single spaces between them. onGather writes the same layout, so
 * the two methods must change together. Every key carries varPrefix, so several parameters can
 * share one form model.
 */
using PDF = PdfSharp.Pdf;


namespace EvriRio.SubTables.Pars
{
    public class AccountUpdatingPar : BasePar
    {
        public AccountUpdatingPar(int paparNo) : base(paparNo, "Λογαριασμός")
        {
            dataLength = 19;
        }

        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "UPDATE"] = QuarofenStr.SubStr(value, 4, 1);
            formModel[varPrefix + "COLUMN"] = QuarofenStr.SubStr(value, 0, 1);
            formModel[varPrefix + "SIGN"]   = QuarofenStr.SubStr(value, 2, 1);
            formModel[varPrefix + "DEFAULT"]= QuarofenStr.SubStr(value, 6, 12);

            // A column letter given in Latin or Greek, in either case, is rewritten to the Greek
            // capital that the drop-down in onCreateEditControls uses as its key. Any other value
            // is kept as read.
            var column = Cv.ToString(formModel[varPrefix + "COLUMN"]);
            if (QuarofenStr.CharClass(column, "XxΧχ"))
                formModel[varPrefix + "COLUMN"] = "Χ";
            else
            if (QuarofenStr.CharClass(column, "PpΠπ"))
                formModel[varPrefix + "COLUMN"] = "Π";

        }


        protected override string onGather(IModel formModel)
        {
            // Each field is cut to its width and padded, so an empty field still keeps its place.
            // For example, COLUMN Χ, empty SIGN and UPDATE, and DEFAULT 1000 give Χ, five spaces,
            // 1000 and then eight spaces.
            return QuarofenStr.SubStr(formModel[varPrefix + "COLUMN"], 0, 1).PadRight(1) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "SIGN"],   0, 1).PadRight(1) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "UPDATE"], 0, 1).PadRight(1) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "DEFAULT"],0,12).PadRight(12);
                   
        }


        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            var columnOptions = new QuarofenDropDownListOptions();
            columnOptions.Add("Χ", "Χρέωση");
            columnOptions.Add("Π", "Πίστωση");


            int col = 1;
            createCaption(form, row, ref col, "Λογαριασμός");
            col = getsCol;
            createYesNoControl(form, row, ref col, varPrefix + "UPDATE", "Ενημέρωση");
            createSignControl(form, row, ref col, varPrefix + "SIGN");
            createSelectControl(form, row, ref col, varPrefix + "COLUMN", columnOptions);
            row++;


            col = 1;
            createCaption(form, row, ref col, "Προεπιλεγμένος");
            col = getsCol;
            createTextControl(form, row, ref col, varPrefix + "DEFAULT", 12);
            row++;
        }
    }
}
