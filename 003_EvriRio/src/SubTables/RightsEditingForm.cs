/*
 * A form that shows a subtable's code and title read-only and, for each parameter, the controls
 * that allow or deny editing it. Each parameter is bound to a field of the rights record named
 * after its number.
 */
using System;

namespace EvriRio.SubTables
{
    public class RightsEditingForm : QuarofenForm
    {
        #region Constructors

        public RightsEditingForm(SubTable subTable, SysParamsEditsRec rec)
            : base()
        {
            this.subTable = subTable;
            this.rec = rec;
            this.init();
        }

        #endregion

        #region Private fields

        private SubTable subTable;
        private SysParamsEditsRec rec;

        #endregion

        #region Private methods

        private void init()
        {
            int firstCol = 20;
            
            Text = subTable.Title + " - Επιλογές διόρθωσης";
            
            this.SetSize(2 + subTable.Pars.Count, firstCol + 5 + 30);

            Say(1, 1, "Πίνακας");
            Show(1, firstCol+0, 3, "PIN_CODE", -1, System.Windows.Forms.HorizontalAlignment.Left);
            Show(1, firstCol+5, 30, "PIN_TITLE", -1, System.Windows.Forms.HorizontalAlignment.Left);

            Line(2, 1, this.Cols);

            int row = 3;
            foreach (EvriRio.SubTables.Pars.BasePar par in subTable.Pars)
            {
                // The number is padded to two digits, so parameter 7 uses EDIT_PAPAR07.
                string fieldName = "EDIT_PAPAR"+par.PaparNo.ToString().PadLeft(2, '0');
                par.CreateAllowControls(this, ref row, firstCol, fieldName);
            }

            // The header values go into the record before Bind, so the read-only fields show them.
            rec["PIN_CODE"] = subTable.Code;
            rec["PIN_TITLE"] = subTable.Title;
            this.Bind(rec);
        }
        #endregion

    } // class
} // namespace
