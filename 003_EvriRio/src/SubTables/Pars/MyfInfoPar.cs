/*
 * Holds a participation flag and three single-letter choices as one string, with the values at
 * positions 0, 2, 4 and 6 separated by spaces. They are edited as one yes/no control plus three
 * drop-downs on one row. onScatter and onGather use the same positions, so a change to one must be
 * mirrored in the other.
 */
namespace EvriRio.SubTables.Pars
{
    public class MyfInfoPar : BasePar
    {
        public MyfInfoPar(int paparNo, string caption) : base(paparNo, caption)
        {
            dataLength = 9;
        }


        protected override void onScatter(string value, IModel formModel)
        {
            formModel[varPrefix + "YES"]    = QuarofenStr.SubStr(value, 0, 1);
            formModel[varPrefix + "XL"]     = QuarofenStr.SubStr(value, 2, 1);
            formModel[varPrefix + "KA"]     = QuarofenStr.SubStr(value, 4, 1);
            formModel[varPrefix + "KV"]     = QuarofenStr.SubStr(value, 6, 1);
        }


        protected override string onGather(IModel formModel)
        {
            // For example, an empty YES with XL Χ, KA Κ and KV Α is written as "  Χ Κ Α". The
            // blank flag still takes position 0.
            return QuarofenStr.SubStr(formModel[varPrefix + "YES"], 0, 1).PadRight(1) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "XL" ], 0, 1).PadRight(1) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "KA" ], 0, 1).PadRight(1) + " " +
                   QuarofenStr.SubStr(formModel[varPrefix + "KV" ], 0, 1).PadRight(1);
        }



        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            var xlOptions   = new QuarofenDropDownListOptions(); 
            xlOptions.Add("Χ", "Χονδρική");
            xlOptions.Add("Λ", "Λιανική");

            // kaOptions and kvOptions share the keys Κ and Α but show different labels. The stored
            // letter alone does not say which list it came from; only its position does.
            var kaOptions = new QuarofenDropDownListOptions();
            kaOptions.Add("Κ", "Κανονική");
            kaOptions.Add("Α", "Αντίθετη");

            var kvOptions = new QuarofenDropDownListOptions();
            kvOptions.Add("Κ", "Κανονικό");
            kvOptions.Add("Α", "Ακυρωτικό");


            int col = 1;
            createCaption(form, row, ref col, caption);
            col = getsCol;
            createYesNoControl(form, row, ref col, varPrefix + "YES", "Συμμετοχή");
            createSelectControl(form, row, ref col, varPrefix + "XL", xlOptions);
            createSelectControl(form, row, ref col, varPrefix + "KA", kaOptions);
            createSelectControl(form, row, ref col, varPrefix + "KV", kvOptions);
            row++;
        }
    }

}
