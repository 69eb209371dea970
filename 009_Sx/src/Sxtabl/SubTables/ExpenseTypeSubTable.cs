namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class ExpenseTypeSubTable
        : SubTable
    {
        
        public ExpenseTypeSubTable(TableWithSubtables owner)
            : base(owner, Pin.ExpenseTypes, "EXO", "Παραστατικά εξόδων")
        {
            // Parameter numbers are storage slots, not display order; slot 5 is listed third and
            // slots 3 and 4 come after it.
            this.Pars.Add(new SignYesNoPar(1, "Προμηθευτής"));
            this.Pars.Add(new SimpleSyggPar(2, "Ετήσιες Συγκ/κές"));            
            this.Pars.Add(new MyfInfoPar(5, "Μηνιαίες Συγκ/κές"));
            this.Pars.Add(new GenericYesNoPar(3, "Φόρος", string.Empty));
            this.Pars.Add(new GenericEditPar(4, "Ενδοκοινοτικό", 4));           
        }
        
        /// <summary>
        ///Instantiates a new <b>SxtablRec</b> class instance whose type in this case is <b>ExpenseTypeRec</b>.
        ///</summary>
        public override object Create()
        {
            return new ExpenseTypeRec(this.Owner);
        }
    }
}
