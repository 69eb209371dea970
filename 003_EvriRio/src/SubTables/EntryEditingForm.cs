/*
 * A dialog that edits a single subtable record, with header code and description fields that must
 * not be empty. Each parameter adds its own controls in rows below, is enabled according to the
 * rights record, and is filled from the record. Commit gathers every parameter back into the
 * record and closes; nothing is written to the database here.
 */
namespace EvriRio.SubTables
{
    public class EntryEditingForm : QuarofenForm
    {
        private SubTable subtable;
        private Record record;
        private SysParamsEditsRec rightsRec;
       
        public EntryEditingForm(SubTable subtable, Record record, SysParamsEditsRec rightsRec)
            : base()
        {
            this.subtable = subtable;
            this.record = record;
            this.rightsRec = rightsRec;
            this.init();
            Bind(record);
        }
       
        private void init()
        {
            Text = subtable.Title + ": " + Cv.ToString(record["PA_CODE"]) + " " + Cv.ToString(record["PA_DESCR"]);
            
            // A provisional size; once the parameters have added their rows, the height is cut to
            // the last used row.
            SetSize(25, 125);
            int firstCol = 20;
            
            Say(1, 1, "Παράμετρος");
            Get(1, firstCol, 4, "PA_CODE", new QuarofenTextBoxValidateHandler(nonEmptyValidator));
            Get(1, firstCol + 6, 30, "PA_DESCR", new QuarofenTextBoxValidateHandler(nonEmptyValidator));
            
            Line(2, 1, Cols);

            int row = 3;
            foreach (EvriRio.SubTables.Pars.BasePar par in subtable.Pars)
            {
                // A null rights record makes every parameter editable.
                par.AllowEdit = (rightsRec == null || rightsRec.EditGet(par.PaparNo));
                par.CreateEditControls(this, ref row, firstCol);

                // The same record serves as the value source and as the form model that Bind
                // attaches to.
                par.Scatter(record, record);
            }
        
            SetSize(row - 1, Cols);
        }
        
        protected bool nonEmptyValidator(QuarofenTextBox sender, object boundObj, ref string text, System.Windows.Forms.Form ownerForm)
        {
            return text.Length > 0;
        }

        protected override void onCommit()
        {
            foreach (EvriRio.SubTables.Pars.BasePar par in subtable.Pars)
            {
                par.Gather(record, record);
            }
            Close();
        }

    } // class EntryEditingForm
} // namespace
