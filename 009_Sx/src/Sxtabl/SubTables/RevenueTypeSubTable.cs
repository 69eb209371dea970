namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class RevenueTypeSubTable
        : SubTable
    {
        
        public RevenueTypeSubTable(TableWithSubtables owner)
            : base(owner, Pin.RevenueTypes, "ESO", "Παραστατικά εσόδων")
        {
            // Same slots as expense types, with slot 1 marking a customer instead of a supplier.
            this.Pars.Add(new SignYesNoPar(1, "Πελάτης"));
            this.Pars.Add(new SimpleSyggPar(2, "Ετήσιες Συγκ/κές"));
            this.Pars.Add(new MyfInfoPar(5, "Μηνιαίες Συγκ/κές"));
            this.Pars.Add(new GenericYesNoPar(3, "Φόρος", string.Empty));
            this.Pars.Add(new GenericEditPar(4, "Ενδοκοινοτικό", 4));           
        }
        
        /// <summary>
        ///Instantiates a new <b>SxtablRec</b> class instance whose type in this case is <b>RevenueTypeRec</b>.
        ///</summary>
        public override object Create()
        {
            return new RevenueTypeRec(this.Owner);
        }
    }
}
