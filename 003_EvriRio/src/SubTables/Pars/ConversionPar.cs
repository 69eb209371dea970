/*
 * A parameter that stores up to three conversions packed into one 17-character value. Each
 * conversion is a code from the table named by targetPinCode plus a delete flag. Scatter unpacks
 * the value into per-conversion form fields and a looked-up description for each code. Gather
 * packs the fields back into the same fixed layout.
 */
using System;
using System.Windows.Forms;

namespace EvriRio.SubTables.Pars
{
    public class ConversionPar : BasePar
    {
        #region Constructors

        public ConversionPar(int paparNo, string targetPinCode)
            : base (paparNo, "Μετασχηματισμός")
        {
            dataLength = 17;
            this.targetPinCode = targetPinCode;
        }    
        
        #endregion

        #region Private fields

        private string targetPinCode;
        
        #endregion

        #region Data binding

        override protected void onScatter(string value, IModel formModel)
        {
            // Layout: code at 0–3, flag at 4, '/' at 5, code at 6–9, flag at 10, '/' at 11, code
            // at 12–15, flag at 16.
            formModel[varPrefix + "CONV1_INVCODE"] = QuarofenStr.SubStr(value,  0,4).Trim();
            formModel[varPrefix + "CONV1_INVCODE-DESCR"] = getTablDescrip(targetPinCode, QuarofenStr.SubStr(value,  0, 4).Trim());
            formModel[varPrefix + "CONV1_DELETE"]  = QuarofenStr.SubStr(value,  4, 1);
            formModel[varPrefix + "CONV2_INVCODE"] = QuarofenStr.SubStr(value,  6, 4).Trim();
            formModel[varPrefix + "CONV2_INVCODE-DESCR"] = getTablDescrip(targetPinCode, QuarofenStr.SubStr(value,  6, 4).Trim());
            formModel[varPrefix + "CONV2_DELETE"]  = QuarofenStr.SubStr(value, 10, 1);
            formModel[varPrefix + "CONV3_INVCODE"] = QuarofenStr.SubStr(value, 12, 4).Trim();
            formModel[varPrefix + "CONV3_INVCODE-DESCR"] = getTablDescrip(targetPinCode, QuarofenStr.SubStr(value, 12, 4).Trim());
            formModel[varPrefix + "CONV3_DELETE"]  = QuarofenStr.SubStr(value, 16, 1);
        }


        override protected string onGather(IModel formModel)
        {
            // Each part is cut or space-padded to its width so the positions stay fixed. Codes
            // 'AB' and 'CDEF' with flags 'N' and blank, and an empty third conversion, give 'AB
            // N/CDEF /     '.
            return QuarofenStr.SubStr(formModel[varPrefix + "CONV1_INVCODE"], 0, 4).PadRight(4) +
                   QuarofenStr.SubStr(formModel[varPrefix + "CONV1_DELETE"], 0, 1).PadRight(1) + "/" +
                   QuarofenStr.SubStr(formModel[varPrefix + "CONV2_INVCODE"], 0, 4).PadRight(4) +
                   QuarofenStr.SubStr(formModel[varPrefix + "CONV2_DELETE"], 0, 1).PadRight(1) + "/" +
                   QuarofenStr.SubStr(formModel[varPrefix + "CONV3_INVCODE"], 0, 4).PadRight(4) +
                   QuarofenStr.SubStr(formModel[varPrefix + "CONV3_DELETE"], 0, 1).PadRight(1);
        }

        #endregion

        protected override void onCreateEditControls(QuarofenForm form, ref int row, int getsCol)
        {
            // One row per conversion; row is advanced so the next parameter starts below the third
            // one.
            for(int n=1; n<=3; n++)
            {
                int col = 1;
                createCaption(form, row, ref col, "Μετασχηματισμός " + n.ToString(), false);
                col = getsCol;
                createTablControl(form, row, ref col, varPrefix + "CONV" + n.ToString() + "_INVCODE", targetPinCode );
                createYesNoControl(form, row, ref col, varPrefix + "CONV" + n.ToString() + "_DELETE", "Διαγραφή αρχικού");
                row++;
            }
        }

    } // class
} // namespace
